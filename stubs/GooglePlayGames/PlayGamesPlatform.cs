// Stand-in for Google Play Games (GooglePlayGames, GooglePlayGames.BasicApi): sign-in succeeds as the host's player through UnityEngine.Social; achievements log a line.
using System;
using UnityEngine;
using GooglePlayGames.BasicApi;

namespace GooglePlayGames.BasicApi
{
	public class PlayGamesClientConfiguration
	{
		public class Builder
		{
			public PlayGamesClientConfiguration Build() { return new PlayGamesClientConfiguration(); }
		}
	}
}

namespace GooglePlayGames
{
	public class PlayGamesPlatform
	{
		static PlayGamesPlatform _instance = new PlayGamesPlatform();
		public static PlayGamesPlatform Instance { get { return _instance; } }
		public static bool DebugLogEnabled { get; set; }

		public static void InitializeInstance(PlayGamesClientConfiguration configuration) { Debug.Log("[PlayGames] initialize"); }

		public static PlayGamesPlatform Activate() { Debug.Log("[PlayGames] activate"); return _instance; }

		/// <summary>Signs in the way Social.localUser does: as the host's player, answered on a later frame.</summary>
		public void Authenticate(Action<bool> callback, bool silent)
		{
			Social.localUser.Authenticate(callback);
		}

		public void IncrementAchievement(string achievementID, int steps, Action<bool> callback)
		{
			Debug.Log("[PlayGames] achievement " + achievementID + " +" + steps);
			HostEnvironment.RunLater(() => { if (callback != null) callback(true); });
		}
	}
}
