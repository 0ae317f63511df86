using System;
using System.Collections.Generic;
using UnityEngine;
using Facebook.Unity;

/// <summary>
/// Facebook SDK wrapper: starts the SDK once, keeps the login state and the Facebook user id (used
/// by the mailbox, the config popup and the data sync platform), and logs in on request.
/// </summary>
public class FacebookManager : UnitySingleton<FacebookManager>
{
	private static readonly List<string> _permissions = new List<string>() { "public_profile" };

	public bool _isFacebookLogedIn { get; private set; }

	public string _userId { get; private set; }

	protected override void Init()
	{
	}

	/// <summary>
	/// The SDK answers on a later frame; a session kept from an earlier run counts as logged in.
	/// </summary>
	public void FacebookManagerInit()
	{
		if (FB.IsInitialized)
		{
			OnInitComplete();
			return;
		}

		FB.Init(OnInitComplete);
	}

	/// <summary>
	/// The callback gets true once a login has given an access token. Without a started SDK it
	/// starts it first.
	/// </summary>
	public void Login(Action<bool> callback)
	{
		if (!FB.IsInitialized)
		{
			FB.Init(() => {
				OnInitComplete();
				LoginProc(callback);
			});
			return;
		}

		LoginProc(callback);
	}

	private void LoginProc(Action<bool> callback)
	{
		if (FB.IsLoggedIn)
		{
			RefreshLoginState();
			callback(_isFacebookLogedIn);
			return;
		}

		FB.LogInWithReadPermissions(_permissions, result => {
			// An error or a cancel leaves the state as it was.
			if (null == result || !string.IsNullOrEmpty(result.Error) || result.Cancelled)
			{
				callback(false);
				return;
			}

			RefreshLoginState();
			callback(_isFacebookLogedIn);
		});
	}

	private void OnInitComplete()
	{
		if (!FB.IsInitialized)
		{
			return;
		}

		FB.ActivateApp();
		RefreshLoginState();
	}

	private void RefreshLoginState()
	{
		AccessToken token = AccessToken.CurrentAccessToken;
		_isFacebookLogedIn = FB.IsLoggedIn && null != token;
		_userId = _isFacebookLogedIn ? token.UserId : string.Empty;
	}
}
