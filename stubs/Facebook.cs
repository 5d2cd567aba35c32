// Stand-in for the Facebook SDK's sign-in (Facebook.Unity), a sign-in service that isn't rebuilt here: Init answers
// at once, and the player is logged in only while AccessToken.CurrentAccessToken is set, which only a test does.
using System;

namespace Facebook.Unity
{
	public static class FB
	{
		public static bool IsLoggedIn => AccessToken.CurrentAccessToken != null;

		public static void Init (Action _OnInitComplete) => _OnInitComplete ();
	}

	public class AccessToken
	{
		public static AccessToken CurrentAccessToken;
		public string TokenString;
	}
}
