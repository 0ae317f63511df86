/*
 * Debug popup that edits AppManager's user data in place: it toggles an FPS overlay, resets all
 * data to defaults, flips the no-ads flags, grants or clears a lucky card, buys every card deck
 * and table, or strips owned decks and tables back to the defaults. IniSetData, SaveData and
 * OnChangeValueData have empty bodies, so OnClickSave only saves, switches the card background
 * colour and closes with Ok. The nested MonoBehaviours are input widgets (a number field, a text
 * field and a clamped slider bar with step buttons), each wiring its "value" label's UIInput in
 * Awake.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIPopupEditorItem : UIPopupBase
{
	Transform transCache;
	UILabel ui_text = null;
	UIPopupEditorItemString user_id = null;
	UIPopupEditorItemValue time_hour = null;
	UIPopupEditorItemValue time_min = null;
	UIPopupEditorItemValue eventPackage = null;
	UIPopupEditorItemBar bar_coin = null;
	UIPopupEditorItemBar bar_star = null;
	UIPopupEditorItemBar bar_hint = null;
	UIPopupEditorItemBar bar_undo = null;
	UIPopupEditorItemBar bar_shuffle = null;
	UIPopupEditorItemBar bar_attend = null;
	UISprite _noadsCheck = null;
	UILabel luckyLabel = null;
	bool isLucky = false;
	AppManager appManager = null;

	protected override void OnAwake()
	{
		appManager = UnitySingleton<AppManager>.Instance;
		transCache = transform;
	}

	protected override void OnStart()
	{
		IniSetData();
	}

	void IniSetData()
	{

	}

	void SaveData()
	{

	}

void OnClickFPS()
	{
		// Each click flips the overlay: it adds FPSDisplay to AppManager's object when absent and
		// destroys it when present.
		FPSDisplay fpsScript = appManager.GetComponent<FPSDisplay>();
		if (fpsScript == null)
		{
			appManager.gameObject.AddComponent<FPSDisplay>();
		}
		else
		{
			Destroy(fpsScript);
		}
	}

	void OnClickDelete()
	{
		// The defaults are loaded and then saved, so the stored copy is overwritten before the
		// reload.
		UserInfoData userInfo = appManager.UserInfoDefault();
		userInfo.VersionCheck();
		appManager.UserInfoLoadData(userInfo);
		appManager.UserInfoSave();
		appManager.ReloadUserDataSync();
	}

	void OnClickSave()
	{
		SaveData();
		appManager.UserInfoSave();
		UnitySingleton<CardManager>.Instance.SwitchBgColor();
		OnPopupOk();
	}

	void OnClickClose()
	{
		OnPopupCancel();
	}

	void OnChangeValueData(UIPopupEditorItemBar itembar)
	{

	}

	public void OnClickNoAds()
	{
		// Both flags are always set together, so they stay equal after every click.
		if (UnitySingleton<AppManager>.Instance.UserOption.hasNoAdsItem)
		{
			UnitySingleton<AppManager>.Instance.UserOption.hasNoAdsItem = false;
			UnitySingleton<AppManager>.Instance.UserOption.hasAdsSkip = false;
		}
		else
		{
			UnitySingleton<AppManager>.Instance.UserOption.hasNoAdsItem = true;
			UnitySingleton<AppManager>.Instance.UserOption.hasAdsSkip = true;
		}
		NoAdsCheck();
	}

	void NoAdsCheck()
	{
		if (appManager.UserOption.hasNoAdsItem)
		{
			_noadsCheck.enabled = true;
		}
		else
		{
			_noadsCheck.enabled = false;
		}
	}

	void LuckyCheck()
	{
		// The lucky card is active while Now's ticks are below finishTime; the label names the
		// action the next click performs.
		isLucky = appManager.Now.Ticks < appManager.UserLuckyCard.finishTime;
		if (isLucky)
		{
			luckyLabel.text = "Release\nLuckyCard";
		}
		else
		{
			luckyLabel.text = "Set\nLuckyCard";
		}
	}

	public void AllCardPurchase()
	{
		List<ExportCardDeck> cardAll = UnitySingleton<DataManager>.Instance.GetAllCardDeckDataToList();
		for (int i = 0; i < cardAll.Count; i++)
		{
			appManager.PurchaseCardDeckId(cardAll[i].sid, false);
		}
	}

	public void AllTablePurchase()
	{
		List<ExportTable> tableAll = UnitySingleton<DataManager>.Instance.GetAllTableDataToList();
		for (int i = 0; i < tableAll.Count; i++)
		{
			appManager.PurchaseTableId(tableAll[i].sid, false);
		}
	}

	public void DeleteAll()
	{
		// Loops backwards so RemoveAt never shifts an entry still to be visited; [default, 5, 7]
		// becomes [default]. The current item is then reset to the default even if it was not in
		// the list.
		for (int i = appManager.UserItem.cardOwnDeck.Count - 1; i >= 0; i--)
		{
			if (appManager.UserItem.cardOwnDeck[i] != UserItemData.DEFAULT_CARD_DECK)
			{
				appManager.UserItem.cardOwnDeck.RemoveAt(i);
			}
		}
		appManager.UserItem.currentCardDeck = UserItemData.DEFAULT_CARD_DECK;

		for (int i = appManager.UserItem.tableOwn.Count - 1; i >= 0; i--)
		{
			if (appManager.UserItem.tableOwn[i] != UserItemData.DEFAULT_TABLE)
			{
				appManager.UserItem.tableOwn.RemoveAt(i);
			}
		}
		appManager.UserItem.currentTable = UserItemData.DEFAULT_TABLE;
	}

	public void OnClickLuckyCard()
	{
		if (!isLucky)
		{
			// Grants a 500-coin lucky card on the current deck that ends 60 minutes from Now; the
			// else branch zeroes every lucky card field, and LuckyCheck recomputes isLucky
			// afterwards.
			UnitySingleton<AppManager>.Instance.UserLuckyCard.finishTime = UnitySingleton<AppManager>.Instance.Now.AddMinutes(60).Ticks;
			UnitySingleton<AppManager>.Instance.UserLuckyCard.cardID = UnitySingleton<AppManager>.Instance.UserItem.currentCardDeck;
			UnitySingleton<AppManager>.Instance.UserLuckyCard.luckyItem = LUCKY_CARD_ITEM.Coin;
			UnitySingleton<AppManager>.Instance.UserLuckyCard.itemCount = 500;
		}
		else
		{
			isLucky = false;
			UnitySingleton<AppManager>.Instance.UserLuckyCard.freeLastDay = 0;
			UnitySingleton<AppManager>.Instance.UserLuckyCard.finishTime = 0;
			UnitySingleton<AppManager>.Instance.UserLuckyCard.cardID = 0;
			UnitySingleton<AppManager>.Instance.UserLuckyCard.luckyItem = LUCKY_CARD_ITEM.None;
			UnitySingleton<AppManager>.Instance.UserLuckyCard.itemCount = 0;
			UnitySingleton<AppManager>.Instance.UserLuckyCard.daySpinCount = 0;
		}
		LuckyCheck();
	}

	public class UIPopupEditorItemValue : MonoBehaviour
	{
		UILabel ui_value;
		UIInput ui_input;

		public System.Action<UIPopupEditorItemValue> onSubmit;

		int _value = 0;
		public int Value
		{
			get { return _value; }
			set
			{
				_value = value;
				ui_value.text = string.Format("{0}", _value);
			}
		}

		void Awake()
		{
			Transform compCache = transform;
			ui_value = compCache.Find("value").GetComponent<UILabel>();
			ui_input = ui_value.GetComponent<UIInput>();

			EventDelegate.Add(ui_input.onSubmit, OnInputSubmit);
		}

		/// <summary>
		/// Text that does not parse leaves Value unchanged, but onSubmit still fires.
		/// </summary>
		void OnInputSubmit()
		{
			int get_value = 0;
			if (int.TryParse(ui_input.value, out get_value))
			{
				Value = get_value;
			}
			if (onSubmit != null)
			{
				onSubmit(this);
			}
		}
	}

	public class UIPopupEditorItemString : MonoBehaviour
	{
		UILabel ui_value;
		UIInput ui_input;

		public System.Action<UIPopupEditorItemString> onSubmit;

		string _value = null;
		public string Value
		{
			get { return _value; }
			set
			{
				_value = value;
				ui_value.text = _value;
			}
		}

		void Awake()
		{
			Transform compCache = transform;
			ui_value = compCache.Find("value").GetComponent<UILabel>();
			ui_input = ui_value.GetComponent<UIInput>();

			EventDelegate.Add(ui_input.onSubmit, OnInputSubmit);
		}

		void OnInputSubmit()
		{
			// Any text is accepted, including an empty string.
			Value = ui_input.value;
			if (onSubmit != null)
			{
				onSubmit(this);
			}
		}
	}

	public class UIPopupEditorItemBar : MonoBehaviour
	{
		UILabel ui_name;
		UILabel ui_value;
		UISlider ui_slider;
		UIInput ui_input;
		int gageValue = 0;
		int gageDefault = 0;
		/// <summary>
		/// Setting GageValue also moves the slider; setting GageDefault sets both values, so
		/// IsChangeValue is false right afterwards.
		/// </summary>
		public int GageValue
		{
			get { return gageValue; }
			set { SetValueData(value, true); }
		}
		public int GageDefault
		{
			get { return gageDefault; }
			set { GageValue = gageDefault = value; }
		}
		/// <summary>
		/// Both bounds default to 0, which clamps every value to 0 until they are set; set them
		/// before any value.
		/// </summary>
		public int GageMin { get; set; }
		public int GageMax { get; set; }

		void Awake()
		{
			Transform compCache = transform;
			ui_name = compCache.Find("name").GetComponent<UILabel>();
			ui_value = compCache.Find("value").GetComponent<UILabel>();
			ui_slider = compCache.Find("slider").GetComponent<UISlider>();
			ui_input = ui_value.GetComponent<UIInput>();

			EventDelegate.Add(ui_input.onSubmit, OnInputSubmit);
			// Set replaces any existing onChange handlers, while Add appends to onSubmit.
			EventDelegate.Set(ui_slider.onChange, OnChangeSlider);
			ui_slider.onDragFinished = OnChangeSlider;

			UIButtonEvent.Get(compCache.Find("btn_left").gameObject).onClick = OnClickLeft;
			UIButtonEvent.Get(compCache.Find("btn_right").gameObject).onClick = OnClickRight;
		}

		public bool IsChangeValue()
		{
			return this.GageDefault != this.GageValue;
		}

		void SetValueData(int value, bool chage_bar)
		{
			gageValue = Mathf.Clamp(value, GageMin, GageMax);
			ui_value.text = string.Format("{0:N0}", gageValue);

			if (chage_bar)
			{
				// Maps the value to a slider fraction: with bounds 0 to 200, a value of 50 gives
				// 0.25.
				ui_slider.value = (float)(gageValue - GageMin) / (float)(GageMax - GageMin);
			}
		}

		void OnInputSubmit()
		{
			int get_value = 0;
			if (int.TryParse(ui_input.value, out get_value))
			{
				GageValue = get_value;
			}
		}

		void OnChangeSlider()
		{
			// The reverse mapping truncates, so 0.25 on 0 to 200 gives 50; false keeps the slider
			// from being set again while it is being dragged.
			SetValueData((int)Mathf.Lerp(GageMin, GageMax, ui_slider.value), false);
		}

		void OnClickLeft()
		{
			// The step buttons go through the clamp, so they stop at GageMin and GageMax.
			GageValue--;
		}

		void OnClickRight()
		{
			GageValue++;
		}
	}
}
