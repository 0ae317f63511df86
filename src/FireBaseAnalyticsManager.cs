using UnityEngine;
using Firebase;
using Firebase.Analytics;

/// <summary>
/// Starts Firebase Analytics once its dependencies are available.
/// </summary>
public class FireBaseAnalyticsManager : UnitySingleton<FireBaseAnalyticsManager>
{
	private bool _isInit = false;

	private DependencyStatus dependencyStatus = DependencyStatus.UnavailableOther;

	protected override void Init()
	{
	}

	/// <summary>
	/// Runs only once. Collection is switched on after the dependencies are available, which may
	/// happen after this method returns.
	/// </summary>
	public void FirebaseAnalyticsInit()
	{
		if (_isInit)
		{
			return;
		}

		dependencyStatus = FirebaseApp.CheckDependencies();
		if (dependencyStatus != DependencyStatus.Available)
		{
			FirebaseApp.FixDependenciesAsync().ContinueWith(task => {
				dependencyStatus = FirebaseApp.CheckDependencies();
				if (dependencyStatus == DependencyStatus.Available)
					InitializeFirebase();
			});
		}
		else
			InitializeFirebase();
	}

	private void InitializeFirebase()
	{
		FirebaseAnalytics.SetAnalyticsCollectionEnabled(true);
		_isInit = true;
	}
}
