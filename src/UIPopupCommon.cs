/*
 * Sets up a shared confirmation popup as either a single centered confirm button or a yes/no pair.
 * OnAwake caches both button transforms and their locale-text components for SetButtonType to use.
 */
using UnityEngine;

public class UIPopupCommon : UIPopupBase
{
	private Transform transBtnOk;

	private Transform transBtnCancel;

	public UILocaleText locale_btn_ok
	{
		get;
		private set;
	}

	public UILocaleText locale_btn_cancel
	{
		get;
		private set;
	}

	protected override void OnAwake()
	{
		Transform transform = base.transform;
		transBtnOk = transform.Find("btn_ok");
		transBtnCancel = transform.Find("btn_cancel");
		locale_btn_ok = transBtnOk.GetComponentInChildren<UILocaleText>();
		locale_btn_cancel = transBtnCancel.GetComponentInChildren<UILocaleText>();
	}

	public override void SetButtonType(UIPopupPrefab type)
	{
		// Button types other than these two match no case and leave both buttons unchanged.
		switch (type)
		{
		case UIPopupPrefab.Ok:
			transBtnCancel.gameObject.SetActive(value: false);
			transBtnOk.gameObject.SetActive(value: true);
			// Only x is zeroed, so the lone button is centered horizontally and keeps its prefab
			// height.
			transBtnOk.localPosition = new Vector3(0f, transBtnOk.localPosition.y, 0f);
			locale_btn_ok.findKey = "btn_confirm";
			locale_btn_ok.ApplyLocaleText();
			break;
		case UIPopupPrefab.OkCancel:
			transBtnCancel.gameObject.SetActive(value: true);
			transBtnOk.gameObject.SetActive(value: true);
			locale_btn_cancel.SetFindKey("btn_no");
			locale_btn_ok.SetFindKey("btn_yes");
			break;
		}
	}
}
