/*
 * Holds user state in one shared instance: network reachability, the opened slot list and a login
 * flag. It sends two GameSparks events that use this state. SetLoggedIn must be called before
 * GetTornamentNotificationsCount, because the flag gates that request.
 */
using System;

using UnityEngine;

using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

public class UserManager
{
	public static UserManager Instance = new UserManager ();

	public bool InternetExists;
	public string OpenedSlotList;
	private bool m_IsLoggedIn;

	public void CheckInternetConnection ()
	{
		InternetExists = Application.internetReachability != NetworkReachability.NotReachable;
	}

	public void SetLoggedIn (bool _IsLoggedIn)
	{
		m_IsLoggedIn = _IsLoggedIn;
	}

	public void SaveStoreListToGameSpark (Action<bool> _Callback)
	{
		new LogEventRequest ().SetEventKey ("USER_SLOTLIST_SET").SetEventAttribute ("AppID", Application.bundleIdentifier).SetEventAttribute ("SlotList", OpenedSlotList).Send ((LogEventResponse Response) => {
			_Callback (!Response.HasErrors);
		});
	}

	public void GetTornamentNotificationsCount (Action<int> _Callback)
	{
		if (!m_IsLoggedIn) {
			_Callback (0);
			return;
		}
		new LogEventRequest ().SetEventKey ("USER_TOURNAMENT_NOTIFICATIONS_GET").SetEventAttribute ("AppID", Application.bundleIdentifier).Send ((LogEventResponse Response) => {
			// A failed request gives 0, and so does a reply without NotificationsCount, through
			// the ?? 0.
			_Callback (Response.HasErrors ? 0 : Response.ScriptData.GetInt ("NotificationsCount") ?? 0);
		});
	}
}
