/*
 * Shows a discounted in-app package popup. Init fills one of two item layouts from the event data
 * and sets the discount and price, and OnClickBuy starts the store purchase. After a purchase,
 * PurchaseComplete spawns pooled flying stars toward the top bar and counts them in _flyingCount.
 * Each arrival decrements that count, and a single waiter coroutine closes the popup once it
 * reaches zero. While stars are in flight, buying is ignored and IsKeyBackUsed stays cleared.
 * Closing through StarFlyingComplete clears the current event package id, saves user info and
 * calls SetSuperSale.
 */
using System.Collections;
using UnityEngine;

public class UIPopupSupersale : UIPopupBase
{
	private Transform _transform;

	private UILabel _noAdsInfoLabel;

	private GameObject[] _setItems;

	private UITexture _frontTex;

	private UITexture _backTex;

	private UILabel[] _item1Count;

	private UISprite[] _item1Icon;

	private UILabel[] _item2Count;

	private UISprite[] _item2Icon;

	private UILabel _salePercent;

	private UILabel _finalPrice;

	private GameObject _closeBtn;

	private GameObject _priceBtn;

	private ExportIABEvent iabEventData;

	private IEnumerator _waitFlyingItem;

	private int _flyingCount;

	private IngameUIController _ingameUIController;

	protected override void OnAwake()
	{
		base.OnAwake();
		_transform = base.transform;
		// Every lookup below uses a fixed hierarchy path, so a renamed child makes Find return
		// null and the following GetComponent or gameObject call throw.
		_ingameUIController = GameObject.Find("UI Root/IngameUI").GetComponent<IngameUIController>();
		_noAdsInfoLabel = _transform.Find("ui_bg/Info").GetComponent<UILabel>();
		_setItems = new GameObject[2];
		for (int i = 0; i < _setItems.Length; i++)
		{
			// Index 0 maps to the child "Set2" and index 1 to "Set3".
			_setItems[i] = _transform.Find(string.Format("Set{0}", i + 2)).gameObject;
		}
		_item1Count = new UILabel[2];
		_item1Icon = new UISprite[2];
		_item2Count = new UILabel[2];
		_item2Icon = new UISprite[2];
		// Each set has exactly two slots, Item1 and Item2, so a package can show at most two
		// items.
		for (int j = 0; j < 2; j++)
		{
			_item1Count[j] = _setItems[0].transform.Find(string.Format("Item{0}/Label", j + 1)).GetComponent<UILabel>();
			_item1Icon[j] = _setItems[0].transform.Find(string.Format("Item{0}/icon", j + 1)).GetComponent<UISprite>();
			_item2Count[j] = _setItems[1].transform.Find(string.Format("Item{0}/Label", j + 1)).GetComponent<UILabel>();
			_item2Icon[j] = _setItems[1].transform.Find(string.Format("Item{0}/icon", j + 1)).GetComponent<UISprite>();
		}
		_salePercent = _transform.Find("ui_bg/SaleSpr/Percent").GetComponent<UILabel>();
		_finalPrice = _transform.Find("ui_bg/PriceBtn/FinalPrice").GetComponent<UILabel>();
		// Card textures exist only under the second set, which only ID_03 and ID_04 activate.
		_frontTex = _setItems[1].transform.Find("Card/Front").GetComponent<UITexture>();
		_backTex = _setItems[1].transform.Find("Card/Back").GetComponent<UITexture>();
		_priceBtn = _transform.Find("ui_bg/PriceBtn").gameObject;
		_closeBtn = _transform.Find("ui_bg/Close").gameObject;
		// Handlers run in the order added, so OnClickBuy runs before the click sound.
		UIButtonEvent btnEvent = UIButtonEvent.Get(_priceBtn);
		btnEvent.AddClickEvent(OnClickBuy);
		btnEvent.AddClickEvent(btnEvent.PlaySoundClick);
		btnEvent = UIButtonEvent.Get(_closeBtn);
		btnEvent.AddClickEvent(OnClickClose);
		btnEvent.AddClickEvent(btnEvent.PlaySoundClick);
	}

