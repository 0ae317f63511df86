// Stand-in for NGUI's UIWidgetContainer, UIGrid and UITable (headless NGUI stand-in): Reposition lays out the active children.
using System.Collections.Generic;
using UnityEngine;

public class UIWidgetContainer : MonoBehaviour
{
	// The active children in sibling order, or sorted by name.
	protected List<Transform> GetChildList(bool byName)
	{
		List<Transform> list = new List<Transform>();
		Transform t = transform;
		for (int i = 0; i < t.childCount; ++i)
		{
			Transform child = t.GetChild(i);
			if (child.gameObject.activeSelf) list.Add(child);
		}
		if (byName) list.Sort(delegate (Transform a, Transform b) { return string.CompareOrdinal(a.name, b.name); });
		return list;
	}
}

public class UIGrid : UIWidgetContainer
{
	public enum Arrangement
	{
		Horizontal,
		Vertical,
	}

	public enum Sorting
	{
		None,
		Alphabetic,
	}

	public Arrangement arrangement = Arrangement.Horizontal;
	public Sorting sorting = Sorting.None;
	public int maxPerLine;
	public float cellWidth = 200f;
	public float cellHeight = 200f;

	protected void Start() { Reposition(); }

	public void Reposition()
	{
		List<Transform> list = GetChildList(sorting == Sorting.Alphabetic);
		for (int i = 0; i < list.Count; ++i)
		{
			int line = maxPerLine > 0 ? i / maxPerLine : 0;
			int pos = maxPerLine > 0 ? i % maxPerLine : i;
			Vector3 p = list[i].localPosition;
			if (arrangement == Arrangement.Horizontal)
				list[i].localPosition = new Vector3(pos * cellWidth, -line * cellHeight, p.z);
			else
				list[i].localPosition = new Vector3(line * cellWidth, -pos * cellHeight, p.z);
		}
	}
}

public class UITable : UIWidgetContainer
{
	public int columns;
	public Vector2 padding = Vector2.zero;
	public bool sorting;

	protected void Start() { Reposition(); }

	// Columns as wide as their widest child, rows as high as their highest child (widget sizes).
	public void Reposition()
	{
		List<Transform> list = GetChildList(sorting);
		int cols = columns > 0 ? columns : Mathf.Max(1, list.Count);
		int rows = list.Count == 0 ? 0 : (list.Count + cols - 1) / cols;
		float[] widths = new float[cols];
		float[] heights = new float[rows];
		for (int i = 0; i < list.Count; ++i)
		{
			// Only a UIWidget on the child itself gives its size, and a child without one counts
			// as zero, whereas NGUI's UITable measures the bounds of all widgets under each child.
			UIWidget w = NGUITools.FindComponent<UIWidget>(list[i].gameObject);
			if (w == null) continue;
			widths[i % cols] = Mathf.Max(widths[i % cols], w.width);
			heights[i / cols] = Mathf.Max(heights[i / cols], w.height);
		}
		float y = -padding.y;
		for (int r = 0; r < rows; ++r)
		{
			float x = padding.x;
			for (int c = 0; c < cols && r * cols + c < list.Count; ++c)
			{
				Transform t = list[r * cols + c];
				t.localPosition = new Vector3(x, y, t.localPosition.z);
				x += widths[c] + padding.x * 2f;
			}
			y -= heights[r] + padding.y * 2f;
		}
	}
}
