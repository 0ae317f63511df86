/*
 * Runs a holiday sale popup that offers two card-deck packages with a live countdown. OnAwake
 * builds the layout, hides a package whose deck is already owned and starts the countdown, which
 * closes the popup once the event is missing or over. Init fills in store prices. After a
 * purchase, ten stars and a card fly out, and further buys and the back key stay blocked until
 * every star lands. The popup then closes through OnClickClose, which refreshes the controller's
 * sale button.
 */
using ApiProtocol;
using EventBoard;
using System;
using System.Collections;
using UnityEngine;

public class UIPopupChristmassale : UIPopupBase
{
	private Transform _transform;

	private UISprite _bg;

	private UILabel _timelabel;

	private GameObject[] _setItems;

	private UILabel _ozInfo;

	private UILabel _aliceInfo;

	private UILabel _finalPriceOz;

	private UILabel _finalPriceAlice;

	private GameObject _priceBtnOz;

	private GameObject _priceBtnAlice;

	private GameObject _closeBtn;

	/// <summary>
	/// _flyingCount counts the stars still in the air. Buy clicks are ignored while it is above
	/// zero, and WaitFlyingItemProc closes the popup once it returns to zero.
	/// </summary>
	private IEnumerator _waitFlyingItem;

	private int _flyingCount;

	private Vector3 _ozPos;

	private Vector3 _alicePos;

	private Transform _ozCardPos;

	private Transform _aliceCardPos;

	private IEnumerator _timeCheckProc;

	private IngameUIController _ingameUIController;

	/// <summary>
	/// Picks which package's icon and card the purchase animation starts from; only the Oz buy
	/// handler sets it.
	/// </summary>
	private bool isOz;

	private Vector3 onePos = new Vector3(0f, -116f, 0f);

	private Vector3 twoPos = new Vector3(0f, -431f, 0f);

	private Dimension original = new Dimension(540, 830);

	private Dimension half = new Dimension(540, 540);

	protected override void OnAwake()
	{
		base.OnAwake();
		_transform = base.transform;
		_bg = _transform.Find("ui_bg").GetComponent<UISprite>();
		_timelabel = _transform.Find("ui_bg/TimeBg/Label").GetComponent<UILabel>();
		_setItems = new GameObject[2];
		for (int i = 0; i < _setItems.Length; i++)
		{
			_setItems[i] = _transform.Find($"Item{i + 1}").gameObject;
		}
		_ozInfo = _setItems[0].transform.Find("Info").GetComponent<UILabel>();
		_aliceInfo = _setItems[1].transform.Find("Info").GetComponent<UILabel>();
		_ozInfo.text = string.Format("{0}\n{1}\n100 {2}", UnitySingleton<DataManager>.Instance.GetGameText("ozcarddeck"), UnitySingleton<DataManager>.Instance.GetGameText("specialpackage"), UnitySingleton<DataManager>.Instance.GetGameText("star"));
		_aliceInfo.text = string.Format("{0}\n{1}\n100 {2}", UnitySingleton<DataManager>.Instance.GetGameText("alicecarddeck"), UnitySingleton<DataManager>.Instance.GetGameText("specialpackage"), UnitySingleton<DataManager>.Instance.GetGameText("star"));
		_priceBtnOz = _setItems[0].transform.Find("PriceBtn").gameObject;
		_priceBtnAlice = _setItems[1].transform.Find("PriceBtn").gameObject;
		_finalPriceOz = _priceBtnOz.transform.Find("FinalPrice").GetComponent<UILabel>();
		_finalPriceAlice = _priceBtnAlice.transform.Find("FinalPrice").GetComponent<UILabel>();
		_closeBtn = _transform.Find("ui_bg/Close").gameObject;
		UIButtonEvent buttonEvent = UIButtonEvent.Get(_priceBtnOz);
		buttonEvent.AddClickEvent(OnClickOzBuy);
		buttonEvent.AddClickEvent(buttonEvent.PlaySoundClick);
		buttonEvent = UIButtonEvent.Get(_priceBtnAlice);
		buttonEvent.AddClickEvent(OnClickAliceBuy);
		buttonEvent.AddClickEvent(buttonEvent.PlaySoundClick);
		buttonEvent = UIButtonEvent.Get(_closeBtn);
		buttonEvent.AddClickEvent(OnClickClose);
		buttonEvent.AddClickEvent(buttonEvent.PlaySoundClick);
		// If Oz is owned, Item1 is hidden, Item2 moves up to onePos and the background shrinks to
		// 540x540. If only Alice is owned, Item2 is hidden and Item1 stays where it is. If both
		// are owned, only the Oz branch runs.
		if (UnitySingleton<AppManager>.Instance.IsOwnCard(FastEnumConvert.ToInt32(CARD_DECK_KIND.OZ)))
		{
			_setItems[0].SetActive(value: false);
			_setItems[1].transform.localPosition = onePos;
			_bg.SetDimensions(half.x, half.y);
		}
		else if (UnitySingleton<AppManager>.Instance.IsOwnCard(FastEnumConvert.ToInt32(CARD_DECK_KIND.ALICE)))
		{
			_setItems[1].SetActive(value: false);
			_bg.SetDimensions(half.x, half.y);
		}
		// The coroutine runs up to its first yield right here, so it can call OnClickClose before
		// Start has looked up the controller.
		_timeCheckProc = TimeCheckProc();
		StartCoroutine(_timeCheckProc);
	}

