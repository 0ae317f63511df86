// Stand-in for NGUI's UIRect (headless NGUI stand-in): anchors and alpha are kept, no layout is done.
using UnityEngine;

public class UIRect : MonoBehaviour
{
	public class AnchorPoint
	{
		public Transform target;
		public float relative;
		public int absolute;

		public AnchorPoint() { }
		public AnchorPoint(float relative) { this.relative = relative; }

		public void Set(float relative, float absolute)
		{
			this.relative = relative;
			this.absolute = Mathf.FloorToInt(absolute + 0.5f);
		}

		public void Set(Transform target, float relative, float absolute)
		{
			this.target = target;
			Set(relative, absolute);
		}
	}

	public enum AnchorUpdate
	{
		OnEnable,
		OnUpdate,
		OnStart,
	}

	public AnchorPoint leftAnchor = new AnchorPoint(0f);
	public AnchorPoint rightAnchor = new AnchorPoint(1f);
	public AnchorPoint bottomAnchor = new AnchorPoint(0f);
	public AnchorPoint topAnchor = new AnchorPoint(1f);
	public AnchorUpdate updateAnchors = AnchorUpdate.OnUpdate;

	float mAlpha = 1f;

	public GameObject cachedGameObject { get { return gameObject; } }
	public Transform cachedTransform { get { return transform; } }

	public virtual float alpha { get { return mAlpha; } set { mAlpha = value; } }

	public UIRoot root { get { return NGUITools.FindInParents<UIRoot>(gameObject); } }

	// The four corners (bottom-left, top-left, top-right, bottom-right) in world space.
	public virtual Vector3[] worldCorners
	{
		get
		{
			// All four corners are the transform's position in this stub, so the rect has no
			// extent; in NGUI each widget or panel gives corners from its own bounds.
			Vector3 p = transform.position;
			return new Vector3[] { p, p, p, p };
		}
	}

	public void SetAnchor(Transform t)
	{
		leftAnchor.Set(t, 0f, 0f);
		rightAnchor.Set(t, 1f, 0f);
		bottomAnchor.Set(t, 0f, 0f);
		topAnchor.Set(t, 1f, 0f);
	}

	// No layout is computed headlessly: anchors are only kept.
	public void UpdateAnchors() { }
	public void ResetAndUpdateAnchors() { }

	protected static Vector3[] Corners(Transform t, float x0, float y0, float x1, float y1)
	{
		return new Vector3[]
		{
			t.TransformPoint(new Vector3(x0, y0, 0f)),
			t.TransformPoint(new Vector3(x0, y1, 0f)),
			t.TransformPoint(new Vector3(x1, y1, 0f)),
			t.TransformPoint(new Vector3(x1, y0, 0f)),
		};
	}
}
