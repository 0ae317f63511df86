/*
 * Privacy policy popup: one button opens the policy page in the browser and another closes the
 * popup. Once closing completes, it pushes the config popup, whose message handler pops it again.
 */
using UnityEngine;

public class UIPopupDataPolicy : UIPopupBase
{
    protected override void OnAwake()
	{
		base.OnAwake();
	}

	public void OnClickStickyPolicy()
	{
		Application.OpenURL("http://policy.example/privacy-policy/");
	}

	public void OnClickClose()
	{
		OnPopupCustom();
	}

	public override void OnCloseComplete()
	{
		OpenConfigPopup();
	}

	private void OpenConfigPopup()
	{
		UIPopupBase popup = Push("ui_popup_config", true);
		popup.onPopupMessage = delegate(UIPopupBase popupBase)
		{
			Pop(popupBase);
		};
	}
}