	private void Start()
	{
		_ingameUIController = GameObject.Find("UI Root/IngameUI").GetComponent<IngameUIController>();
	}

	private IEnumerator TimeCheckProc()
	{
		ExportCookTheme exportCookTheme = UnitySingleton<DataManager>.Instance.GetCookThemeCurrentEvent();
		if (exportCookTheme == null)
		{
			OnClickClose();
			yield break;
		}
		float time = 0f;
		AppManager appManager = UnitySingleton<AppManager>.Instance;
		long limitedTick = exportCookTheme.edate.Ticks;
		// The label is set once before the loop so it is not blank for the first second. For
		// example, 1 day 3 h left shows "D-1", and 5 h 4 min 9 s shows "05:04:09".
		TimeSpan span = new TimeSpan(limitedTick - appManager.Now.Ticks);
		if (span.Ticks >= 0)
		{
			if (span.TotalDays >= 1.0)
			{
				_timelabel.text = $"D-{span.Days}";
			}
			else
			{
				_timelabel.text = $"{span.Hours:00}:{span.Minutes:00}:{span.Seconds:00}";
			}
		}
		else
		{
			OnClickClose();
			yield break;
		}
		while (true)
		{
			// Delta time is accumulated and 1 is subtracted rather than reset to zero, so the
			// once-per-second refresh does not drift with frame timing.
			time += Time.deltaTime;
			if (time >= 1f)
			{
				time -= 1f;
				span = new TimeSpan(limitedTick - appManager.Now.Ticks);
				if (span.Ticks >= 0)
				{
					if (span.TotalDays >= 1.0)
					{
						_timelabel.text = $"D-{span.Days}";
					}
					else
					{
						_timelabel.text = $"{span.Hours:00}:{span.Minutes:00}:{span.Seconds:00}";
					}
				}
				else
				{
					OnClickClose();
					break;
				}
			}
			yield return null;
		}
	}

	public void Init()
	{
		// Prices are read only once the store is initialized. Otherwise, or when a product has no
		// info, the price labels keep their prefab text.
		if (UnitySingleton<InappManager>.Instance.IsInitialized())
		{
			PRODUCT_INFO productInfo = UnitySingleton<InappManager>.Instance.LogMetaData(PURCHASE_KIND.CHRISTMAS_OZ);
			if (productInfo != null)
			{
				_finalPriceOz.text = productInfo._priceString;
			}
			productInfo = UnitySingleton<InappManager>.Instance.LogMetaData(PURCHASE_KIND.CHRISTMAS_ALICE);
			if (productInfo != null)
			{
				_finalPriceAlice.text = productInfo._priceString;
			}
		}
	}

	public void OnClickOzBuy()
	{
		if (_flyingCount <= 0)
		{
			isOz = true;
			UnitySingleton<InappManager>.Instance.InappPurchase(PURCHASE_KIND.CHRISTMAS_OZ);
		}
	}

