// Stand-in for Firebase Analytics (Firebase.Analytics): every call logs one line.
using UnityEngine;

namespace Firebase.Analytics
{
	public static class FirebaseAnalytics
	{
		public static void SetAnalyticsCollectionEnabled(bool enabled) { Debug.Log("[Analytics] collection " + (enabled ? "on" : "off")); }
	}
}
