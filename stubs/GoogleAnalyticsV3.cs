// Stand-in for the Google Analytics plug-in, an analytics service that can't be had here: LogEvent prints the event.
using UnityEngine;

public class GoogleAnalyticsV3 : MonoBehaviour
{
	public void LogEvent (string _Category, string _Action, string _Label, long _Value) => Debug.Log ("LogEvent " + _Category + "/" + _Action + "/" + _Label + " " + _Value);
}