	public void OnClickAliceBuy()
	{
		if (_flyingCount <= 0)
		{
			UnitySingleton<InappManager>.Instance.InappPurchase(PURCHASE_KIND.CHRISTMAS_ALICE);
		}
	}

	public void PurchaseComplete(int preCount, PURCHASE_KIND kind)
	{
		// A preCount of zero or less skips the animation and closes the popup straight away.
		if (preCount > 0)
		{
			_flyingCount = 0;
			// The back key stays disabled until WaitFlyingItemProc sees every star land.
			IsKeyBackUsed = false;
			_ozPos = _transform.Find("Item1/Item2/icon").position;
			_alicePos = _transform.Find("Item2/Item2/icon").position;
			_ozCardPos = _transform.Find("Item1/Card");
			_aliceCardPos = _transform.Find("Item2/Card");
			StartCoroutine(CallFlyingStarProc(isOz ? _ozPos : _alicePos, preCount, 10));
			FlyingWelcomeCard flyingWelcomeCard = UnityEngine.Object.Instantiate(ResourceHelper.LoadResource<GameObject>("Prefab/ObjectPool/FlyingWelcome")).GetComponent<FlyingWelcomeCard>();
			// The card flies from the chosen package to the bottom bar's deck shop position and
			// destroys itself on arrival.
			flyingWelcomeCard.Init(isOz ? _ozCardPos : _aliceCardPos, UnitySingleton<BotUI>.Instance._deckShopPos, delegate
			{
				UnityEngine.Object.Destroy(flyingWelcomeCard.gameObject);
				flyingWelcomeCard = null;
			});
			flyingWelcomeCard.SetCardId(isOz ? FastEnumConvert.ToInt32(CARD_DECK_KIND.OZ) : FastEnumConvert.ToInt32(CARD_DECK_KIND.ALICE));
		}
		else
		{
			StarFlyingComplete();
		}
	}

	private IEnumerator CallFlyingStarProc(Vector3 startPos, int preCount, int count)
	{
		// One pooled star is spawned per frame, flying from startPos to the top bar's combo
		// position. Each star raises _flyingCount, and its completion callback lowers it.
		for (int i = 0; i < count; i++)
		{
			UnitySingleton<ObjectPool>.Instance.GetObject<FlyingShopStar>(POOL_NAME.SHOPSTAR).Init(startPos, UnitySingleton<TopUI>.Instance._comboStartPos.position, FlyingStarComplete, null);
			_flyingCount++;
			yield return null;
		}
		// Only a batch of ten gets the 0.3 s pause before the top-bar star total animates from
		// preCount to the current star count.
		if (count == 10)
		{
			float waitTime = 0f;
			while (waitTime < 0.3f)
			{
				waitTime += Time.deltaTime;
				yield return null;
			}
		}
		UnitySingleton<TopUI>.Instance.RefreshStarLerp(preCount, UnitySingleton<AppManager>.Instance.UserItem.star);
		// The null check keeps a single waiting coroutine running.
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
		// Clamping holds the counter at zero if completions outnumber the counted spawns, for
		// example after PurchaseComplete has reset it to 0 while stars are still in flight.
		_flyingCount = Mathf.Max(_flyingCount, 0);
	}

	private IEnumerator WaitFlyingItemProc()
	{
		while (_flyingCount > 0)
		{
			yield return null;
		}
		_waitFlyingItem = null;
		IsKeyBackUsed = true;
		StarFlyingComplete();
	}

	public void StarFlyingComplete()
	{
		_ingameUIController.SetSuperSale();
		OnClickClose();
	}

	/// <summary>
	/// Hides the base close handler. It looks up the controller here if Start has not run yet, and
	/// refreshes the sale button before the popup cancels.
	/// </summary>
	public new void OnClickClose()
	{
		if (_ingameUIController == null)
		{
			_ingameUIController = GameObject.Find("UI Root/IngameUI").GetComponent<IngameUIController>();
		}
		_ingameUIController.CheckChristmasSaleBtn();
		OnPopupCancel();
	}
}
