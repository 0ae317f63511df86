using UnityEngine;

/// <summary>
/// What only the phone's own system can tell. AdsManager takes TopHeight, the status bar height in
/// pixels, off the screen height when it places the banner.
/// </summary>
public class NativeManager : UnitySingleton<NativeManager>
{
	public int TopHeight { get; private set; }

	/// <summary>
	/// The game runs full screen, so no status bar sits above it.
	/// </summary>
	protected override void Init()
	{
		TopHeight = 0;
	}
}
