// Stand-in for NGUI's UICenterOnChild and UIWrapContent (headless NGUI stand-in).
using UnityEngine;

// Centers the scroll view on the child nearest to the middle of its panel, at once.
public class UICenterOnChild : MonoBehaviour
{
	public delegate void OnCenterCallback(GameObject centeredObject);
	public delegate void OnFinished();

	public float springStrength = 8f;
	public OnCenterCallback onCenter;
	public OnFinished onFinished;

	GameObject mCenteredObject;
	public GameObject centeredObject { get { return mCenteredObject; } }

	UIScrollView ScrollView()
	{
		return NGUITools.FindInParents<UIScrollView>(gameObject);
	}

	public void Recenter()
	{
		UIScrollView sv = ScrollView();
		if (sv == null) return;
		Vector3[] corners = sv.panel.worldCorners;
		Vector3 center = (corners[0] + corners[2]) * 0.5f;
		Transform closest = null;
		float best = float.MaxValue;
		for (int i = 0; i < transform.childCount; ++i)
		{
			Transform t = transform.GetChild(i);
			if (!t.gameObject.activeInHierarchy) continue;
			float d = (t.position - center).sqrMagnitude;
			if (d < best)
			{
				best = d;
				closest = t;
			}
		}
		CenterOn(closest);
	}

	public void CenterOn(Transform target)
	{
		UIScrollView sv = ScrollView();
		if (sv != null && target != null)
		{
			Vector3[] corners = sv.panel.worldCorners;
			Vector3 center = (corners[0] + corners[2]) * 0.5f;
			Transform pt = sv.transform;
			Vector3 offset = pt.InverseTransformPoint(target.position) - pt.InverseTransformPoint(center);
			if (sv.movement == UIScrollView.Movement.Horizontal) offset.y = 0f;
			if (sv.movement == UIScrollView.Movement.Vertical) offset.x = 0f;
			offset.z = 0f;
			// The whole offset is applied in one step, whereas NGUI springs the panel there at
			// springStrength, which this stub never reads.
			sv.MoveRelative(-offset);
		}
		mCenteredObject = target != null ? target.gameObject : null;
		if (onCenter != null) onCenter(mCenteredObject);
		// Called at once here, whereas NGUI calls it only when the spring motion ends.
		if (onFinished != null) onFinished();
	}
}

// Keeps a row of children wrapped around the middle of the scroll view as it moves.
public class UIWrapContent : MonoBehaviour
{
	public delegate void OnInitializeItem(GameObject go, int wrapIndex, int realIndex);

	/// <summary>
	/// There are no minIndex or maxIndex bounds here, so children wrap without end, as NGUI's
	/// UIWrapContent does only when those two are equal.
	/// </summary>
	public int itemSize = 100;
	public OnInitializeItem onInitializeItem;

	bool mStarted;
	UIScrollView mScroll;

	protected void Start()
	{
		mScroll = NGUITools.FindInParents<UIScrollView>(gameObject);
		bool horizontal = mScroll == null || mScroll.movement != UIScrollView.Movement.Vertical;
		int n = 0;
		for (int i = 0; i < transform.childCount; ++i)
		{
			Transform t = transform.GetChild(i);
			if (!t.gameObject.activeSelf) continue;
			t.localPosition = horizontal ? new Vector3(n * itemSize, 0f, 0f) : new Vector3(0f, -n * itemSize, 0f);
			Initialize(t, n, horizontal);
			++n;
		}
		mStarted = true;
	}

	protected void LateUpdate()
	{
		if (!mStarted || mScroll == null) return;
		bool horizontal = mScroll.movement != UIScrollView.Movement.Vertical;
		int count = 0;
		for (int i = 0; i < transform.childCount; ++i) if (transform.GetChild(i).gameObject.activeSelf) ++count;
		float extents = itemSize * count * 0.5f;
		Vector4 clip = mScroll.panel.finalClipRegion;
		Vector3 center = transform.InverseTransformPoint(mScroll.transform.TransformPoint(new Vector3(clip.x, clip.y, 0f)));
		int n = 0;
		for (int i = 0; i < transform.childCount; ++i)
		{
			Transform t = transform.GetChild(i);
			if (!t.gameObject.activeSelf) continue;
			Vector3 p = t.localPosition;
			float d = horizontal ? p.x - center.x : p.y - center.y;
			float shift = 0f;
			if (d < -extents) shift = extents * 2f;
			else if (d > extents) shift = -extents * 2f;
			if (shift != 0f)
			{
				if (horizontal) p.x += shift;
				else p.y += shift;
				t.localPosition = p;
				Initialize(t, n, horizontal);
			}
			++n;
		}
	}

	void Initialize(Transform t, int wrapIndex, bool horizontal)
	{
		if (onInitializeItem == null || itemSize == 0) return;
		float p = horizontal ? t.localPosition.x : -t.localPosition.y;
		onInitializeItem(t.gameObject, wrapIndex, Mathf.RoundToInt(p / itemSize));
	}
}
