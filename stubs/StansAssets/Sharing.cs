// Stand-in for Stan's Assets native sharing (AndroidSocialGate, AndroidInstagramManager, SA.Android.*): shares log a line; Instagram reports success on a later frame.
using System;
using UnityEngine;

namespace SA.Android.Sharing
{
	class StandInMarker { }
}

namespace SA.Android.Utilities
{
	class StandInMarker { }
}

public enum InstagramPostResult { SUCCESS, CANCELED }

public static class AndroidSocialGate
{
	static AndroidSocialGate() { Engine.Resetting += () => OnShareIntentCallback = null; }

	public static event Action<bool, string> OnShareIntentCallback;

	public static void StartShareIntent(string caption, string message, Texture2D texture, string packageNamePattern = "")
	{
		Debug.Log("[Share] intent to " + packageNamePattern + ": " + caption + " / " + message);
		// Always reports success, and no Android share chooser is opened as on a device.
		HostEnvironment.RunLater(() => { if (OnShareIntentCallback != null) OnShareIntentCallback(true, packageNamePattern); });
	}
}

public class AndroidInstagramManager
{
	static AndroidInstagramManager _instance = new AndroidInstagramManager();
	static AndroidInstagramManager() { Engine.Resetting += () => OnPostingCompleteAction = null; }
	public static AndroidInstagramManager Instance { get { return _instance; } }

	public static event Action<InstagramPostResult> OnPostingCompleteAction;

	public void Share(Texture2D texture, string message)
	{
		Debug.Log("[Share] Instagram: " + message);
		HostEnvironment.RunLater(() => { if (OnPostingCompleteAction != null) OnPostingCompleteAction(InstagramPostResult.SUCCESS); });
	}
}
