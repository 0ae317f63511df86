using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Code-side button binding. NGUI's camera sends OnClick, OnPress(bool) and OnDrag(Vector2) to the
/// touched object; this passes them on to onClick/onPress/onDrag. AddClickEvent adds further click
/// handlers (NGUI EventDelegates), run after onClick in the order added; adding the same handler
/// twice keeps one, and a handler marked oneShot is removed after it runs once.
/// </summary>
public class UIButtonEvent : MonoBehaviour
{
    public Action onClick;

    public Action<bool> onPress;

    public Action<Vector2> onDrag;

    List<EventDelegate> clickEvents = new List<EventDelegate>();

    /// <summary>
    /// The object's UIButtonEvent, added when missing.
    /// </summary>
    public static UIButtonEvent Get(GameObject go)
    {
        UIButtonEvent buttonEvent = go.GetComponent<UIButtonEvent>();
        if (buttonEvent == null)
        {
            buttonEvent = go.AddComponent<UIButtonEvent>();
        }
        return buttonEvent;
    }

    public EventDelegate AddClickEvent(EventDelegate.Callback callback)
    {
        return EventDelegate.Add(clickEvents, callback);
    }

    public void PlaySoundClick()
    {
        UnitySingleton<SoundManager>.Instance.PlayButtonClick();
    }

    void OnClick()
    {
        if (onClick != null)
        {
            onClick();
        }

        EventDelegate.Execute(clickEvents);
    }

    void OnPress(bool isPressed)
    {
        if (onPress != null)
        {
            onPress(isPressed);
        }
    }

    void OnDrag(Vector2 delta)
    {
        if (onDrag != null)
        {
            onDrag(delta);
        }
    }
}
