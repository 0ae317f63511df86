// Stand-in for the Facebook SDK (Facebook.Unity): init and sign-in succeed on a later frame as the host's player (user id "fb_<player>"); calls log a line.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
	public delegate void InitDelegate();
	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public interface IResult
	{
		string Error { get; }
		bool Cancelled { get; }
	}

	public interface ILoginResult : IResult { AccessToken AccessToken { get; } }

	class LoginResult : ILoginResult
	{
		public string Error { get { return null; } }
		public bool Cancelled { get { return false; } }
		public AccessToken AccessToken { get { return AccessToken.CurrentAccessToken; } }
	}

	public class AccessToken
	{
		public static AccessToken CurrentAccessToken { get; internal set; }
		public string TokenString { get; internal set; }
		public string UserId { get; internal set; }
	}

	public static class FB
	{
		static FB() { Engine.Resetting += () => { IsInitialized = false; AccessToken.CurrentAccessToken = null; }; }

		public static bool IsInitialized { get; private set; }
		public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

		public static void Init(InitDelegate onInitComplete)
		{
			Debug.Log("[Facebook] init");
			HostEnvironment.RunLater(() => { IsInitialized = true; if (onInitComplete != null) onInitComplete(); });
		}

		public static void ActivateApp() { Debug.Log("[Facebook] activate app"); }

		/// <summary>
		/// The permissions are ignored and no dialog is shown; Error is always null and Cancelled
		/// always false, whereas the SDK asks the user, who may cancel or fail.
		/// </summary>
		public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
		{
			Debug.Log("[Facebook] log in as " + HostEnvironment.PlayerName);
			HostEnvironment.RunLater(() => {
				AccessToken.CurrentAccessToken = new AccessToken { UserId = "fb_" + HostEnvironment.PlayerName, TokenString = "token_" + HostEnvironment.PlayerName };
				if (callback != null) callback(new LoginResult());
			});
		}
	}
}
