/*
 * Signs the player in to the GameSparks backend and reports success as a bool to the caller's
 * callback. CallFBInit connects with the Facebook token only when the caller says a login was
 * remembered and Facebook also reports one; otherwise it answers false without sending any
 * request. GuestAutorization signs in by device.
 */
using System;

using UnityEngine;

using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

using Facebook.Unity;

public class LoginManager : MonoBehaviour
{
	public void CallFBInit (Action<bool> _Callback, bool _IsLoggedInPrev)
	{
		FB.Init (() => {
			if (_IsLoggedInPrev && FB.IsLoggedIn) {
				new FacebookConnectRequest ().SetAccessToken (AccessToken.CurrentAccessToken.TokenString).Send ((AuthenticationResponse Response) => {
					_Callback (!Response.HasErrors);
				});
			} else
				_Callback (false);
		});
	}

	public void GuestAutorization (Action<bool> _Callback)
	{
		new DeviceAuthenticationRequest ().Send ((AuthenticationResponse Response) => {
			_Callback (!Response.HasErrors);
		});
	}
}
