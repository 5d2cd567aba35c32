// The start. Unity is the host that loads these scripts; this program does its part: it builds each scene's objects
// as the editor would, runs frames, and clicks (calls the handler of) the buttons that a player would click.
using System;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

using TMPro;

/// <summary>
/// Each builder sets up a scene's objects the way the editor would, wires the fields its scripts
/// read, and returns the main script so Main can drive it.
/// </summary>
public static class Scenes
{
	public static CLoading BuildLoading ()
	{
		// Loading a scene empties the object list, so this must come before the objects are made,
		// or they would be dropped.
		SceneManager.LoadScene ("Loading");
		new GameObject ("MainCamera").AddComponent<Camera> ();
		CLoading Loading = new GameObject ("Loading").AddComponent<CLoading> ();
		Loading.LockScreenPanel = new GameObject ("LockScreenPanel");
		Loading.LockScreenPanel.SetActive (false);
		Loading.m_LoginManager = new GameObject ("LoginManager").AddComponent<LoginManager> ();
		return Loading;
	}

	/// <summary>
	/// Loads no scene and adds to whichever one is active, so Main calls it only after the active
	/// scene has changed away.
	/// </summary>
	public static CLobby BuildLobby ()
	{
		new GameObject ("MainCamera").AddComponent<Camera> ();
		CLobby Lobby = new GameObject ("Lobby").AddComponent<CLobby> ();
		Lobby.GoogleAnalytic = Lobby.gameObject.AddComponent<GoogleAnalyticsV3> ();
		Lobby.TornamentNotification = new GameObject ("TornamentNotification").AddComponent<Image> ();
		Lobby.TornamentNotificationText = new GameObject ("TornamentNotificationText").AddComponent<Text> ();
		return Lobby;
	}

	public static CMenuInfo BuildSlot ()
	{
		SceneManager.LoadScene ("Slot");
		CMenuInfo Menu = new GameObject ("MenuInfo").AddComponent<CMenuInfo> ();
		Menu.gameObject.AddComponent<AudioSource> ();
		// The menu starts inactive, so frames skip it until one of its Show methods activates it.
		Menu.gameObject.SetActive (false);
		Menu.ScrollRect = new GameObject ("ScrollRect").AddComponent<ScrollRect> ();
		Menu.ScrollRect.content = new GameObject ("Pages").AddComponent<RectTransform> ();
		Menu.CloseButton = new GameObject ("Close").AddComponent<Button> ();
		Menu.NextButton = new GameObject ("Next").AddComponent<Button> ();
		Menu.GameOverMenuPanel = new GameObject ("GameOverMenuPanel").AddComponent<Animator> ().gameObject;
		Menu.TournamentOverImage = new GameObject ("TournamentOverImage").AddComponent<Animator> ().gameObject;
		Menu.GameOverMenuPanel.SetActive (false);
		Menu.TournamentOverImage.SetActive (false);
		Menu.TournamentsScoreText = new GameObject ("TournamentsScoreText").AddComponent<TextMeshProUGUI> ();
		Menu.InfoClose = new AudioClip { name = "InfoClose" };
		Menu.InfoNext = new AudioClip { name = "InfoNext" };
		// The slot machine's Start passes itself to the menu through Init, so one frame must run
		// before the menu is used.
		new GameObject ("SlotMachine").AddComponent<CSlotMachineBase> ().MenuInfo = Menu;
		return Menu;
	}

	static void Show (string _What) => Console.WriteLine ("== " + _What);

	static void Main ()
	{
		Scenes.BuildLoading ();
		// Runs frames until the loading script leaves its scene; unlike the tests, there is no
		// cap.
		while (SceneManager.GetActiveScene ().name == "Loading")
			Application.RunFrame ();

		CLobby Lobby = Scenes.BuildLobby ();
		Application.RunFrame ();
		Show ("Scene " + SceneManager.GetActiveScene ().name + ", tournament badge " + (Lobby.TornamentNotification.gameObject.activeSelf ? Lobby.TornamentNotificationText.text : "hidden"));

		CMenuInfo Menu = Scenes.BuildSlot ();
		Application.RunFrame ();
		Show ("Scene " + SceneManager.GetActiveScene ().name + ": Info");
		Menu.ShowInfoMenu ();
		// Next stays non-interactable while the pages slide in.
		while (!Menu.NextButton.interactable)
			Application.RunFrame ();
		for (int Click = 0; Click < 3; Click++) {
			Menu.OnNextButtonClick ();
			// Each page is 1006 wide and the pages move left, so an x of -2012 prints page 2; the
			// third click wraps back to 0.
			Show ("Next: info page " + Math.Abs (Menu.ScrollRect.content.anchoredPosition.x) / 1006);
		}
		Menu.HideMenu ();
		// HideMenu slides the pages out over several frames and only then deactivates the menu.
		while (Menu.gameObject.activeSelf)
			Application.RunFrame ();
		Show ("Close: info menu hidden");
		Menu.ShowTournamentOverMenu (1250);
		Show ("Tournament over panel " + Menu.TournamentOverImage.activeSelf + ", score " + Menu.TournamentsScoreText.text);
		Menu.ShowGameOverMenu ();
		Show ("Game over panel " + Menu.GameOverMenuPanel.activeSelf);
		Menu.OnMenuButtonClick ();
		Show ("Menu: scene " + SceneManager.GetActiveScene ().name);

		// Leaving the Slot scene cleared its objects, so the Lobby is built again.
		Lobby = Scenes.BuildLobby ();
		Application.RunFrame ();
		bool Quit = false;
		// ExitGame quits after a delay, so frames run until quitting fires.
		Application.quitting += () => Quit = true;
		Show ("Exit");
		Lobby.ExitGame ();
		while (!Quit)
			Application.RunFrame ();
	}
}
