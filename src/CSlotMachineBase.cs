using UnityEngine;
using UnityEngine.SceneManagement;

public class CSlotMachineBase : MonoBehaviour
{
	public static string AntiCheatCryptoKey = "SlotMachineKey";
	// the info pages are 1006 by 562
	public static float DisplayAspect = 16f / 9f;

	public CMenuInfo MenuInfo;

	void Start ()
	{
		MenuInfo.Init (this);
	}

	public void ExitToLobby ()
	{
		SceneManager.LoadScene ("Lobby");
	}

	// free credits and tournaments are reached in the lobby
	public void ExitToFreeCredits ()
	{
		ExitToLobby ();
	}

	public void ExitToTournaments ()
	{
		ExitToLobby ();
	}
}
