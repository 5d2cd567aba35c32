/*
 * Lobby scene controller. On start it logs an analytics event, keeps the screen awake, sets the
 * camera aspect, refreshes the tournament badge and loads a StartApp ad. Exiting shows that ad,
 * then quits after a short delay.
 */
using UnityEngine;
using UnityEngine.UI;

using System;
using System.Collections;

public class CLobby : MonoBehaviour
{
	public bool RequiredInternet;
	/// <summary>
	/// 300 ms between showing the exit ad and calling Application.Quit.
	/// </summary>
	private float QuitTimeout = 300f / 1000f;
	public MenuControllerScript MenuController;
	public Canvas CanvasLoader;
	public Canvas CanvasBase;
	public GameObject LockScreenPanel;
	public AudioClip ButtonClick;
	public GoogleAnalyticsV3 GoogleAnalytic;
	public Image TornamentNotification;
	public Text TornamentNotificationText;
	public Image FreeCreditsNotification;
	public Text FreeCreditsNotificationText;

	[HideInInspector]public bool m_CanShowStartAppAds = true;
	
	private bool m_IsApplicationExiting = false;

	public LoginManager m_LoginManager;
	public Text DebugText;

	private bool m_NeedLoadTournamentHistory;
	
	// Use this for initialization
	void Start ()
	{
		GoogleAnalytic.LogEvent (Application.productName, "MainMenu", "Start", 1);
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		GameObject.Find ("MainCamera").GetComponent<Camera> ().aspect = CSlotMachineBase.DisplayAspect;
		UpdateNotification ();
		LoadStartApp ();		
	}

		
	public void ExitGame()
	{
		GoogleAnalytic.LogEvent (Application.productName, "MainMenu", "Exit", 1);
		m_IsApplicationExiting = true;
		ShowStartApp ();
		// Quitting runs in a coroutine so ShowStartApp can return and the ad gets the delay before
		// the application closes.
		StartCoroutine (DelayAction (QuitTimeout, () => {
			Application.Quit ();
		}));
	}

	private void LoadStartApp()
	{
		StartApp.StartAppWrapper.loadAd ();
		StartApp.StartAppWrapper.init();
	}
	
	private void ShowStartApp() {
		StartApp.StartAppWrapper.showAd ();
	}
	
	private IEnumerator DelayAction(float _DeltaTime, Action _Callback)
	{
		yield return new WaitForSeconds (_DeltaTime);
		_Callback ();
	}

	public void UpdateNotification(){
		// Zero notifications hides the badge; any other count shows it with the number and flags
		// that tournament history needs loading.
		UserManager.Instance.GetTornamentNotificationsCount ((int NotificationsCount) => {
			if(NotificationsCount == 0){
				TornamentNotification.gameObject.SetActive(false);
				return;
			}
			
			TornamentNotification.gameObject.SetActive(true);
			TornamentNotificationText.text = NotificationsCount.ToString();
			m_NeedLoadTournamentHistory=true;
		});
	}
}
