// Stand-in for NGUI's UICamera (headless NGUI stand-in): keeps the event state the code reads; the host sends the events.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public class MouseOrTouch
	{
		public Vector2 pos;
		public Vector2 delta;
		public Vector2 totalDelta;
		public GameObject current;
		public GameObject pressed;
		public GameObject dragged;
	}

	static List<UICamera> mList = new List<UICamera>();

	public static UICamera current;
	public static MouseOrTouch currentTouch = new MouseOrTouch();
	public static List<MouseOrTouch> activeTouches = new List<MouseOrTouch>();
	public static int dragCount;
	public static GameObject hoveredObject;
	public static GameObject selectedObject;

	static UICamera() { Engine.Resetting += ResetState; }

	static void ResetState()
	{
		mList.Clear();
		current = null;
		currentTouch = new MouseOrTouch();
		activeTouches.Clear();
		dragCount = 0;
		hoveredObject = null;
		selectedObject = null;
	}

	public Camera cachedCamera { get { return NGUITools.FindComponent<Camera>(gameObject); } }

	public static Camera mainCamera
	{
		get { return mList.Count > 0 ? mList[0].cachedCamera : null; }
	}

	protected void OnEnable() { if (!mList.Contains(this)) mList.Add(this); }
	protected void OnDisable() { mList.Remove(this); }

	// The UI camera of that layer, else the first UI camera.
	public static UICamera FindCameraForLayer(int layer)
	{
		for (int i = 0; i < mList.Count; ++i)
			if (mList[i].gameObject.layer == layer) return mList[i];
		return mList.Count > 0 ? mList[0] : null;
	}

	// A new touch pressed on go becomes the current touch (what a tap on go starts).
	public static void Press(GameObject go)
	{
		MouseOrTouch touch = new MouseOrTouch();
		touch.current = go;
		touch.pressed = go;
		currentTouch = touch;
		current = FindCameraForLayer(go.layer);
		hoveredObject = go;
		selectedObject = go;
	}
}
