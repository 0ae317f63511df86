// Stand-in for Unity's Social API (UnityEngine.SocialPlatforms), the Android Java bridge (AndroidJavaClass/Object)
// and the UnityEngine.UI namespace (headless engine stand-in).
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
	public enum UserState { Online, OnlineAndAway, OnlineAndBusy, Offline, Playing }

	public interface IUserProfile
	{
		string userName { get; }
		string id { get; }
		bool isFriend { get; }
		UserState state { get; }
	}

	public interface ILocalUser : IUserProfile
	{
		bool authenticated { get; }
		bool underage { get; }
		void Authenticate(Action<bool> callback);
		void Authenticate(Action<bool, string> callback);
	}

	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
		void ReportScore(long score, string board, Action<bool> callback);
		void ReportProgress(string achievementID, double progress, Action<bool> callback);
		void ShowAchievementsUI();
		void ShowLeaderboardUI();
	}

	// The built-in platform: sign-in succeeds on a later frame as the player the host names; the rest logs a line.
	public class LocalPlatform : ISocialPlatform
	{
		class LocalUser : ILocalUser
		{
			bool m_Auth;
			public string userName { get { return HostEnvironment.PlayerName; } }
			public string id { get { return m_Auth ? HostEnvironment.PlayerName : "0"; } }
			public bool isFriend { get { return false; } }
			public UserState state { get { return UserState.Online; } }
			public bool authenticated { get { return m_Auth; } }
			public bool underage { get { return false; } }
			public void Authenticate(Action<bool> callback) { Authenticate((ok, err) => { if (callback != null) callback(ok); }); }
			public void Authenticate(Action<bool, string> callback)
			{
				HostEnvironment.RunLater(() => { m_Auth = true; if (callback != null) callback(true, null); });
			}
		}
		readonly LocalUser m_User = new LocalUser();
		public ILocalUser localUser { get { return m_User; } }
		public void ReportScore(long score, string board, Action<bool> callback)
		{
			Console.WriteLine("Social.ReportScore: " + score + " " + board);
			if (callback != null) HostEnvironment.RunLater(() => callback(true));
		}
		public void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			Console.WriteLine("Social.ReportProgress: " + achievementID + " " + progress);
			if (callback != null) HostEnvironment.RunLater(() => callback(true));
		}
		public void ShowAchievementsUI() { Console.WriteLine("Social.ShowAchievementsUI"); }
		public void ShowLeaderboardUI() { Console.WriteLine("Social.ShowLeaderboardUI"); }
	}
}

namespace UnityEngine
{
	public static class Social
	{
		static ISocialPlatform s_Active;
		public static ISocialPlatform Active { get { return s_Active ?? (s_Active = new LocalPlatform()); } set { s_Active = value; } }
		public static ILocalUser localUser { get { return Active.localUser; } }
		public static void ReportScore(long score, string board, Action<bool> callback) { Active.ReportScore(score, board, callback); }
		public static void ReportProgress(string achievementID, double progress, Action<bool> callback) { Active.ReportProgress(achievementID, progress, callback); }
		public static void ShowAchievementsUI() { Active.ShowAchievementsUI(); }
		public static void ShowLeaderboardUI() { Active.ShowLeaderboardUI(); }
		internal static void Reset() { s_Active = null; }
	}

	// No Java here: calls answer a blank object (or the type's default) and log nothing.
	public class AndroidJavaObject : IDisposable
	{
		readonly string m_Class;
		public AndroidJavaObject(string className, params object[] args) { m_Class = className; }
		/// <summary>
		/// This stands in for every Java result with a new AndroidJavaObject named after the
		/// member, an empty string or default(T), where Unity returns what the Java call or field
		/// gave.
		/// </summary>
		static T Answer<T>(string name)
		{
			if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(name);
			if (typeof(T) == typeof(string)) return (T)(object)"";
			return default(T);
		}
		/// <summary>
		/// This does nothing and ignores its arguments, where Unity invokes the Java method through
		/// JNI.
		/// </summary>
		public void Call(string methodName, params object[] args) { }
		public T Call<T>(string methodName, params object[] args) { return Answer<T>(methodName); }
		public void CallStatic(string methodName, params object[] args) { }
		public T CallStatic<T>(string methodName, params object[] args) { return Answer<T>(methodName); }
		public T Get<T>(string fieldName) { return Answer<T>(fieldName); }
		public void Set<T>(string fieldName, T val) { }
		public T GetStatic<T>(string fieldName) { return Answer<T>(fieldName); }
		public void SetStatic<T>(string fieldName, T val) { }
		/// <summary>
		/// This does nothing here, where Unity releases the Java reference it holds.
		/// </summary>
		public void Dispose() { }
		public override string ToString() { return m_Class; }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}

namespace UnityEngine.UI
{
	// Only the namespace is imported by the game; this is its one type.
	public class Graphic : Behaviour
	{
		public Color color = Color.white;
	}
}
