/*
 * Shows a bonus reward popup. Init plays the top-bar purchase particle and fills one icon and
 * count label from the received item. OnClickReward stops the particle and closes the popup with a
 * result value of 1.
 */
using ApiProtocol;
using UnityEngine;

public class UIPopupBonusItem : UIPopupBase
{
	private UISprite _icon;

	private UILabel _count;

	protected override void OnAwake()
	{
		base.OnAwake();
	}

	public void Init(CRecieveItem item)
	{
		UnitySingleton<TopUI>.Instance.PlayMenuPurchaseParticle(true, false, false);
		_icon = transform.Find("Bg/item1/Icon").GetComponent<UISprite>();
		_count = transform.Find("Bg/Count1").GetComponent<UILabel>();
		// The branches are checked in the order shuffle, hint, undo. When several counts are
		// positive the last one wins, and when none is positive the icon and label keep their
		// prefab state.
		if (item._shuffle > 0)
		{
			_icon.spriteName = "dailyshuffle";
			_count.text = string.Format("{0} x{1:#,##0}", UnitySingleton<DataManager>.Instance.GetGameText("shuffle"), item._shuffle);
		}
		if (item._hint > 0)
		{
			_icon.spriteName = "dailyhint";
			_count.text = string.Format("{0} x{1:#,##0}", UnitySingleton<DataManager>.Instance.GetGameText("hint"), item._hint);
		}
		if (item._undo > 0)
		{
			_icon.spriteName = "dailyundo";
			_count.text = string.Format("{0} x{1:#,##0}", UnitySingleton<DataManager>.Instance.GetGameText("undo"), item._undo);
		}
	}

	public void OnClickReward()
	{
		UnitySingleton<TopUI>.Instance.StopMenuPurchaseParticle();
		popupParam.param = 1;
		OnPopupCustom();
	}
}
