/*
 * xUnit tests that drive the game through the example's scene builders and frame loop, then check
 * the active scene, prefs, saved files and console output. Each test gets a fresh temporary
 * persistentDataPath and captures the console, so stub prints and backend request names can be
 * asserted. The GAMESPARKS_BACKEND variable names a JSON file (stubs/backend.json by default).
 * Tests write their own variants of that file to change the server's answers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;

using UnityEngine;
using UnityEngine.SceneManagement;

using CodeStage.AntiCheat.ObscuredTypes;
using Facebook.Unity;
using Xunit;

// The engine stand-in is static: one test at a time.
[assembly: CollectionBehavior (DisableTestParallelization = true)]

public class GameTests : IDisposable
{
	/// <summary>
	/// Console output is redirected here, so Output holds everything that was printed during the
	/// test.
	/// </summary>
	private StringWriter m_Output = new StringWriter ();
	private string Output => m_Output.ToString ();
	private static string Scene => SceneManager.GetActiveScene ().name;
	private string Backend => Path.Combine (Application.persistentDataPath, "backend.json");
	private string SavedFile (string _Name) => Path.Combine (Application.persistentDataPath, _Name);

	public GameTests ()
	{
		// ObscuredPrefs reloads whenever persistentDataPath changes, so a new folder gives each
		// test empty prefs and no saved files.
		Application.persistentDataPath = Directory.CreateTempSubdirectory ().FullName;
		// Four levels above the test binary, so relative paths such as stubs/backend.json resolve.
		Directory.SetCurrentDirectory (Path.Combine (AppContext.BaseDirectory, "../../../.."));
		Console.SetOut (m_Output);
		// The token is static and would otherwise leak a Facebook login from one test into the
		// next.
		AccessToken.CurrentAccessToken = null;
	}

	/// <summary>
	/// Deletes the temporary folder together with every file the game saved there.
	/// </summary>
	public void Dispose () => Directory.Delete (Application.persistentDataPath, true);

	// The game starts from the Loading scene, as the example starts it.
	private static void Start (bool _Online, string _Backend = "stubs/backend.json", int _Frames = 300)
	{
		// Reachability and the backend must be set before BuildLoading, because the loading script
		// reads them as it runs.
		Application.internetReachability = _Online ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
		Environment.SetEnvironmentVariable ("GAMESPARKS_BACKEND", _Backend);
		Scenes.BuildLoading ();
		// Stops as soon as the scene leaves Loading, or after _Frames frames, so a test can also
		// inspect a load that is still running.
		for (int Frame = 0; Frame < _Frames && Scene == "Loading"; Frame++)
			Application.RunFrame ();
	}

	private static void Frames (int _Count)
	{
		for (int Frame = 0; Frame < _Count; Frame++)
			Application.RunFrame ();
	}

	[Fact]
	public void FirstStartStoresDefaultCreditsOnce ()
	{
		// The first start stores 1000 credits; the second must keep the 40 that was written in
		// between, so the default is written only when it is missing.
		Start (false);
		Assert.Equal (1000, ObscuredPrefs.GetInt ("Credits"));
		ObscuredPrefs.SetInt ("Credits", 40);
		Start (false);
		Assert.Equal (40, ObscuredPrefs.GetInt ("Credits"));
	}

	[Fact]
	public void OfflineStartLoadsLobbyNotLoggedIn ()
	{
		Start (false);
		Assert.Equal ("Lobby", Scene);
		int Count = -1;
		UserManager.Instance.GetTornamentNotificationsCount ((int NotificationsCount) => Count = NotificationsCount);
		// Offline, the user is never logged in, so the count is 0 and no request is printed.
		Assert.Equal (0, Count);
		Assert.DoesNotContain ("Request", Output);
	}

	[Fact]
	public void GuestStartCopiesSettingsSlotsAndAndroid ()
	{
		// Online with no remembered Facebook login, the guest device sign-in is used.
		Start (true);
		Assert.Equal ("Lobby", Scene);
		Assert.Contains ("DeviceAuthenticationRequest", Output);
		Assert.Equal (6, ObscuredPrefs.GetInt ("show_qty_slots"));
		List<SlotStoreFileRec> Slots;
		using (FileStream Stream = File.OpenRead (SavedFile ("slotdata.dat")))
			Slots = (List<SlotStoreFileRec>)new BinaryFormatter ().Deserialize (Stream);
		Assert.Equal (new[] { "slot_fruits", "slot_gems" }, Slots.Select (Slot => Slot.Name));
		Assert.Equal (5000, Slots[1].OpenSlotCredits);
		Assert.Equal ("slot_fruits,slot_gems", ObscuredPrefs.GetString ("OpenedSlotList"));
		Assert.True (File.Exists (SavedFile ("Android")));

		// A failed download of the asset bundle still loads the Lobby.
		File.WriteAllText (Backend, File.ReadAllText ("stubs/backend.json").Replace ("stubs/store", "stubs/missing"));
		Start (true, Backend);
		Assert.Equal ("Lobby", Scene);
	}

	[Fact]
	public void LongerLocalSlotListIsSavedToServer ()
	{
		// Three slots locally against the two that the default backend gives in the guest test;
		// the longer local list is kept and sent with USER_SLOTLIST_SET.
		ObscuredPrefs.SetString ("OpenedSlotList", "slot_fruits,slot_gems,slot_pirates");
		Start (true);
		Assert.Equal ("slot_fruits,slot_gems,slot_pirates", ObscuredPrefs.GetString ("OpenedSlotList"));
		Assert.Contains ("USER_SLOTLIST_SET AppID=com.company.slots SlotList=slot_fruits,slot_gems,slot_pirates", Output);
	}

	[Fact]
	public void RememberedFacebookLoginConnectsThroughFacebook ()
	{
		// Both conditions that CallFBInit checks: a remembered login and a current token.
		ObscuredPrefs.SetBool ("FacebookLoged", true);
		AccessToken.CurrentAccessToken = new AccessToken { TokenString = "token" };
		Start (true);
		Assert.Contains ("FacebookConnectRequest", Output);
		Assert.DoesNotContain ("DeviceAuthenticationRequest", Output);
		Assert.Equal ("Lobby", Scene);
	}

	[Fact]
	public void UnreachableServerStartsOfflineAfterTimeout ()
	{
		// Still loading after 210 frames, and in the Lobby within 20 more. No slot data is saved.
		Start (true, "missing.json", 210);
		Assert.Equal ("Loading", Scene);
		Frames (20);
		Assert.Equal ("Lobby", Scene);
		Assert.False (File.Exists (SavedFile ("slotdata.dat")));
	}

	[Fact]
	public void PropertySetWithoutStorageUrlLoadsLobby ()
	{
		File.WriteAllText (Backend, "{\"properties\": {\"pack_norralio\": {\"show_qty_slots\": 4}}}");
		Start (true, Backend);
		Assert.Equal ("Lobby", Scene);
		Assert.Equal (4, ObscuredPrefs.GetInt ("show_qty_slots"));
		// Passing "unset" as the default proves the key is stored as an empty string rather than
		// missing.
		Assert.Equal ("", ObscuredPrefs.GetString ("AssetBundleStore", "unset"));
		Assert.False (File.Exists (SavedFile ("slotdata.dat")) || File.Exists (SavedFile ("Android")));
	}

	[Fact]
	public void LobbyBadgeShowsServerCount ()
	{
		Start (true);
		CLobby Lobby = Scenes.BuildLobby ();
		Application.RunFrame ();
		Assert.True (Lobby.TornamentNotification.gameObject.activeSelf);
		// The default backend reports 3 notifications. The MainMenu/Start line comes from the
		// printed analytics event.
		Assert.Equal ("3", Lobby.TornamentNotificationText.text);
		Assert.Contains ("MainMenu/Start", Output);

		// A count of 0 from the server must hide the badge again.
		File.WriteAllText (Backend, "{\"events\": {\"USER_TOURNAMENT_NOTIFICATIONS_GET\": {\"NotificationsCount\": 0}}}");
		Environment.SetEnvironmentVariable ("GAMESPARKS_BACKEND", Backend);
		Lobby.UpdateNotification ();
		Assert.False (Lobby.TornamentNotification.gameObject.activeSelf);
	}

	[Fact]
	public void ExitGameShowsAdThenQuitsAfterTimeout ()
	{
		Start (false);
		CLobby Lobby = Scenes.BuildLobby ();
		Application.RunFrame ();
		bool Quit = false;
		Action OnQuit = () => Quit = true;
		Application.quitting += OnQuit;
		Lobby.ExitGame ();
		Frames (2);
		// Not quit after 2 frames, quit within 5 frames.
		Assert.False (Quit);
		Frames (3);
		// The event is static, so the handler is removed before other tests run.
		Application.quitting -= OnQuit;
		Assert.True (Quit);
		Assert.Contains ("MainMenu/Exit", Output);
		// IndexOf gives -1 when the ad line is missing, which fails the range. Otherwise the ad
		// must be printed before the quit.
		Assert.InRange (Output.IndexOf ("StartApp showAd"), 0, Output.IndexOf ("Application.Quit"));
	}

	[Fact]
	public void InfoMenuSlidesInCyclesPagesAndSlidesOut ()
	{
		CMenuInfo Menu = Scenes.BuildSlot ();
		// The slide moves by deltaTime, which comes from this static rate, so it is reset in case
		// another test changed it.
		Application.targetFrameRate = 60;
		Application.RunFrame ();
		RectTransform Pages = Menu.ScrollRect.content;
		Menu.ShowInfoMenu ();
		Application.RunFrame ();
		// After one frame the pages are partway between 562 (off-screen) and 0.
		Assert.InRange (Pages.anchoredPosition.y, 1, 561);
		Assert.False (Menu.NextButton.interactable);
		Frames (10);
		Assert.Equal (0, Pages.anchoredPosition.y);
		Assert.True (Menu.NextButton.interactable);

		foreach (int Page in new[] { 1, 2, 0 }) {
			Menu.OnNextButtonClick ();
			// Each click moves the pages by one 1006-wide page; the third click wraps back to page
			// 0.
			Assert.Equal (-1006 * Page, Pages.anchoredPosition.x);
		}
		Assert.Contains ("PlayOneShot InfoNext", Output);

		Menu.HideMenu ();
		Frames (10);
		Assert.Equal (562, Pages.anchoredPosition.y);
		Assert.False (Menu.gameObject.activeSelf || Menu.NextButton.gameObject.activeSelf);
		Assert.Contains ("PlayOneShot InfoClose", Output);
	}

	[Fact]
	public void GameOverAndTournamentOverPanelsShow ()
	{
		CMenuInfo Menu = Scenes.BuildSlot ();
		Application.RunFrame ();
		Menu.ShowTournamentOverMenu (1250);
		Assert.True (Menu.gameObject.activeSelf && Menu.TournamentOverImage.activeSelf);
		// The tournament panel shows the menu object but hides the info pages and their close
		// button.
		Assert.False (Menu.ScrollRect.gameObject.activeSelf || Menu.CloseButton.gameObject.activeSelf);
		Assert.Equal ("1250", Menu.TournamentsScoreText.text);
		Assert.Contains ("TournamentOverImage SetTrigger ShowPanel", Output);
		Menu.ShowGameOverMenu ();
		Assert.True (Menu.GameOverMenuPanel.activeSelf);
		Assert.Contains ("GameOverMenuPanel SetTrigger ShowPanel", Output);
	}

	[Fact]
	public void SlotButtonsLeaveForLobby ()
	{
		foreach (Action<CMenuInfo> Click in new Action<CMenuInfo>[] { Menu => Menu.OnMenuButtonClick (), Menu => Menu.OnGetMoreCreditsButtonClick (), Menu => Menu.OnTournamentsButtonClick () }) {
			// Leaving the Slot scene clears its objects, so every button gets a freshly built
			// scene.
			CMenuInfo Menu = Scenes.BuildSlot ();
			Application.RunFrame ();
			Click (Menu);
			Assert.Equal ("Lobby", Scene);
		}
	}
}
