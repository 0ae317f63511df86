// Stand-in for NGUI's UIPanel and UIRoot (headless NGUI stand-in): clipping values are kept, nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

public class UIPanel : UIRect
{
	public enum Clipping
	{
		None,
		TextureMask,
		SoftClip,
		ConstrainButDontClip,
	}

	public int depth;
	public Clipping clipping = Clipping.None;
	public Vector4 baseClipRegion = new Vector4(0f, 0f, 300f, 200f);
	public Vector2 clipOffset;

	public Vector4 finalClipRegion
	{
		get { return new Vector4(baseClipRegion.x + clipOffset.x, baseClipRegion.y + clipOffset.y, baseClipRegion.z, baseClipRegion.w); }
	}

	public override Vector3[] worldCorners
	{
		get
		{
			Vector4 r = finalClipRegion;
			float hx = r.z * 0.5f;
			float hy = r.w * 0.5f;
			return Corners(transform, r.x - hx, r.y - hy, r.x + hx, r.y + hy);
		}
	}

	public void Refresh() { }
	public void ParentHasChanged() { }
}

public class UIRoot : MonoBehaviour
{
	public static List<UIRoot> list = new List<UIRoot>();

	static UIRoot() { Engine.Resetting += delegate { list.Clear(); }; }

	public int manualWidth = 720;
	public int manualHeight = 1280;

	/// <summary>
	/// Always manualHeight in this stub, whereas NGUI's UIRoot derives it from its scaling style
	/// and the screen height.
	/// </summary>
	public int activeHeight { get { return manualHeight; } }

	protected void OnEnable() { if (!list.Contains(this)) list.Add(this); }
	protected void OnDisable() { list.Remove(this); }
}
