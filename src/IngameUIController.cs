/*
 * Runs the in-game lobby overlay. IngameUiInit caches the tap-to-play label, the lucky-card,
 * super-sale, Facebook-share, theme-event and theme-gauge widgets, and the shared black-out
 * sprite, all found by fixed hierarchy paths. SwitchTabToPlay decides which of these are active
 * for the current user and theme, and MenuProc fades the active ones together. Countdown
 * coroutines for the lucky card, super sale and theme event update their labels about once a
 * second, and each is tracked in an IEnumerator field so it can be stopped, restarted or not
 * started twice. The theme gauge maps the cooking store's menu index onto a fixed table of slider
 * values and gift sprites. PumpkinGaugeProc animates that gauge after a clear and keeps
 * _isPumpkinGraphProc true until its popups close. IngameUiInit must run before any other member
 * reads the cached fields.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System.Text;
using ApiProtocol.Client;
using Facebook.Unity;

/// <summary>
/// A MonoBehaviour so its fades, countdowns and gauge animation can run as coroutines on this
/// object; they only advance while the object is active.
/// </summary>
public class IngameUIController : MonoBehaviour
{
	private Transform _transform;

	private StageManager _stageManager;

	/// <summary>
	/// The UI camera, root transform and UIRoot are assigned once in IngameUiInit and are read-only
	/// to other classes.
	/// </summary>
	public Camera _uiCamera { get; private set; }

	public Transform _uiRootTr { get; private set; }

	public UIRoot _uiRoots { get; private set; }

	private GameObject _tapToPlay;
	private UILabel _tapToPlayLabel;

	private GameObject _luckyCardBtn;

	private GameObject _luckyCardObj;
	private Animation _luckyCardAni;

	private UIWidget _luckyCardWidget;
	private UILabel _luckyLabel;

	private UITexture _front;
	private UITexture _back;

	private GameObject _superSale;
	private GameObject _superSaleObj;
	private Animation _superSaleAni;
	private UIWidget _superSaleWidget;
	private UILabel _superSaleLabel;

	private GameObject _fbShare;
	private GameObject _fbShareObj;
	private UIWidget _fbShareWidget;

	private GameObject _halloween;
	private GameObject _halloweenObj;
	private UIWidget _halloweenWidget;
	private UILabel _halloweenTime;

	private GameObject _themeHalloween;
	private GameObject _themeHalloweenObj;
	private UIWidget _themeHalloweenWidget;
	private UILabel _themeHalloweenTime;
	private UISlider _themeHalloweenGauge;
	private UISprite[] _themehalloweenGift;
	/// <summary>
	/// Slider values indexed by the store's menu index after the cleared adjustment. Six entries
	/// cover five gifts: index 0 is an empty gauge and index 5 is full. For example, index 2 gives
	/// 0.325.
	/// </summary>
	private float[] _gaugePercent = new float[] { 0f, 0.12f, 0.325f, 0.53f, 0.74f, 1f };
	/// <summary>
	/// Both gift patterns take a 1-based gift number, so array slot 0 becomes gift 1. The Halloween
	/// and Christmas gauges use the same sprite names.
	/// </summary>
	private string _giftCloseName = "h_gift_{0}_C";
	private string _giftOpenName = "h_gift_{0}_O";

	private GameObject _christmas;
	private GameObject _christmasObj;
	private UIWidget _christmasWidget;
	private UILabel _christmasTime;

	private GameObject _themeChristmas;
	private GameObject _themeChristmasObj;
	private UIWidget _themeChristmasWidget;
	private UISlider _themeChristmasGauge;
	private UISprite[] _themechristmasGift;

	private GameObject _christmasSale;
	private GameObject _christmasSaleObj;
	private UIWidget _christmasSaleWidget;
	private UILabel _christmasSaleTime;

	private IEnumerator _bonusBalloonProc;
	private float _balloonTime;

	/// <summary>
	/// Static, so every instance shares these values. CheckCornerPos fills them once, and later
	/// calls return early while they are set.
	/// </summary>
	public static Vector3[] _cornerPos;
	public static Vector3 _cardPanelCenter;

	private AppManager _appManager;

	/// <summary>
	/// Set only at the very end of IngameUiInit, so it stays false if any lookup there throws.
	/// </summary>
	public bool _isInit { get; private set; }

	public Transform _matchCardCenterTr { get; private set; }

	private GameObject _returnToHome;
	private UIWidget _returnToHomeWidget;
	private StringBuilder _sb = new StringBuilder();

	/// <summary>
	/// Non-null while a black-out fade runs. The BlackOut getter reports exactly this, and the
	/// setter ignores new requests until it clears.
	/// </summary>
	private IEnumerator _blackOutProc;
	private UISprite _blackOut;

	/// <summary>
	/// _isPumpkinGraphProc is true from the start of PumpkinGaugeProc until its last reward popup
	/// closes. While it is true, the gauge refresh methods skip unless called with refreshNow.
	/// </summary>
	private IEnumerator _pumpkinGaugeProc;
	public bool _isPumpkinGraphProc { get; private set; }

	/// <summary>
	/// Both counters count SwitchTabToPlay(true) calls while the button stays eligible. The pop
	/// animation plays only when the counter reaches 1, and the counter resets to 0 when the button
	/// hides.
	/// </summary>
	private int _luckyCardAniIndex;
	private int _superSaleAniIndex;

	/// <summary>
	/// Non-null while HalloweenTimeCheck runs. SwitchTabToPlay checks it so a second countdown
	/// never starts alongside the first.
	/// </summary>
	private IEnumerator _halloweenTimeCheck;

	public GameObject _newGamePanel { get; private set; }

	/// <summary>
	/// Set by ClickFbShare and consumed in OnApplicationFocus, so the share reward popup appears
	/// once when the app regains focus.
	/// </summary>
	private bool isFbShareClick = false;

	private IEnumerator _superSaleTimeProc;
    
    private IEnumerator _luckyTimeProc;

    /// <summary>
    /// Both are registered through SetLuckyPopupLabel. LuckyCardTimeProc copies its countdown text
    /// into the label and invokes the action when the lucky card expires.
    /// </summary>
    private Action _luckyPopupAction;

    private UILabel _luckyPopupLabel;

	/// <summary>
	/// GameObject.Find only finds active objects and returns null when nothing matches, so a
	/// missing or inactive "StageManager", "UI Root" or black-out object makes the GetComponent
	/// call after it throw. Transform.Find does reach inactive children.
	/// </summary>
	public void IngameUiInit()
	{
		// Keeps an AppManager that is already set and only fills it on the first call.
		if(null == _appManager)
			_appManager = UnitySingleton<AppManager>.Instance;

		_transform = this.transform;

		_stageManager = GameObject.Find("StageManager").GetComponent<StageManager>();
		_uiRootTr = GameObject.Find("UI Root").transform;
		_uiRoots = _uiRootTr.GetComponent<UIRoot>();
		_uiCamera = _uiRootTr.Find("Camera").GetComponent<Camera>();

		_tapToPlay = _transform.Find("TouchToStart").gameObject;
		_tapToPlayLabel = _tapToPlay.GetComponent<UILabel>();

		_luckyCardBtn = _transform.Find("LuckyCard").gameObject;
		_luckyCardObj = _luckyCardBtn.transform.Find("Container/Obj").gameObject;
		_luckyCardAni = _luckyCardObj.GetComponent<Animation>();
		_luckyCardWidget = _luckyCardBtn.transform.Find("Container").GetComponent<UIWidget>();
		_luckyLabel = _luckyCardObj.transform.Find("Btn/Label").GetComponent<UILabel>();

		_front = _luckyCardObj.transform.Find("Front").GetComponent<UITexture>();
		_back = _front.transform.Find("Back").GetComponent<UITexture>();

		_newGamePanel = _transform.Find("NewGamePanel").gameObject;
		_matchCardCenterTr = _transform.Find("MatchCardCenterTr");

		_superSale = _transform.Find("SuperSale").gameObject;
		_superSaleWidget = _transform.Find("SuperSale/Container").GetComponent<UIWidget>();
		_superSaleObj = _transform.Find("SuperSale/Container/Obj").gameObject;
		_superSaleAni = _superSaleObj.GetComponent<Animation>();
		_superSaleLabel = _superSaleObj.transform.Find("Sprite/Label").GetComponent<UILabel>();

		_fbShare = _transform.Find("FBShare").gameObject;
		_fbShareWidget = _transform.Find("FBShare/Container").GetComponent<UIWidget>();
		_fbShareObj = _transform.Find("FBShare/Container/Obj").gameObject;

		_halloween = _transform.Find("Halloween").gameObject;
		_halloweenWidget = _transform.Find("Halloween/Container").GetComponent<UIWidget>();
		_halloweenObj = _transform.Find("Halloween/Container/Obj").gameObject;
		_halloweenTime = _transform.Find("Halloween/Container/Obj/Label").GetComponent<UILabel>();

		_christmas = _transform.Find("Christmas").gameObject;
		_christmasWidget = _transform.Find("Christmas/Container").GetComponent<UIWidget>();
		_christmasObj = _transform.Find("Christmas/Container/Obj").gameObject;
		_christmasTime = _transform.Find("Christmas/Container/Obj/Label").GetComponent<UILabel>();

		_christmasSale = _transform.Find("ChristmasSale").gameObject;
		_christmasSaleWidget = _transform.Find("ChristmasSale/Container").GetComponent<UIWidget>();
		_christmasSaleObj = _transform.Find("ChristmasSale/Container/Obj").gameObject;
		_christmasSaleTime = _transform.Find("ChristmasSale/Container/Obj/Label").GetComponent<UILabel>();

		_themeHalloween = _transform.Find("HalloweenGauge").gameObject;
		_themeHalloweenWidget = _transform.Find("HalloweenGauge/Container").GetComponent<UIWidget>();
		_themeHalloweenObj = _transform.Find("HalloweenGauge/Container/Obj").gameObject;
		_themeHalloweenTime = _transform.Find("HalloweenGauge/Container/Obj/TimeLabel").GetComponent<UILabel>();
		_themeHalloweenGauge = _transform.Find("HalloweenGauge/Container/Obj/Gauge3").GetComponent<UISlider>();
		// Both gauges expect exactly five children named 0 to 4 under Gauge2, each holding a Gift
		// sprite. The refresh loops rely on this fixed count of five.
		_themehalloweenGift = new UISprite[5];
		for(int i = 0; i < 5; i++)
		{
			_themehalloweenGift[i] = _themeHalloweenObj.transform.Find(string.Format("Gauge2/{0}/Gift", i)).GetComponent<UISprite>();
		}

		_themeChristmas = _transform.Find("ChristmasGuage").gameObject;
		_themeChristmasWidget = _transform.Find("ChristmasGuage/Container").GetComponent<UIWidget>();
		_themeChristmasObj = _transform.Find("ChristmasGuage/Container/Obj").gameObject;
		_themeChristmasGauge = _transform.Find("ChristmasGuage/Container/Obj/Gauge3").GetComponent<UISlider>();
		_themechristmasGift = new UISprite[5];
		for(int i = 0; i < 5; i++)
		{
			_themechristmasGift[i] = _themeChristmasObj.transform.Find(string.Format("Gauge2/{0}/Gift", i)).GetComponent<UISprite>();
		}

		_returnToHome = _transform.Find("ReturnToHome").gameObject;
		_returnToHomeWidget = _returnToHome.GetComponent<UIWidget>();

		_blackOut = GameObject.Find("UI Root/BlackOutpanel/ScreenBlackOut").GetComponent<UISprite>();

		_isInit = true;

		// refreshNow is true here, so the Christmas gauge shows the current store state even if a
		// gauge animation flag is set.
		RefreshChristmasGauge(true);
	}

    /// <summary>
    /// Same logic as RefreshChristmasGauge, but applied to the Halloween slider and gift sprites.
    /// Unless refreshNow is true, it does nothing while PumpkinGaugeProc owns the gauge.
    /// </summary>
    public void RefreshHalloweenGauge(bool refreshNow = false, bool effect = false)
    {
        if (!_isPumpkinGraphProc || refreshNow)
        {

            var store = UICookingTower.Instance.CurrentCookeStore;
            var cookMenu = store.CurrentCookMenu;
            var index = store.GetMenuIndex(cookMenu);

			// A cleared current menu counts as one more opened gift. For example, index 3 cleared
			// becomes 4: the slider reads 0.74 and gifts 0 to 3 show open.
			if (cookMenu.IsClear)
				index++;

            _themeHalloweenGauge.value = _gaugePercent[index];
            for (int i = 0; i < 5; i++)
            {

                if (i < index)
                {
                    //여는 상자
					if(effect && (i == index - 1))
					{
						UnitySingleton<ObjectPool>.Instance.GetObject(POOL_NAME.BOXOPEN).SetPosition(_themehalloweenGift[i].transform);
					}

                    _themehalloweenGift[i].spriteName = string.Format(_giftOpenName, i + 1);
                }
                else
                {
                    //닫힌 상자
                    _themehalloweenGift[i].spriteName = string.Format(_giftCloseName, i + 1);
                }
            }
        }
    }

    /// <summary>
    /// Recomputes the Christmas gauge from the cooking store: slider value from _gaugePercent, then
    /// each of the five gifts set open or closed. It is skipped while the gauge animation flag is
    /// set unless refreshNow is true.
    /// </summary>
    public void RefreshChristmasGauge(bool refreshNow = false, bool effect = false)
    {
        if (!_isPumpkinGraphProc || refreshNow)
        {

            var store = UICookingTower.Instance.CurrentCookeStore;
            var cookMenu = store.CurrentCookMenu;
            var index = store.GetMenuIndex(cookMenu);

			// For example, menu index 1 that is not cleared gives slider 0.12 with gift 1 open and
			// gifts 2 to 5 closed.
			if (cookMenu.IsClear)
				index++;
            
            _themeChristmasGauge.value = _gaugePercent[index];
            // This loop walks all five gift sprites collected in IngameUiInit.
            for (int i = 0; i < 5; i++)
            {

                if (i < index)
                {
                    //여는 상자
					if(effect && (i == index - 1))
					{
						UnitySingleton<ObjectPool>.Instance.GetObject(POOL_NAME.BOXOPEN).SetPosition(_themechristmasGift[i].transform);
					}
                    _themechristmasGift[i].spriteName = string.Format(_giftOpenName, i + 1);
                }
                else
                {
                    //닫힌 상자
                    _themechristmasGift[i].spriteName = string.Format(_giftCloseName, i + 1);
                }
            }
        }
    }

	/// <summary>
	/// The setter also switches AppManager's progress display to the requested value with alpha 0
	/// before the fade starts. A set made while a fade runs is dropped entirely, including these
	/// AppManager changes.
	/// </summary>
	public bool BlackOut
	{
		get { return _blackOutProc != null; }
		set 
		{ 
			if(_blackOutProc == null)
			{
				UnitySingleton<AppManager>.Instance.ShowProgress = value;
				UnitySingleton<AppManager>.Instance.ProgressAlpha = 0;
				_blackOutProc = BlackOutProc(value);
				StartCoroutine(_blackOutProc);
			}
		}
	}

	/// <summary>
	/// Fades the black-out sprite from transparent to opaque when value is true, and the reverse
	/// when false. The sprite is enabled first and stays enabled even after fading to 0.
	/// </summary>
	private IEnumerator BlackOutProc(bool value)
	{
		float fs = 0;
		_blackOut.enabled = true;

		float start = 0f;
		float end = 0f;

		if(value)
		{
			_blackOut.alpha = 0f;
			start = 0f;
			end = 1f;
		}
		else
		{
			_blackOut.alpha = 1f;
			start = 1f;
			end = 0f;
		}

		while(fs < 1f)
		{
			// Progress advances four times faster than real time, so a fade takes about 0.25 s. At
			// 60 fps that is roughly 15 frames.
			fs += Time.deltaTime * 4f;

			_blackOut.alpha = Mathf.Lerp(start, end, fs);

			yield return null;
		}

		// Pins the alpha to the exact end value and clears the field so BlackOut reports false
		// again.
		_blackOut.alpha = end;		

		_blackOutProc = null;
	}

	/// <summary>
	/// Converts the card-appear position and the winning-streak anchor to viewport space. It then
	/// builds four world corners at 10% and 90% of the screen width on those two heights: top-left,
	/// top-right, bottom-right, bottom-left. Z = 1 places them one unit in front of the UI camera.
	/// </summary>
	public void CheckCornerPos()
	{
		if(_cornerPos != null)
			return;

		_cornerPos = new Vector3[4];
		Vector3 topPanelPos = _uiCamera.WorldToViewportPoint(UnitySingleton<CardManager>.Instance._appearCardPos.position);
		Vector3 botPanelPos = _uiCamera.WorldToViewportPoint(UnitySingleton<BotUI>.Instance._winningStreakAnchor.position);

		_cornerPos[0] = _uiCamera.ViewportToWorldPoint(new Vector3(0.1f, topPanelPos.y, 1f));
		_cornerPos[1] = _uiCamera.ViewportToWorldPoint(new Vector3(0.9f, topPanelPos.y, 1f));
		_cornerPos[2] = _uiCamera.ViewportToWorldPoint(new Vector3(0.9f, botPanelPos.y, 1f));
		_cornerPos[3] = _uiCamera.ViewportToWorldPoint(new Vector3(0.1f, botPanelPos.y, 1f));

		// Vertical midpoint between the two heights. For example, top y 0.8 and bottom y 0.2 give
		// (0.6 × 0.5) + 0.2 = 0.5.
		_cardPanelCenter = _uiCamera.ViewportToWorldPoint(new Vector3(0.5f, ((topPanelPos.y - botPanelPos.y) * 0.5f) + botPanelPos.y, 1f));
	}

	/// <summary>
	/// Unlike CheckCornerPos, this recomputes on every call, using the current drop-arrow position
	/// as the top. It moves the shared _matchCardCenterTr and returns it.
	/// </summary>
	public Transform CheckMatchCenter()
	{
		Vector3 topPanelPos = _uiCamera.WorldToViewportPoint(UnitySingleton<CardManager>.Instance.DropArrowPos);
		Vector3 botPanelPos = _uiCamera.WorldToViewportPoint(UnitySingleton<BotUI>.Instance._winningStreakAnchor.position);

		_matchCardCenterTr.position = _uiCamera.ViewportToWorldPoint(new Vector3(0.5f, ((topPanelPos.y - botPanelPos.y) * 0.5f) + botPanelPos.y, 1f));

		return _matchCardCenterTr;
	}

	/// <summary>
	/// Fades the menu in when value is true and out when false. The fade lasts about 1/speed
	/// seconds, and each call starts its own coroutine.
	/// </summary>
	public void MenuProc(bool value, float speed)
	{
		StartCoroutine(MenuAlphaProc(value, speed));
	}

	private IEnumerator MenuAlphaProc(bool value, float speed)
	{
		// The eligibility flags and theme id are read once at the start. A widget that becomes
		// eligible during the fade keeps its old alpha.
		bool isLucky = _appManager.UserLuckyCard.IsLuckySpinFree() || _appManager.UserLuckyCard.IsLuckyCardApplying();
		bool isSuperSale = !_appManager.UserEvent.IsEventPackageExpire();
		bool isFbShare = CheckFbShareBtn();
		bool isHalloween = CheckhalloweenBtn();
		int themeId = UnitySingleton<AppManager>.Instance.ThemeID;

		float fs = 0;

		float start = 1f;
		float end = 0f;

		if(value)
		{
			start = 0f;
			end = 1f;
		}
		else
		{
			start = 1f;
			end = 0f;
		}
		while(fs < 1f)
		{
			fs += Time.deltaTime * speed;

			_tapToPlayLabel.alpha = Mathf.Lerp(start, end, fs);

			if(isLucky)
				_luckyCardWidget.alpha = Mathf.Lerp(start, end, fs);

			if(isSuperSale)
				_superSaleWidget.alpha = Mathf.Lerp(start, end, fs);

			if(isFbShare)
				_fbShareWidget.alpha = Mathf.Lerp(start, end, fs);

			// isHalloween here is CheckhalloweenBtn, which is true only outside the Halloween and
			// Christmas themes while a cook theme event exists.
			if(isHalloween)
				_christmasSaleWidget.alpha = Mathf.Lerp(start, end, fs);

			// In a theme, the return-home button and theme gauge fade. Otherwise the theme-event
			// button fades only when an event is current.
			switch(themeId)
			{
				case (int)THEME_ID.HALLOWEEN:
				case (int)THEME_ID.CHRISTMAS:
					_returnToHomeWidget.alpha = Mathf.Lerp(start, end, fs);
					_themeChristmasWidget.alpha = Mathf.Lerp(start, end, fs);
					break;
				default:
					if(isHalloween)
						_christmasWidget.alpha = Mathf.Lerp(start, end, fs);
					break;
			}

			yield return null;
		}

			// After the loop, every eligible widget is set to the end alpha directly.
			_tapToPlayLabel.alpha = end;

			if(isLucky)
				_luckyCardWidget.alpha = end;

			if(isSuperSale)
				_superSaleWidget.alpha = end;

			if(isFbShare)
				_fbShareWidget.alpha = end;

			if(isHalloween)
				_christmasSaleWidget.alpha = end;

			switch(themeId)
			{
				case (int)THEME_ID.HALLOWEEN:
				case (int)THEME_ID.CHRISTMAS:
					_returnToHomeWidget.alpha = end;
					_themeHalloweenWidget.alpha = end;
					break;
				default:
					if(isHalloween)
						_christmasWidget.alpha = end;
					break;
			}
	}

	/// <summary>
	/// Tints the tap-to-play label with the lobby-icon colour of the user's current table kind.
	/// </summary>
	public void SwitchTaptoPlayColor()
	{
		_tapToPlayLabel.color = UnitySingleton<DataManager>.Instance.GetTableColor((TABLE_KIND)UnitySingleton<AppManager>.Instance.UserItem.currentTable, TABLE_COLOR.LOBBYICON);
	}

	/// <summary>
	/// Shows or hides tap-to-play and every optional lobby button together. Each button is shown
	/// only when value is true and its own condition holds; value false hides them all.
	/// </summary>
	public void SwitchTabToPlay(bool value)
	{
		_tapToPlay.SetActive(value);

		// && binds tighter than ||, so this reads: value and ((free spin and lucky cards enabled
		// remotely) or a lucky card is applying).
		if(value && (_appManager.UserLuckyCard.IsLuckySpinFree() && UnitySingleton<FirebaseDatabaseManager>.Instance.CheckLuckyCardEnable() || _appManager.UserLuckyCard.IsLuckyCardApplying()))
		{
			_luckyCardAniIndex++;

			// Only the first eligible call after a reset refreshes the label, activates the object
			// and plays the pop animation. Later calls leave the current state as it is.
			if(_luckyCardAniIndex < 2)
			{
				SetLuckyLabel();
				_luckyCardObj.SetActive(value);
				_luckyCardAni.Play();
			}
		}
		else
		{
			_luckyCardObj.SetActive(false);
			_luckyCardAniIndex = 0;
		}

		if(value && !_appManager.UserEvent.IsEventPackageExpire())
		{
			_superSaleAniIndex++;

			if(_superSaleAniIndex < 2)
			{
				SetSuperSale();
				_superSaleObj.SetActive(value);
				_superSaleAni.Play();
			}
		}
		else
		{
			_superSaleObj.SetActive(false);
			_superSaleAniIndex = 0;
		}

		if(value && CheckFbShareBtn())
		{
			_fbShareObj.SetActive(true);
		}
		else
		{
			_fbShareObj.SetActive(false);
		}

		// In the Halloween or Christmas theme, the return-home button and refreshed gauge appear.
		// In other themes they hide, and the theme-event button appears only while an event
		// exists. Either path starts the event countdown if it isn't already running.
		if(value)
		{
			switch(UnitySingleton<AppManager>.Instance.ThemeID)
			{
				case (int)THEME_ID.HALLOWEEN:
				case (int)THEME_ID.CHRISTMAS:
					_returnToHome.SetActive(true);
					_themeChristmasObj.SetActive(true);
					RefreshChristmasGauge();
					_christmasObj.SetActive(false);

					if(_halloweenTimeCheck == null)
					{
						_halloweenTimeCheck = HalloweenTimeCheck();
						StartCoroutine(_halloweenTimeCheck);
					}
					break;
				default:
					_returnToHome.SetActive(false);
					_themeChristmasObj.SetActive(false);

					if(CheckhalloweenBtn())
					{
						_christmasObj.SetActive(true);

						if(_halloweenTimeCheck == null)
						{
							_halloweenTimeCheck = HalloweenTimeCheck();
							StartCoroutine(_halloweenTimeCheck);
						}
					}
					break;
			}
			
			// The Christmas sale button needs both a missing deck (CheckChristmasSale) and a
			// current event outside the two themes (CheckhalloweenBtn).
			if(CheckChristmasSale() && CheckhalloweenBtn())
			{
				_christmasSaleObj.SetActive(true);
			}
			else
			{
				_christmasSaleObj.SetActive(false);
			}
		}
		else
		{
			switch(UnitySingleton<AppManager>.Instance.ThemeID)
			{
				case (int)THEME_ID.HALLOWEEN:
				case (int)THEME_ID.CHRISTMAS:
					_returnToHome.SetActive(false);
					_themeChristmasObj.SetActive(false);
					break;
				default:
					_christmasObj.SetActive(false);
					break;
			}

			_christmasSaleObj.SetActive(false);
		}
	}

	public void OnReturnToHome()
	{
		_returnToHome.SetActive(true);
	}

	/// <summary>
	/// Counts down to the current cook theme event's end date on both the event label and the sale
	/// label. When there is no event, or the date has passed, it hides both buttons, clears
	/// _halloweenTimeCheck and ends.
	/// </summary>
	IEnumerator HalloweenTimeCheck()
	{
		var theme = UnitySingleton<DataManager>.Instance.GetCookThemeCurrentEvent();
		if (theme == null)
		{
			_christmasObj.SetActive(false);
			_christmasSaleObj.SetActive(false);
			_halloweenTimeCheck = null;
			yield break;
		}
		float fs = 0f;
		AppManager appManager = UnitySingleton<AppManager>.Instance;
		long limitedTick = theme.edate.Ticks;

		TimeSpan span = new TimeSpan(limitedTick - appManager.Now.Ticks);
		if (span.Ticks >= 0)
		{
			// At one day or more the label shows whole days, so 1 day 3 h gives "D-1". Below a day
			// it shows the clock, so 5 h 4 m 3 s gives "05:04:03".
			if (span.TotalDays >= 1)
				_christmasSaleTime.text = _christmasTime.text = string.Format("D-{0}", span.Days);
			else
				_christmasSaleTime.text = _christmasTime.text = string.Format("{0:00}:{1:00}:{2:00}", span.Hours, span.Minutes, span.Seconds);
		}
		else
		{
			_christmasObj.SetActive(false);
			_christmasSaleObj.SetActive(false);
			_halloweenTimeCheck = null;
			yield break;
		}

		while(true)
		{
			fs += Time.deltaTime;

			// Subtracting one instead of resetting keeps the leftover time, so ticks stay close to
			// one second apart even with uneven frames.
			if(fs >= 1)
			{
				fs--;

				// Both labels refresh, and expiry is detected, only while the event widget is
				// visible (alpha above 0). While it is faded out, the countdown pauses.
				if(_christmasWidget.alpha > 0)
				{
					span = new TimeSpan(limitedTick - appManager.Now.Ticks);
					if (span.Ticks >= 0)
					{
						if (span.TotalDays >= 1)
							_christmasSaleTime.text = _christmasTime.text = string.Format("D-{0}", span.Days);
						else
							_christmasSaleTime.text = _christmasTime.text = string.Format("{0:00}:{1:00}:{2:00}", span.Hours, span.Minutes, span.Seconds);
					}
					else
					{
						_christmasObj.SetActive(false);
						_christmasSaleObj.SetActive(false);
						_halloweenTimeCheck = null;
						yield break;
					}
				}
			}

			yield return null;
		}
	}

	/// <summary>
	/// True only when the user hasn't shared yet, the cook menu fetched by id 3 is cleared, and
	/// Facebook reports a login.
	/// </summary>
	public bool CheckFbShareBtn()
	{
		int themeId = UnitySingleton<AppManager>.Instance.ThemeID;

		if(!UnitySingleton<AppManager>.Instance.UserSystem.fbShare
			&& UnitySingleton<DataManager>.Instance.GetCookMenuById(3).IsClear
			&& UnitySingleton<FacebookManager>.Instance._isFacebookLogedIn)
			return true;

		return false;
	}

	/// <summary>
	/// Always false in the Halloween and Christmas themes. In any other theme it is true exactly
	/// when DataManager returns a current cook theme event.
	/// </summary>
	public bool CheckhalloweenBtn()
	{
		switch(UnitySingleton<AppManager>.Instance.ThemeID)
		{
			case (int)THEME_ID.HALLOWEEN:
			case (int)THEME_ID.CHRISTMAS:
				return false;

			default:
				if(UnitySingleton<DataManager>.Instance.GetCookThemeCurrentEvent() != null)
					return true;
				break;
		}

		return false;
	}

	public void OnClickLuckSpin()
	{
		UnitySingleton<SoundManager>.Instance.PlayButtonClick();

		// The popup closes itself through its own message callback.
		UIPopupBase popup = UIPopupBase.Push("ui_popup_luckycards", true);
		popup.onPopupMessage = (popupBase) => {
			UIPopupBase.Pop(popupBase);                                   
		};
    }

    /// <summary>
    /// Stops any running countdown before starting a new one, so at most one SuperSaleTimeProc
    /// runs. An expired package stops the countdown and hides the button.
    /// </summary>
    public void SetSuperSale()
    {
        if (!_appManager.UserEvent.IsEventPackageExpire())
        {
            if (!_superSaleObj.activeSelf)
            {
                _superSaleObj.SetActive(true);
            }

            StopSuperSaleTimeProc();
            _superSaleTimeProc = SuperSaleTimeProc();
            StartCoroutine(_superSaleTimeProc);
        }
        else
        {
            StopSuperSaleTimeProc();
            _superSaleObj.SetActive(false);
        }
    }
    
    /// <summary>
    /// Chooses among three states. A free spin with lucky cards enabled shows the shop title and
    /// shop textures. An applying card starts a countdown with that deck's textures. Otherwise the
    /// button hides and is reset to the shop look.
    /// </summary>
    public void SetLuckyLabel()
    {
        if (_appManager.UserLuckyCard.IsLuckySpinFree() && UnitySingleton<FirebaseDatabaseManager>.Instance.CheckLuckyCardEnable())
        {
            if (!_luckyCardObj.activeSelf)
            {
                _luckyCardObj.SetActive(true);
            }

            _luckyLabel.text = UnitySingleton<DataManager>.Instance.GetGameText("luckycards");
            _front.mainTexture = ResourceHelper.LoadResource<Texture2D>("CardShop/0_SHOP_F");
            _back.mainTexture = ResourceHelper.LoadResource<Texture2D>("CardShop/1_SHOP_B");
        }
        else if (_appManager.UserLuckyCard.IsLuckyCardApplying())
        {
            // While a countdown already runs, repeated calls leave it, and the loaded textures,
            // untouched.
            if (_luckyTimeProc == null)
            {
                if (!_luckyCardObj.activeSelf)
                {
                    _luckyCardObj.SetActive(true);
                }

                _luckyTimeProc = LuckyCardTimeProc();
                StartCoroutine(_luckyTimeProc);

                var cardDeck = UnitySingleton<DataManager>.Instance.GetCardDeckData(_appManager.UserLuckyCard.cardID);
                // Texture paths come from the applied deck's text_id with an _F or _B suffix under
                // CardShop.
                _front.mainTexture = ResourceHelper.LoadResource<Texture2D>(string.Format("CardShop/{0}_F", cardDeck.text_id));
                _back.mainTexture = ResourceHelper.LoadResource<Texture2D>(string.Format("CardShop/{0}_B", cardDeck.text_id));
            }
        }
        else
        {
            _luckyCardObj.SetActive(false);
            _luckyLabel.text = UnitySingleton<DataManager>.Instance.GetGameText("luckycards");
            _front.mainTexture = ResourceHelper.LoadResource<Texture2D>("CardShop/0_SHOP_F");
            _back.mainTexture = ResourceHelper.LoadResource<Texture2D>("CardShop/1_SHOP_B");
        }
    }

	/// <summary>
	/// Both stop helpers are no-ops when nothing runs, and they clear the field so the next start
	/// check sees null.
	/// </summary>
	public void StopLuckyTimeProc()
	{
        if (_luckyTimeProc != null)
        {
            StopCoroutine(_luckyTimeProc);
            _luckyTimeProc = null;
        }
	}

	public void StopSuperSaleTimeProc()
	{
		if(_superSaleTimeProc != null)
		{
			StopCoroutine(_superSaleTimeProc);
			_superSaleTimeProc = null;
		}
	}

    /// <summary>
    /// Shows the lucky card's remaining time as the TimeSpan minutes and seconds, so 4 m 7 s reads
    /// "04:07". If no card is applying at the start, the loop is skipped and only the first label
    /// is written.
    /// </summary>
    IEnumerator LuckyCardTimeProc()
    {
        float fs = 0f;

        TimeSpan span = new TimeSpan(_appManager.UserLuckyCard.finishTime - _appManager.Now.Ticks);
        _luckyLabel.text = string.Format("{0:00}:{1:00}", span.Minutes, span.Seconds);

        bool isLuckyApplying = _appManager.UserLuckyCard.IsLuckyCardApplying();

        while(isLuckyApplying)
        {
            fs += Time.deltaTime;

            if(fs >= 1f)
            {
                fs -= 1;

                span = new TimeSpan(_appManager.UserLuckyCard.finishTime - _appManager.Now.Ticks);
                _luckyLabel.text = string.Format("{0:00}:{1:00}", span.Minutes, span.Seconds);

                if(_luckyPopupLabel != null)
                {
                    _luckyPopupLabel.text = _luckyLabel.text;
                }

                // On expiry, SetLuckyLabel switches the button to its next state before the popup
                // callback runs, so the callback sees the updated label.
                if(span.Ticks <= 0)
                {
                    SetLuckyLabel();

                    if(_luckyPopupAction != null)
                    {
                        _luckyPopupAction();
                    }

                    isLuckyApplying = false;
                    break;
                }
            }

            yield return null;
        }

        _luckyTimeProc = null;
    }

    /// <summary>
    /// Same pattern as the lucky countdown, but formatted as hours, minutes and seconds against the
    /// event package expiry time.
    /// </summary>
    IEnumerator SuperSaleTimeProc()
    {
        float fs = 0f;

        TimeSpan span = new TimeSpan(_appManager.UserEvent.eventPackage_ExpireTime - _appManager.Now.Ticks);
		_superSaleLabel.text = string.Format("{0:00}:{1:00}:{2:00}", span.Hours, span.Minutes, span.Seconds);

        bool isSuperSale = !_appManager.UserEvent.IsEventPackageExpire();

        while(isSuperSale)
        {
            fs += Time.deltaTime;

            if(fs >= 1f)
            {
                fs -= 1;

                span = new TimeSpan(_appManager.UserEvent.eventPackage_ExpireTime - _appManager.Now.Ticks);
                _superSaleLabel.text = string.Format("{0:00}:{1:00}:{2:00}", span.Hours, span.Minutes, span.Seconds);

                // At zero, SetSuperSale sees the package as expired, stops the countdown and hides
                // the button.
                if(span.Ticks <= 0)
                {
                    SetSuperSale();
                    isSuperSale = false;
                    break;
                }
            }

            yield return null;
        }

        _superSaleTimeProc = null;
    }

    public void OnClickSuperSale()
    {
        EVENT_PACKAGE_ID packageId = _appManager.UserEvent.eventPackage_CurrentId;

        // Nothing opens when no package is current.
        if(packageId != EVENT_PACKAGE_ID.NONE)
        {
            UIPopupSupersale popup = (UIPopupSupersale)UIPopupBase.Push("ui_popup_supersale", true);
            popup.Init(packageId);
            popup.onPopupMessage = (popupBase) => {
                UIPopupBase.Pop(popupBase);
            };
        }
    }

    /// <summary>
    /// Returns whatever the lucky button label shows: the countdown while a card applies, otherwise
    /// the title text.
    /// </summary>
    public string GetLuckyTimeString { get {return _luckyLabel.text;} }

    /// <summary>
    /// Both values are checked for null before use, so passing null for either detaches it from the
    /// countdown.
    /// </summary>
    public void SetLuckyPopupLabel(UILabel label, Action action)
    {
        _luckyPopupLabel = label;
        _luckyPopupAction = action;
    }

    /// <summary>
    /// Both methods move their buttons onto anchors owned by BotUI, so they follow that layout.
    /// </summary>
    public void SetLuckyCardPos()
    {
        _luckyCardBtn.transform.position = UnitySingleton<BotUI>.Instance._luckyCardAnchor.position;
    }

    public void SetSuperSalePos()
    {
        _superSale.transform.position = UnitySingleton<BotUI>.Instance._superSaleAnchor.position;
    }

    /// <summary>
    /// Converts the current mouse position through the UI camera.
    /// </summary>
    public Vector3 GetScreenToWorld(Vector3 pos)
    {
        return _uiCamera.ScreenToWorldPoint(Input.mousePosition);
    }

    /// <summary>
    /// The reward is deferred: after the URL opens, OnApplicationFocus sees the flag and shows the
    /// reward popup.
    /// </summary>
    public void ClickFbShare()
    {
        isFbShareClick = true;
		Application.OpenURL( UnitySingleton<FirebaseDatabaseManager>.Instance._fbShareUrl );
    }

	public void ClickChristmasSale()
	{
		UIPopupBase popup = UIPopupBase.Push("ui_popup_christmassale", true);
		((UIPopupChristmassale)popup).Init();

		popup.onPopupMessage = (popupBase) => {
			UIPopupBase.Pop(popupBase);  
		};
	}

    /// <summary>
    /// Does nothing unless the stage can start. It locks starting, hides the event buttons, then
    /// asks the cooking tower to switch to the event's theme, passing the stage manager's callback.
    /// </summary>
    public void ClickHalloween()
    {
		if(!_stageManager._canStart)
			return;
		
		ExportCookTheme theme = UnitySingleton<DataManager>.Instance.GetCookThemeCurrentEvent();
		if(theme != null)
		{
			UnitySingleton<AppManager>.Instance._stageManager.SetCanStart(false);
			
			_christmasSaleObj.SetActive(false);
			_christmasObj.SetActive(false);
			_halloweenTimeCheck = null;

			UICookingTower.Instance.TowerThemeChange(theme.theme_id, UnitySingleton<AppManager>.Instance._stageManager.CallbackThemeChange);
		}
    }

    /// <summary>
    /// False only when the user owns both the ALICE and OZ decks; owning just one still returns
    /// true.
    /// </summary>
    public bool CheckChristmasSale()
    {
		if(_appManager.UserItem.IsCardDeckOwn((int)CARD_DECK_KIND.ALICE) && _appManager.UserItem.IsCardDeckOwn((int)CARD_DECK_KIND.OZ))
			return false;

        return true;
    }

	/// <summary>
	/// Mirrors ClickHalloween, but hides the theme-only widgets and switches the tower back to the
	/// NORMAL theme.
	/// </summary>
	public void OnClickReturnToHome()
	{
		if(!_stageManager._canStart)
			return;
		
		_returnToHome.SetActive(false);
		_themeChristmasObj.SetActive(false);

		UnitySingleton<AppManager>.Instance._stageManager.SetCanStart(false);

		UICookingTower.Instance.TowerThemeChange((int)THEME_ID.NORMAL, UnitySingleton<AppManager>.Instance._stageManager.CallbackThemeChange);
	}

    /// <summary>
    /// Unity calls this when the app gains or loses focus. The flag is cleared before the popup is
    /// scheduled, so repeated focus events show it once.
    /// </summary>
    private void OnApplicationFocus(bool hasFocus)
    {
        if (hasFocus && isFbShareClick)
        {
            isFbShareClick = false;
            DelayFbSharePopup();
        }
    }

    private void DelayFbSharePopup()
    {
        StartCoroutine(DelayFbShareProc());
    }

    /// <summary>
    /// Grants a fixed 10-star reward for sharing. The popup's callback applies each non-zero item,
    /// saves user info, and marks the share done so CheckFbShareBtn returns false afterwards.
    /// </summary>
    IEnumerator DelayFbShareProc()
    {
        // 팝업 너무 빨리 띄우면 퀄리티좋은 팝업이 보이지 않아서 프레임대기..
        yield return new WaitForEndOfFrame();
        CRecieveItem recvItem = new CRecieveItem();
        recvItem.SetStar(10);

        var popup = (UIPopupPushMessage)UIPopupBase.Push("ui_popup_pushmessage", true);
        popup.IsKeyBackUsed = false;
        popup.Init(recvItem);
        popup.onPopupMessage = (popupBase) =>
        {
            UIPopupBase.Pop(popupBase);

            AppManager appManager = UnitySingleton<AppManager>.Instance;
            // Adds one to the mission counter with id 13 before the items are granted.
            appManager.UserMission.UpdateCount(13, 1);

            // 아이템 지급
            if (recvItem._hint > 0)
            {
                appManager.SetHintItem(recvItem._hint);
                UnitySingleton<BotUI>.Instance.SetHint();
            }
            if (recvItem._undo > 0)
            {
                appManager.SetUndoItem(recvItem._undo);
                UnitySingleton<BotUI>.Instance.SetUndo();
            }
            if (recvItem._shuffle > 0)
            {
                appManager.SetShuffleItem(recvItem._shuffle);
                UnitySingleton<BotUI>.Instance.SetShuffle();
            }
            if (recvItem._star > 0)
            {
                appManager.SetStarAdd(recvItem._star, true);
            }

            appManager.UserInfoSave();

            UnitySingleton<AppManager>.Instance.UserSystem.SetFbShare(true);
            UnitySingleton<AppManager>.Instance.UserSystemSave();

            _fbShareObj.SetActive(false);
        };
    }

    /// <summary>
    /// Does nothing in the NORMAL theme. Otherwise it runs the gauge fill and reward sequence.
    /// </summary>
    public void SetPumpkinGauge()
    {
        if (UnitySingleton<AppManager>.Instance.ThemeID == (int)THEME_ID.NORMAL)
        {
            return;
        }

        _pumpkinGaugeProc = PumpkinGaugeProc();
        StartCoroutine(_pumpkinGaugeProc);
    }

    /// <summary>
    /// Turns the cleared menu's reward list into one item and fills the Christmas gauge from the
    /// previous slot to the current one over about one second. It then refreshes the gifts with the
    /// open effect, waits half a second, and shows the theme reward popup.
    /// </summary>
    IEnumerator PumpkinGaugeProc()
    {
        _isPumpkinGraphProc = true;

        CRecieveItem recieveItem = null;

        var rewardList = UICookingTower.Instance.CurrentClearCookeMenu.clearRewardItem;
        if (rewardList != null && rewardList.Count > 0)
        {
            recieveItem = new CRecieveItem();

            // Reward kinds not listed in the switch are ignored. Card rewards store their count as
            // the card id.
            for (int i = 0; i < rewardList.Count; i++)
            {
                var reward = rewardList[i];
                switch (reward.item)
                {
                    case ExportCookReward.ItemType.Hint:
                        recieveItem.SetHint(reward.count);
                        break;
                    case ExportCookReward.ItemType.Undo:
                        recieveItem.SetUndo(reward.count);
                        break;
                    case ExportCookReward.ItemType.Shuffle:
                        recieveItem.SetShuffle(reward.count);
                        break;
                    case ExportCookReward.ItemType.Card:
                        recieveItem.SetCardID(reward.count);
                        break;
                    case ExportCookReward.ItemType.Star:
                        recieveItem.SetStar(reward.count);
                        break;
                }
            }
        }

        var cook_store = UICookingTower.Instance.CurrentCookeStore;
        var cook_menu = cook_store.CurrentCookMenu;
        var index = cook_store.GetMenuIndex(cook_menu);
        // Unlike the refresh methods, which add one for any cleared menu, this bumps the index
        // only for a cleared fifth menu. That case fills the gauge to 1.
        if(index == 4 && cook_menu.IsClear)
            index++;

        //점진적으로 게이지가 차는 효과
        float fs = 0f;

        // For example, index 2 moves the slider from _gaugePercent[1] = 0.12 to _gaugePercent[2] =
        // 0.325.
        while (fs < 1f)
        {
            fs += Time.deltaTime;
            _themeChristmasGauge.value = Mathf.Lerp(_gaugePercent[index - 1], _gaugePercent[index], fs);
            yield return null;
        }

        _themeChristmasGauge.value = _gaugePercent[index];

            // refreshNow is needed because this coroutine itself has set _isPumpkinGraphProc.
            RefreshChristmasGauge(true, true);

            fs = 0f;

            while (fs < 0.5f)
            {
                fs += Time.deltaTime;
                yield return null;
            }

            int cur_theme_id = UnitySingleton<AppManager>.Instance.ThemeID;

            UIPopupRewardItem popup = null;

            // Only the Halloween theme gets the Halloween popup; any other theme id, including
            // NORMAL, gets the Christmas one.
            if(cur_theme_id == (int)THEME_ID.HALLOWEEN)
            {
                popup = (UIPopupRewardItem)UIPopupRewardItem.Push("ui_popup_reward_halloween", true);
            }
            else
            {
                popup = (UIPopupRewardItem)UIPopupRewardItem.Push("ui_popup_reward_christmas", true);
            }
            
            popup.theme_id = cur_theme_id;
            // recieveItem stays null when the cleared menu has no reward list. In that case an
            // empty item goes to SetRewardItem, and the callback below checks for it.
            popup.SetRewardItem(recieveItem ?? new CRecieveItem());

            popup.onPopupMessage = (popupBase) =>
            {
                UIPopupBase.Pop(popupBase);

                // A reward card chains a second popup, and the flag stays set until that popup
                // closes too.
                if (recieveItem != null && recieveItem._cardId > 0)
                {
                    // 카드팩 있을 떼만 팝업

                    var cardPopup = UIPopupBase.Push("ui_popup_reward_card", true);
                    ((UIPopupRewardCard)cardPopup).SetItemCard(recieveItem._cardId);

                    cardPopup.onPopupMessage = (popupCard) =>
                    {
                        UIPopupBase.Pop(popupCard);
                        _isPumpkinGraphProc = false;
                    };
                }
                else
                {
                    _isPumpkinGraphProc = false;
                }
            };
            // The coroutine field clears as soon as the popup is pushed, while _isPumpkinGraphProc
            // stays true until the popup callbacks run.
            _pumpkinGaugeProc = null;
    }

	/// <summary>
	/// Re-evaluates the Christmas sale button on demand with the same two conditions
	/// SwitchTabToPlay uses.
	/// </summary>
	public void CheckChristmasSaleBtn()
	{
		_christmasSaleObj.SetActive(CheckChristmasSale() && CheckhalloweenBtn());	
	}
}
