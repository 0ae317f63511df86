/*
 * A popup that shows the user's star count on its OK button, plus a notice title and a localized
 * message formatted with the number 3. SetButtonType sets up either an OK-only or an OK/Cancel
 * layout and localizes the button labels. OK and Cancel forward to the base popup's OnPopupOk and
 * OnPopupCancel.
 */
using UnityEngine;

public class UIPopupAdsbear : UIPopupBase
{
	private UILabel _starCount;
	private UILabel _title;
	private UILabel _text;

	protected override void OnAwake ()
	{
		_starCount = transform.Find("btn_ok/Star").GetComponent<UILabel>();
		// N0 gives a whole number with group separators, e.g. 12500 shows as 12,500 under an
		// English culture.
		_starCount.text = string.Format("{0:N0}", UnitySingleton<AppManager>.Instance.UserItem.star);

		_title = transform.Find("ui_title").GetComponent<UILabel>();
		_text = transform.Find("ui_text").GetComponent<UILabel>();

		_title.text = UnitySingleton<DataManager>.Instance.GetGameText("notice");
		// The hatchbear text is a format string whose {0} receives 3.
		_text.text = string.Format (UnitySingleton<DataManager>.Instance.GetGameText ("hatchbear"), 3);

	}

	public override void SetButtonType(UIPopupPrefab type)
	{
		Transform cacheTrans = transform;
		Transform trans_btn_cancel = cacheTrans.Find("btn_cancel");
		Transform trans_btn_ok = cacheTrans.Find("btn_ok");

		UILocaleText locale_cancel = trans_btn_cancel.GetComponentInChildren<UILocaleText>();
		UILocaleText locale_ok = trans_btn_ok.GetComponentInChildren<UILocaleText>();
		
		// Only Ok and OkCancel are handled; any other type leaves the buttons as they are.
		switch (type)
		{
		case UIPopupPrefab.Ok:
			trans_btn_cancel.gameObject.SetActive(false);
			trans_btn_ok.gameObject.SetActive(true);
			// With Cancel hidden, OK is centered horizontally and keeps its height.
			trans_btn_ok.localPosition = new Vector3(0, trans_btn_ok.localPosition.y, 0);
			
			locale_ok.findKey = "btn_confirm";
			locale_ok.ApplyLocaleText();
			break;
		case UIPopupPrefab.OkCancel:
			trans_btn_cancel.gameObject.SetActive(true);
			trans_btn_ok.gameObject.SetActive(true);
			
			locale_cancel.findKey = "btn_no";
			locale_cancel.ApplyLocaleText();
			
			locale_ok.findKey = "btn_yes";
			locale_ok.ApplyLocaleText();
			
			// The click sound is added before the handler, so it is registered first.
			var btn_evt_cancel = UIButtonEvent.Get(trans_btn_cancel.gameObject);
			btn_evt_cancel.AddClickEvent(btn_evt_cancel.PlaySoundClick);
			btn_evt_cancel.AddClickEvent(OnClickCancel);
			
			var btn_evt_ok = UIButtonEvent.Get(trans_btn_ok.gameObject);
			btn_evt_ok.AddClickEvent(btn_evt_ok.PlaySoundClick);
			btn_evt_ok.AddClickEvent(OnClickOk);
			break;
		}
	}

	void OnClickOk()
	{
		OnPopupOk();
	}
	void OnClickCancel()
	{
		OnPopupCancel();
	}
}
