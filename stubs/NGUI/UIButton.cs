// Stand-in for NGUI's UIButton and UIEventListener (headless NGUI stand-in): the click messages the host sends run their delegates.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : UIWidgetContainer
{
	public static UIButton current;

	public List<EventDelegate> onClick = new List<EventDelegate>();

	// As NGUI's: a button whose collider the code switched off takes no click.
	public bool isEnabled
	{
		get { Collider2D c = NGUITools.FindComponent<Collider2D>(gameObject); return enabled && (c == null || c.enabled); }
		set { enabled = value; }
	}

	protected void OnPress(bool isPressed)
	{
		if (isPressed) UICamera.Press(gameObject);
	}

	protected void OnClick()
	{
		if (!isEnabled) return;
		UIButton prev = current;
		current = this;
		try { EventDelegate.Execute(onClick); }
		finally { current = prev; }
	}
}

public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);
	public delegate void BoolDelegate(GameObject go, bool state);
	public delegate void VectorDelegate(GameObject go, Vector2 delta);

	public VoidDelegate onClick;
	public BoolDelegate onPress;
	public VectorDelegate onDrag;

	protected void OnClick() { if (onClick != null) onClick(gameObject); }
	protected void OnPress(bool isPressed)
	{
		if (isPressed) UICamera.Press(gameObject);
		if (onPress != null) onPress(gameObject, isPressed);
	}
	protected void OnDrag(Vector2 delta) { if (onDrag != null) onDrag(gameObject, delta); }

	public static UIEventListener Get(GameObject go)
	{
		UIEventListener listener = NGUITools.FindComponent<UIEventListener>(go);
		if (listener == null) listener = go.AddComponent<UIEventListener>();
		return listener;
	}
}