	public void Init(EVENT_PACKAGE_ID eventId)
	{
		iabEventData = UnitySingleton<DataManager>.Instance.GetIabEvent(eventId);
		// The no-ads info label stays visible only for ids not ordered above ID_01 in the enum.
		if (iabEventData.eid > EVENT_PACKAGE_ID.ID_01)
		{
			_noAdsInfoLabel.enabled = false;
		}
		UISprite[] icons = null;
		UILabel[] counts = null;
		// Only these five ids pick a layout; any other id leaves icons and counts null.
		switch (iabEventData.eid)
		{
		case EVENT_PACKAGE_ID.ID_01:
		case EVENT_PACKAGE_ID.ID_02:
		case EVENT_PACKAGE_ID.ID_05:
			_setItems[0].SetActive(true);
			_setItems[1].SetActive(false);
			icons = _item1Icon;
			counts = _item1Count;
			break;
		case EVENT_PACKAGE_ID.ID_03:
		case EVENT_PACKAGE_ID.ID_04:
			_setItems[0].SetActive(false);
			_setItems[1].SetActive(true);
			icons = _item2Icon;
			counts = _item2Count;
			break;
		}
		// Item i fills slot i, so itemList must hold at most two entries to fit the two-element
		// arrays.
		for (int i = 0; i < iabEventData.itemList.Count; i++)
		{
			switch (iabEventData.itemList[i].item)
			{
			case ExportIABEventItem.Item.Coin:
				icons[i].spriteName = "resultCoin";
				// With an invariant-style culture, a count of 12500 shows as "x12,500".
				counts[i].text = string.Format("x{0:#,##0}", iabEventData.itemList[i].count);
				break;
			case ExportIABEventItem.Item.Star:
				icons[i].spriteName = "shopstar";
				counts[i].text = string.Format("x{0:#,##0}", iabEventData.itemList[i].count);
				break;
			case ExportIABEventItem.Item.Hint:
				icons[i].spriteName = "shophint";
				counts[i].text = string.Format("x{0:#,##0}", iabEventData.itemList[i].count);
				break;
			case ExportIABEventItem.Item.Undo:
				icons[i].spriteName = "shopundo";
				counts[i].text = string.Format("x{0:#,##0}", iabEventData.itemList[i].count);
				break;
			case ExportIABEventItem.Item.Shuffle:
				icons[i].spriteName = "shopshuffle";
				counts[i].text = string.Format("x{0:#,##0}", iabEventData.itemList[i].count);
				break;
			// A card item fills no slot; it loads front and back textures from
			// CardShop/<text_id>_F and CardShop/<text_id>_B.
			case ExportIABEventItem.Item.Card:
			{
				ExportCardDeck cardDeckData = UnitySingleton<DataManager>.Instance.GetCardDeckData(iabEventData.itemList[i].item_id);
				string path = string.Format("{0}_F", cardDeckData.text_id);
				_frontTex.mainTexture = ResourceHelper.LoadResource<Texture2D>(string.Format("CardShop/{0}", path));
				path = string.Format("{0}_B", cardDeckData.text_id);
				_backTex.mainTexture = ResourceHelper.LoadResource<Texture2D>(string.Format("CardShop/{0}", path));
				break;
			}
			case ExportIABEventItem.Item.Table:
				break;
			}
		}
		_salePercent.text = string.Format("{0}%", iabEventData.discount_percent);
		// The store price string is used only when the store is initialized and returns product
		// info; otherwise the data-side price string is shown.
		if (UnitySingleton<InappManager>.Instance.IsInitialized())
		{
			PRODUCT_INFO productInfo = UnitySingleton<InappManager>.Instance.LogMetaData(iabEventData.iab_id);
			if (productInfo != null)
			{
				_finalPrice.text = productInfo._priceString;
			}
			else
			{
				_finalPrice.text = UnitySingleton<DataManager>.Instance.GetSuperSalePriceString(iabEventData);
			}
		}
		else
		{
			_finalPrice.text = UnitySingleton<DataManager>.Instance.GetSuperSalePriceString(iabEventData);
		}
		_ingameUIController.SetSuperSale();
	}

