/*
 * Shows a captured tower screenshot in a popup and shares it to Twitter, Facebook or Instagram.
 * The popup owns the texture passed to SetTowerScreen: it destroys the previous capture when a new
 * one arrives and destroys the current one in OnDestroy. The button group's anchors are applied
 * once, with an iPhone X layout, before the texture is sized. Sharing passes the current capture
 * and records shareKind until the result callback resets it to NONE.
 */
using UnityEngine;

public class UIPopupTowerScreen : UIPopupBase
{
	private Transform transCache;

	private UIPanel ui_panel;

	private UITexture ui_texture;

	private Transform transGroup;

	private GameObject btn_twiter;

	private GameObject btn_facebook;

	private GameObject btn_instar;

	private GameObject btn_close;

	private Texture2D ui_capture;

	private SHARE_KIND shareKind;

	private DataManager dataManager;

	private bool is_anchor;

	protected override void OnAwake()
	{
		dataManager = UnitySingleton<DataManager>.Instance;
		transCache = base.transform;
		ui_panel = GetComponent<UIPanel>();
		ui_texture = transCache.Find("ui_texture").GetComponent<UITexture>();
		transGroup = transCache.Find("ui_group");
		btn_twiter = transGroup.Find("btn_twiter").gameObject;
		btn_facebook = transGroup.Find("btn_facebook").gameObject;
		btn_instar = transGroup.Find("btn_instar").gameObject;
		btn_close = transGroup.Find("btn_close").gameObject;
		UIButtonEvent.Get(btn_twiter).onClick = OnClickTwiter;
		UIButtonEvent.Get(btn_facebook).onClick = OnClickFacebook;
		UIButtonEvent.Get(btn_instar).onClick = OnClickInstar;
		UIButtonEvent.Get(btn_close).onClick = OnClickClose;
		// SetTowerScreen also calls this method, and is_anchor makes sure only the first call
		// applies the anchors.
		SetScreenAnchor();
	}

	protected override void OnStart()
	{
	}

	private void SetScreenAnchor()
	{
		if (!is_anchor)
		{
			is_anchor = true;
			if (UnitySingleton<AppManager>.Instance._isIphoneX)
			{
				UIWidget groupWidget = transGroup.GetComponent<UIWidget>();
				groupWidget.leftAnchor.Set(0f, 0f);
				groupWidget.rightAnchor.Set(1f, 0f);
				groupWidget.bottomAnchor.Set(0f, 0f);
				// On iPhone X the group stretches the full width along the bottom edge and is 200
				// units tall.
				groupWidget.topAnchor.Set(0f, 200f);
			}
			UIWidget[] widgets = transGroup.GetComponentsInChildren<UIWidget>();
			for (int i = 0; i < widgets.Length; i++)
			{
				widgets[i].UpdateAnchors();
			}
		}
	}

	private void DestroyCaptrue()
	{
		if (ui_capture != null)
		{
			Object.Destroy(ui_capture);
		}
		// The field is cleared even when nothing was destroyed, so a later call never destroys a
		// texture twice.
		ui_capture = null;
	}

	private void OnDestroy()
	{
		DestroyCaptrue();
	}

	public void SetTowerScreen(Texture2D capture)
	{
		DestroyCaptrue();
		ui_capture = capture;
		ui_texture.mainTexture = ui_capture;
		SetScreenAnchor();
		if (ui_capture != null)
		{
			// Anchors are refreshed first so height holds the anchored size. Example: height 1000
			// with a 1920x1080 capture gives scale 0.9259 and width 1777, truncated.
			ui_texture.ResetAndUpdateAnchors();
			float scale = (float)ui_texture.height / (float)ui_capture.height;
			ui_texture.width = (int)((float)ui_capture.width * scale);
		}
	}

	public void OnClickClose()
	{
		PlaySoundBtnClick();
		OnPopupCancel();
	}

	public void OnClickTwiter()
	{
		PlaySoundBtnClick();
		ScreenShotShare(SHARE_KIND.TWITTER);
	}

	public void OnClickFacebook()
	{
		PlaySoundBtnClick();
		ScreenShotShare(SHARE_KIND.FACEBOOK);
	}

	public void OnClickInstar()
	{
		PlaySoundBtnClick();
		ScreenShotShare(SHARE_KIND.INSTA);
	}

	private void ScreenShotShare(SHARE_KIND kind)
	{
		shareKind = kind;
		UnitySingleton<AppManager>.Instance.ShareScreenshot(shareKind, ui_capture, SHARE_CALL.TOWER, ShareResult);
	}

	private void ShareResult(bool success)
	{
		shareKind = SHARE_KIND.NONE;
	}
}
