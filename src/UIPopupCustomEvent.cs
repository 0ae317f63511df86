/*
 * Relays a UI event to the nearest parent UIPopupBase as message msg with param and obj. If
 * popupBase is unassigned, Start looks it up, and the event is dropped when none is found.
 */
using UnityEngine;

public class UIPopupCustomEvent : MonoBehaviour
{
	public UIPopupBase popupBase;

	public int param;

	public object obj;

	public UIPopupMsg msg = UIPopupMsg.Custom;

	private void Start()
	{
		if (popupBase == null)
		{
			popupBase = GetComponentInParent<UIPopupBase>();
		}
	}

	public void OnPopupCustomEvent()
	{
		if (popupBase == null)
		{
			return;
		}
		popupBase.OnMessageParam(msg, param, obj);
	}
}
