// Stand-in for the AppsFlyer SDK: every call logs one line.
using System.Collections.Generic;
using UnityEngine;

public static class AppsFlyer
{
	public static void setAppsFlyerKey(string key) { Debug.Log("[AppsFlyer] dev key set"); }

	public static string getAppsFlyerId() { return "af_" + HostEnvironment.PlayerName; }

	public static void setCustomerUserID(string id) { Debug.Log("[AppsFlyer] customer user id " + id); }

	public static void setAppID(string appID) { Debug.Log("[AppsFlyer] app id " + appID); }

	public static void init(string devKey, string callbackObject) { Debug.Log("[AppsFlyer] init, callbacks to " + callbackObject); }

	public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
	{
		List<string> parts = new List<string>();
		if (eventValues != null)
			foreach (KeyValuePair<string, string> p in eventValues) parts.Add(p.Key + "=" + p.Value);
		Debug.Log("[AppsFlyer] event " + eventName + " {" + string.Join(", ", parts) + "}");
	}
}

/// <summary>Receives the SDK's callbacks by message in Unity; none come here.</summary>
public class AppsFlyerTrackerCallbacks : MonoBehaviour
{
}
