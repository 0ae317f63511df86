// Stand-in for the Firebase app core (Firebase, Firebase.Unity.Editor): dependencies are always available; continuations run on the main loop.
using System;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase
{
	public enum DependencyStatus { Available, UnavailableDisabled, UnavailableInvalid, UnavailableMissing, UnavailablePermission, UnavailableUpdating, UnavailableUpdaterequired, UnavailableOther }

	public class FirebaseApp
	{
		static FirebaseApp _default = new FirebaseApp();
		public static FirebaseApp DefaultInstance { get { return _default; } }

		public static DependencyStatus CheckDependencies() { return DependencyStatus.Available; }

		public static StandInTask<DependencyStatus> FixDependenciesAsync() { return new StandInTask<DependencyStatus>(DependencyStatus.Available); }
	}

	/// <summary>
	/// A task that is already complete. Its ContinueWith runs the continuation on the engine's main
	/// loop on a later frame (never on another thread), as the SDK's callbacks come back.
	/// </summary>
	public class StandInTask<T> : Task<T>
	{
		internal StandInTask(T result) : base(() => result) { RunSynchronously(); }

		public new Task ContinueWith(Action<Task<T>> continuation)
		{
			HostEnvironment.RunLater(() => continuation(this));
			return Task.CompletedTask;
		}
	}
}

namespace Firebase.Unity.Editor
{
	public static class FirebaseEditorExtensions
	{
		public static void SetEditorDatabaseUrl(this FirebaseApp app, string url) { }
	}
}