	public void OnClickBuy()
	{
		// Taps are ignored while any star is still flying.
		if (_flyingCount <= 0)
		{
			UnitySingleton<InappManager>.Instance.InappPurchase(iabEventData.iab_id);
		}
	}

	public void PurchaseComplete(int preCount, PURCHASE_KIND kind)
	{
		// A positive preCount runs the star animation and becomes the start value of the star
		// counter lerp; zero or less closes at once.
		if (preCount > 0)
		{
			// The count is reset before spawning. Kinds 01 to 05 spawn 10, 20, 10, 10 and 30
			// stars, starting from the first icon of the set that kind uses.
			_flyingCount = 0;
			base.IsKeyBackUsed = false;
			switch (kind)
			{
			case PURCHASE_KIND.EVENTPACKAGE_01:
				StartCoroutine(CallFlyingStarProc(_item1Icon[0].transform.position, preCount, 10));
				break;
			case PURCHASE_KIND.EVENTPACKAGE_02:
				StartCoroutine(CallFlyingStarProc(_item1Icon[0].transform.position, preCount, 20));
				break;
			case PURCHASE_KIND.EVENTPACKAGE_03:
			case PURCHASE_KIND.EVENTPACKAGE_04:
				StartCoroutine(CallFlyingStarProc(_item2Icon[0].transform.position, preCount, 10));
				break;
			case PURCHASE_KIND.EVENTPACKAGE_05:
				StartCoroutine(CallFlyingStarProc(_item1Icon[0].transform.position, preCount, 30));
				break;
			}
		}
		else
		{
			StarFlyingComplete();
		}
	}

	/// <summary>
	/// Spawns one pooled star per frame, each flying from startPos to the top UI combo position and
	/// calling FlyingStarComplete when it arrives.
	/// </summary>
	private IEnumerator CallFlyingStarProc(Vector3 startPos, int preCount, int count)
	{
		for (int i = 0; i < count; i++)
		{
			UnitySingleton<ObjectPool>.Instance.GetObject<FlyingShopStar>(POOL_NAME.SHOPSTAR).Init(startPos, UnitySingleton<TopUI>.Instance._comboStartPos.position, FlyingStarComplete, null);
			_flyingCount++;
			yield return null;
		}
		// Only the 10-star runs wait another 0.3 seconds before the counter starts moving.
		if (count == 10)
		{
			float time = 0f;
			while (time < 0.3f)
			{
				time += Time.deltaTime;
				yield return null;
			}
		}
		// Lerps the displayed star count from preCount to the user's current star total.
		UnitySingleton<TopUI>.Instance.RefreshStarLerp(preCount, UnitySingleton<AppManager>.Instance.UserItem.star);
		// Only one waiter runs at a time; _waitFlyingItem holds it until it finishes.
		if (_waitFlyingItem == null)
		{
			_waitFlyingItem = WaitFlyingItemProc();
			StartCoroutine(_waitFlyingItem);
		}
	}

	private void FlyingStarComplete(int count)
	{
		UnitySingleton<TopUI>.Instance.PlayComboAni();
		_flyingCount--;
		// The clamp keeps extra arrival callbacks from driving the count below zero.
		_flyingCount = Mathf.Max(_flyingCount, 0);
	}

	private IEnumerator WaitFlyingItemProc()
	{
		while (_flyingCount > 0)
		{
			yield return null;
		}
		// The reference is cleared before closing, so a later purchase can start a new waiter.
		_waitFlyingItem = null;
		base.IsKeyBackUsed = true;
		StarFlyingComplete();
	}

	public void StarFlyingComplete()
	{
		// The id is cleared and saved before SetSuperSale, so that call sees NONE.
		UnitySingleton<AppManager>.Instance.UserEvent.SetEventPackage_CurrentId(EVENT_PACKAGE_ID.NONE);
		UnitySingleton<AppManager>.Instance.UserInfoSave();
		_ingameUIController.SetSuperSale();
		OnClickClose();
	}

	public void OnClickClose()
	{
		OnPopupCancel();
	}
}
