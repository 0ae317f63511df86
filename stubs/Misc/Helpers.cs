// Stand-in for small outside helpers: UnityDebugger.Debugger (a log) and DisplayMetricsAndroid (the phone's display density).
using UnityEngine;

namespace UnityDebugger
{
	public static class Debugger
	{
		public static void Log(string message) { Debug.Log(message); }
	}
}

public static class DisplayMetricsAndroid
{
	/// <summary>The density of a 1080x1920 (xxhdpi) phone.</summary>
	public static float Density { get { Debug.Log("[DisplayMetrics] density 3"); return 3f; } }
}
