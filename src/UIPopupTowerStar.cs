/*
 * Offers the star reward stored in the cooking tower. On awake, the text is filled with the
 * tower's current reward count. OK disables its own collider so the reward can't be taken twice,
 * collects the reward from the tower, and animates up to 20 pooled star groups. It then sets the
 * combo label to the new total and closes with OnPopupOk. The TopUI combo panel is switched to
 * this popup when it opens and back to null on both exits.
 */
using System.Collections;
using UnityEngine;

public class UIPopupTowerStar : UIPopupBase
{
	private Transform transCache;

	private UISprite ui_icon;

	private UILabel ui_text;

	private UISprite btn_ok;

	private UISprite btn_cancel;

	protected override void OnAwake()
	{
		transCache = base.transform;
		ui_icon = transCache.Find("ui_icon").GetComponent<UISprite>();
		ui_text = transCache.Find("ui_text").GetComponent<UILabel>();
		btn_ok = transCache.Find("btn_ok").GetComponent<UISprite>();
		btn_cancel = transCache.Find("btn_cancel").GetComponent<UISprite>();
		UIButtonEvent.Get(btn_ok.gameObject).onClick = OnClickOK;
		UIButtonEvent.Get(btn_cancel.gameObject).onClick = OnClickCancel;
		SetTextInfo();
	}

	public override bool OnKeyBack()
	{
		// Back acts as Cancel only when IsKeyBackUsed is set; the base class still decides the
		// return value.
		if (base.IsKeyBackUsed)
		{
			OnClickCancel();
		}
		return base.OnKeyBack();
	}

	public override void OnOpenComplete()
	{
		UnitySingleton<TopUI>.Instance.SwitchComboPanel(transCache);
	}

	public void OnClickOK()
	{
		PlaySoundBtnClick();
		RewardProc();
	}

	public void OnClickCancel()
	{
		PlaySoundBtnClick();
		UnitySingleton<TopUI>.Instance.SwitchComboPanel(null);
		OnPopupCancel();
	}

	private void SetTextInfo()
	{
		UICookingTower tower = UICookingTower.Instance;
		// With no tower instance, the prefab's text stays unchanged.
		if (!(tower == null))
		{
			ui_text.text = string.Format(UnitySingleton<DataManager>.Instance.GetGameText("towerstar"), tower.CurrentStoreTimeRewardCount());
		}
	}

	private void RewardProc()
	{
		UICookingTower tower = UICookingTower.Instance;
		if (!(tower == null))
		{
			btn_ok.GetComponent<BoxCollider2D>().enabled = false;
			int have_star = UnitySingleton<AppManager>.Instance.UserItem.star;
			int add_star = tower.UserStoreTimeRewardProc();
			StartCoroutine(AniShowGetCoin(have_star, add_star));
		}
	}

	private IEnumerator AniShowGetCoin(int have_star, int add_star)
	{
		Vector3 ui_wold_point = ui_icon.transform.position;
		UnitySingleton<TopUI>.Instance.RefreshComboLabel(have_star);
		int start_count = have_star;
		int end_count = have_star + add_star;
		// The icon count is clamped to 1 to 20: a reward of 0 still shows one icon, and a reward
		// of 50 shows 20.
		int count_icon = Mathf.Clamp(add_star, 1, 20);
		float wait_time = 0f;
		float delay_time = 0.05f;
		WaitForSeconds wait = new WaitForSeconds(delay_time);
		while (count_icon > 0)
		{
			UnitySingleton<ObjectPool>.Instance.GetObject(POOL_NAME.COMBOSTARGROUP).SetPosition(transCache, ui_wold_point);
			count_icon--;
			wait_time += delay_time;
			yield return wait;
		}
		// Example: 8 icons take 0.4 seconds, so it waits another 0.6 seconds, keeping the
		// animation at least one second long.
		if (wait_time < 1f)
		{
			yield return new WaitForSeconds(1f - wait_time);
		}
		UnitySingleton<TopUI>.Instance.RefreshComboLabel(end_count);
		UnitySingleton<TopUI>.Instance.SwitchComboPanel(null);
		OnPopupOk();
	}
}
