/*
 * Drives one deck entry in the card shop. Init binds an ExportCardDeck record to cached child
 * widgets and picks a button look from ownership, unlock state and cost kind. OnClickBtn and
 * OnClickDetail send taps back to the shop popup. SetComponent runs once, lazily, on the first
 * Init, so Init must run before any click handler or CheckNewSpr uses the widgets. When the record
 * has a limit date, a coroutine rewrites the use label with the time left; Init stops it for owned
 * or undated decks, and so does OnDisable. Star purchases go through a confirm popup, while free
 * decks open a link and then purchase one frame later.
 */
using UnityEngine;
using System;
using System.Collections;

public class CCardDeck : MonoBehaviour
{
    /// <summary>
    /// Button tints: index 0 is used for locked, star-priced and event buttons, and index 1 marks
    /// the deck currently in use.
    /// </summary>
    private static Color[] _btnSprColor = new Color[] { new Color(0.207f, 0.427f, 0.721f, 1f), new Color(0.654f, 0.843f, 0.007f, 1f) };
    /// <summary>
    /// Index 0 goes with the in-use, locked, star and event looks, and index 1 with the plain 'use'
    /// looks (owned but not in use, free, in-app).
    /// </summary>
    private static string[] _btnSprNames = new string[] { "card_bt1", "card_bt2" };
    /// <summary>
    /// Use label text colors: index 0 for the deck in use, index 1 (white) for every other state
    /// that shows the label.
    /// </summary>
    private static Color[] _useLabelColor = new Color[] { new Color(0.294f, 0.537f, 0.862f, 1f), Color.white };

    private Transform _transform;
    private GameObject _gameObject;
    private GameObject _cardParentObj;

    /// <summary>
    /// Record last passed to Init. It stays null until then, so the click handlers and CheckNewSpr
    /// depend on Init having run first.
    /// </summary>
    public ExportCardDeck _cardData { get; private set; }
    private UITexture _card_f;
    private UITexture _card_b;

    private UISprite _btnSpr;
    private UISprite _detailSpr;
    private BoxCollider2D _detailSprColl;
    private UILabel _title;
    private GameObject _own;
    private GameObject _noOwn;
    private GameObject _lock;
    private UILabel _priceLabel;
    private UILabel _useLabel;
    private Animation _btnAni;

    /// <summary>
    /// Set at the end of SetComponent, so calling Init again on the same entry skips the child
    /// lookups and the click registrations.
    /// </summary>
    private bool _isInit = false;
    private bool _isOwn;

    /// <summary>
    /// Ticks of midnight at the start of the limit date; 0 means the bound record has no limit
    /// date.
    /// </summary>
    private long _limitedTick = 0L;
    /// <summary>
    /// Handle of the running countdown coroutine, kept so it can be stopped; null whenever no
    /// countdown runs.
    /// </summary>
    private IEnumerator _limitedTimeCheck;

    /// <summary>
    /// Caches child widgets found by fixed hierarchy paths: Card, its front and back textures, Btn,
    /// Detail, Title, and the Own, NoOwn and Lock children under Btn. Both the Detail sprite and
    /// the card art are wired to OnClickDetail plus a click sound.
    /// </summary>
    void SetComponent()
    {
        _gameObject = gameObject;
        _transform = transform;
        _cardParentObj = _transform.Find("Card").gameObject;
        _card_f = transform.Find ("Card/Card_F").GetComponent<UITexture> ();
        _card_b = transform.Find ("Card/Card_B").GetComponent<UITexture> ();
        _btnSpr = _transform.Find("Btn").GetComponent<UISprite>();
        _btnAni = _btnSpr.GetComponent<Animation>();

        _detailSpr = _transform.Find("Detail").GetComponent<UISprite>();
        UIButtonEvent uiBtnEvent = UIButtonEvent.Get(_detailSpr.gameObject);
        uiBtnEvent.AddClickEvent(new EventDelegate.Callback(OnClickDetail));
        uiBtnEvent.AddClickEvent(new EventDelegate.Callback(uiBtnEvent.PlaySoundClick));
        _detailSprColl = _detailSpr.GetComponent<BoxCollider2D>();

        // Tapping the card art opens the same detail view as the Detail icon.
        uiBtnEvent = UIButtonEvent.Get(_cardParentObj);
        uiBtnEvent.AddClickEvent(new EventDelegate.Callback(OnClickDetail));
        uiBtnEvent.AddClickEvent(new EventDelegate.Callback(uiBtnEvent.PlaySoundClick));
        
        _title = _transform.Find("Title").GetComponent<UILabel>();
        _own = _transform.Find("Btn/Own").gameObject;
        _useLabel = _own.transform.Find("Label").GetComponent<UILabel>();
        _noOwn = _transform.Find("Btn/NoOwn").gameObject;
        _priceLabel = _noOwn.transform.Find("Label").GetComponent<UILabel>();

        _lock = _transform.Find("Btn/Lock").gameObject;
        _isInit = true;
    }

    /// <summary>
    /// Swaps the Detail icon between the 'new' marker (40x32) and the plain detail icon (32x32),
    /// depending on whether AppManager still flags this deck's sid as new.
    /// </summary>
    public void CheckNewSpr()
    {
        if (UnitySingleton<AppManager>.Instance.IsNewCard(_cardData.sid))
        {
            _detailSpr.spriteName = "icon_new";
            _detailSpr.SetDimensions(40, 32);
        }
        else
        {
            _detailSpr.spriteName = "detail";
            _detailSpr.SetDimensions(32, 32);
        }
    }

    /// <summary>
    /// Rebinds this entry to data and recomputes its visuals. It can be called again on an entry
    /// that is already set up; only SetComponent is skipped then.
    /// </summary>
    public void Init(ExportCardDeck data)
    {
        if(!_isInit)
        {
            SetComponent();
        }
        _cardData = data;

        // No limit date: clear the tick and stop any countdown left running from a record
        // previously bound to this entry.
        if (string.IsNullOrEmpty(_cardData.limitdate))
        {
            _limitedTick = 0L;
            if (null != _limitedTimeCheck)
            {
                StopCoroutine(_limitedTimeCheck);
                _limitedTimeCheck = null;
            }
        }
        else
        {
            // limitdate is split on '-' into year, month and day parts, each parsed as an integer.
            // The deadline is midnight at the start of that day.
            string[] date = _cardData.limitdate.Split('-');
            _limitedTick = new DateTime(Convert.ToInt32(date[0]), Convert.ToInt32(date[1]), Convert.ToInt32(date[2])).Ticks;

            // StartCoroutine needs an active object, and the null check stops a repeated Init from
            // starting a second countdown. The countdown only starts while the shop popup is on
            // its card tab.
            if (_gameObject.activeSelf && null == _limitedTimeCheck && ((UIPopupShop)UIPopupBase.CurrentPopup()).SHOP_KIND == SHOP_KIND.CARD)
            {
                _limitedTimeCheck = LimitedTimeCheckProc();
                StartCoroutine(_limitedTimeCheck);
            }          
        }

        // Resets whatever scale the entry had before it is rebound.
        _transform.localScale = Vector3.one;
        _title.text = UnitySingleton<DataManager>.Instance.GetCardName(data.sid);
        // Front and back art come from paths built from text_id; for example, text_id 7 loads
        // CardShop/7_F and CardShop/7_B.
        _card_f.mainTexture = ResourceHelper.LoadResource<Texture2D>(string.Format("CardShop/{0}_F", _cardData.text_id));
        _card_b.mainTexture = ResourceHelper.LoadResource<Texture2D>(string.Format("CardShop/{0}_B", _cardData.text_id));

        // Ownership decides both the visuals below and which action OnClickBtn takes.
        _isOwn = UnitySingleton<AppManager>.Instance.UserItem.cardOwnDeck.Contains(_cardData.sid);
        // Stop the pulse first; only the affordable star, free and in-app branches start it again.
        _btnAni.Stop();

        // An owned deck shows no countdown, so a running one is stopped, and the detail icon and
        // its collider are hidden.
        if (_isOwn)
        {
            if (null != _limitedTimeCheck)
            {
                StopCoroutine(_limitedTimeCheck);
                _limitedTimeCheck = null;
            }
            _btnSpr.gameObject.SetActive(true);
            _own.SetActive(true);
            _noOwn.SetActive(false);

            _lock.SetActive(false);
            _detailSpr.enabled = false;
            _detailSprColl.enabled = false;

            // currentCardDeck is compared with sid to choose the 'inuse' look (tint index 1, first
            // sprite, label color 0) over the plain 'use' look.
            if (_cardData.sid == (long)UnitySingleton<AppManager>.Instance.UserItem.currentCardDeck)
            {
                _btnSpr.color = _btnSprColor[1];
                _btnSpr.spriteName = _btnSprNames[0];
                _useLabel.color = _useLabelColor[0];
                _useLabel.text = UnitySingleton<DataManager>.Instance.GetGameText("inuse");
            }
            else
            {
                _btnSpr.color = Color.white;
                _btnSpr.spriteName = _btnSprNames[1];
                _useLabel.color = _useLabelColor[1];
                _useLabel.text = UnitySingleton<DataManager>.Instance.GetGameText("use");
            }

        }
        else
        {
            // Not owned and still locked: only the Lock child shows, with the first sprite and
            // tint, and no price or use label.
            if (!_cardData.IsUnLock())
            {
                _detailSpr.enabled = true;
                _detailSprColl.enabled = true;
                _lock.SetActive(true);
                _own.SetActive(false);
                _noOwn.SetActive(false);
                _btnSpr.spriteName = _btnSprNames[0];
                _btnSpr.color = _btnSprColor[0];
            }
            else
            {
                _detailSpr.enabled = true;
                _detailSprColl.enabled = true;
                // Unlocked but not owned: the cost kind decides which child and which label
                // appear.
                switch (_cardData.costkind)
                {
                    // All star-priced kinds share this look and show the price under NoOwn.
                    case CARD_COST_KIND.STAR:
                    case CARD_COST_KIND.STAR_CARDCOUNT:
                    case CARD_COST_KIND.STAR_STORECOUNT:
                    case CARD_COST_KIND.STAR_GUESTCOUNT:
                    case CARD_COST_KIND.STAR_CARDOWN:
                    case CARD_COST_KIND.STAR_RIBBON_1LV_COUNT:
                    case CARD_COST_KIND.STAR_RIBBON_2LV_COUNT:
                    case CARD_COST_KIND.STAR_RIBBON_3LV_COUNT:
                        _own.SetActive(false);
                        _noOwn.SetActive(true);
                        _lock.SetActive(false);
                        _btnSpr.spriteName = _btnSprNames[0];
                        _btnSpr.color = _btnSprColor[0];
                        // The cost gets thousands separators from the current culture; for
                        // example, 12500 becomes "12,500".
                        _priceLabel.text = string.Format("{0:#,##0}", _cardData.cost);
                        // The button pulses only if the player already has enough stars: cost 500
                        // with 620 stars pulses, while cost 500 with 480 stars does not.
                        if (_cardData.cost <= UnitySingleton<AppManager>.Instance.UserItem.star)
                            _btnAni.Play();
                        break;
                    case CARD_COST_KIND.FREE:
                        _own.SetActive(true);
                        _noOwn.SetActive(false);
                        _lock.SetActive(false);
                        _btnSpr.color = Color.white;
                        _btnSpr.spriteName = _btnSprNames[1];
                        _useLabel.color = _useLabelColor[1];

                        // While a countdown runs the label is written by the countdown coroutine
                        // instead, so it is left alone here.
                        if (_limitedTick == 0L || null == _limitedTimeCheck)
                        {
                            _useLabel.text = UnitySingleton<DataManager>.Instance.GetGameText("use");
                        }
                        _btnAni.Play();
                        break;
                    // The in-app kind shows neither Own nor NoOwn and sets no label text.
                    case CARD_COST_KIND.IAB:
                        _own.SetActive(false);
                        _noOwn.SetActive(false);
                        _lock.SetActive(false);
                        _btnSpr.color = Color.white;
                        _btnSpr.spriteName = _btnSprNames[1];
                        _useLabel.color = _useLabelColor[1];
                        _btnAni.Play();
                        break;
                    // Event decks show the Own child with the 'buyattend' text and do not pulse.
                    case CARD_COST_KIND.EVENT:
                        _own.SetActive(true);
                        _noOwn.SetActive(false);
                        _lock.SetActive(false);
                        _btnSpr.spriteName = _btnSprNames[0];
                        _btnSpr.color = _btnSprColor[0];
                        _useLabel.color = _useLabelColor[1];
                        _useLabel.text = UnitySingleton<DataManager>.Instance.GetGameText("buyattend");
                        break;
                }
            }
        }
        // Runs last, so the icon sprite matches the new record even on the owned path, where the
        // icon is disabled.
        CheckNewSpr();
    }

    /// <summary>
    /// Countdown coroutine. It writes the time left once at once, then adds up frame time and
    /// refreshes each time a full second has passed. With a day or more left it shows whole days,
    /// so 2 days 5 hours gives "D-2". Below a day it shows hours:minutes:seconds, such as
    /// "05:07:09". It has no end condition of its own and runs until Init or OnDisable stops it.
    /// </summary>
    private IEnumerator LimitedTimeCheckProc()
    {
        float fs = 0f;
        AppManager appManager = UnitySingleton<AppManager>.Instance;
        var span = new TimeSpan(_limitedTick - appManager.Now.Ticks);
        if (span.TotalDays >= 1)
        {
            _useLabel.text = string.Format("D-{0}", span.Days);
        }
        else
        {
            _useLabel.text = string.Format("{0:00}:{1:00}:{2:00}", span.Hours, span.Minutes, span.Seconds);
        }

        while (true)
        {
            fs += Time.deltaTime;
            if (fs >= 1f)
            {
                // Subtracting 1 instead of zeroing keeps the leftover fraction, so 1.02 leaves
                // 0.02 toward the next second and the updates do not drift.
                fs -= 1f;
                span = new TimeSpan(_limitedTick - appManager.Now.Ticks);
                if (span.TotalDays >= 1)
                {
                    _useLabel.text = string.Format("D-{0}", span.Days);
                }
                else
                {
                    _useLabel.text = string.Format("{0:00}:{1:00}:{2:00}", span.Hours, span.Minutes, span.Seconds);
                }
            }
            yield return null;
        }
    }

    /// <summary>
    /// Both the Detail icon and the card art call this; it passes the sid to the current popup,
    /// cast to UIPopupShop.
    /// </summary>
    public void OnClickDetail()
    {
        ((UIPopupShop)UIPopupBase.CurrentPopup()).OnClickDetail(_cardData.sid);
    }

    /// <summary>
    /// Owned decks are equipped. Otherwise, unlocked star kinds go through PurchaseProcess, and
    /// free kinds ask for confirmation before opening a link. Locked star decks and the in-app and
    /// event kinds do nothing here.
    /// </summary>
    public void OnClickBtn()
    {
        if (_isOwn)
        {
            ((UIPopupShop)UIPopupBase.CurrentPopup()).EquipCard(_cardData.sid, false);
        }
        else
        {
            switch (_cardData.costkind)
            {
                case CARD_COST_KIND.STAR:
                case CARD_COST_KIND.STAR_CARDCOUNT:
                case CARD_COST_KIND.STAR_STORECOUNT:
                case CARD_COST_KIND.STAR_GUESTCOUNT:
                case CARD_COST_KIND.STAR_CARDOWN:
                case CARD_COST_KIND.STAR_RIBBON_1LV_COUNT:
                case CARD_COST_KIND.STAR_RIBBON_2LV_COUNT:
                case CARD_COST_KIND.STAR_RIBBON_3LV_COUNT:
                    if (_cardData.IsUnLock())
                    {
                        PurchaseProcess(_cardData);
                    }                    
                    break;
                case CARD_COST_KIND.FREE:
                    // The sid is cast to CARD_DECK_KIND to choose the popup's text and the link
                    // opened on YES.
                    UIPopupBase popup = UIPopupBase.Push(UIPopupPrefab.OkCancel);
                    popup.popupTween = UIPopupTween.Tween;
                    popup.PopupTitle = UnitySingleton<DataManager>.Instance.GetGameText("notice");

                    switch ((CARD_DECK_KIND)_cardData.sid)
                    {
                        case CARD_DECK_KIND.AGEOFSOLITAIRE:
                            popup.PopupText = UnitySingleton<DataManager>.Instance.GetGameText("ageofsolitairecard");
                            // The popup is popped first. On YES the link opens and the purchase is
                            // made one frame later through DelayCardPurchase; the result is read
                            // from the captured popup's popupParam.
                            popup.onPopupMessage = (popupBase) =>
                            {
                                UIPopupBase.Pop(popupBase);
                                if ((FUNCTION_MESSAGE)popup.popupParam.msg == FUNCTION_MESSAGE.YES)
                                {
                                    Application.OpenURL(UnitySingleton<AppManager>.Instance._ageofsolitaireUrl);
                                    StartCoroutine(DelayCardPurchase());                                    
                                }
                            };
                            break;
                        case CARD_DECK_KIND.PANDA:
                            popup.PopupText = UnitySingleton<DataManager>.Instance.GetGameText("pandacard");
                            popup.onPopupMessage = (popupBase) =>
                            {
                                UIPopupBase.Pop(popupBase);
                                if ((FUNCTION_MESSAGE)popup.popupParam.msg == FUNCTION_MESSAGE.YES)
                                {
                                    Application.OpenURL(UnitySingleton<AppManager>.Instance._pandaUrl);
                                    StartCoroutine(DelayCardPurchase());                                    
                                }
                            };
                            break;
                        case CARD_DECK_KIND.AGEOF2048:
                            popup.PopupText = UnitySingleton<DataManager>.Instance.GetGameText("ageof2048");
                            popup.onPopupMessage = (popupBase) =>
                            {
                                UIPopupBase.Pop(popupBase);
                                if ((FUNCTION_MESSAGE)popup.popupParam.msg == FUNCTION_MESSAGE.YES)
                                {
                                    Application.OpenURL(UnitySingleton<AppManager>.Instance._ageof2048Url);
                                    StartCoroutine(DelayCardPurchase());                                    
                                }
                            };
                            break;
                        case CARD_DECK_KIND.MAHJONGCITY:
                            popup.PopupText = UnitySingleton<DataManager>.Instance.GetGameText("mahjong");
                            popup.onPopupMessage = (popupBase) =>
                            {
                                UIPopupBase.Pop(popupBase);
                                if ((FUNCTION_MESSAGE)popup.popupParam.msg == FUNCTION_MESSAGE.YES)
                                {
                                    Application.OpenURL(UnitySingleton<AppManager>.Instance._mahjongCityBuilder);
                                    StartCoroutine(DelayCardPurchase());                                    
                                }
                            };
                            break;
                        case CARD_DECK_KIND.SOLITAIREFARM:
                            popup.PopupText = UnitySingleton<DataManager>.Instance.GetGameText("solitairefarm");
                            popup.onPopupMessage = (popupBase) =>
                            {
                                UIPopupBase.Pop(popupBase);
                                if ((FUNCTION_MESSAGE)popup.popupParam.msg == FUNCTION_MESSAGE.YES)
                                {
                                    Application.OpenURL(UnitySingleton<AppManager>.Instance._solitaireFarmVillage);
                                    StartCoroutine(DelayCardPurchase());                                    
                                }
                            };
                            break;
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Checks stars against cost again at tap time. With enough stars, a purchase popup is shown
    /// and YES asks the shop popup to buy the deck. Otherwise an OK popup reports the shortfall,
    /// and YES moves the shop to its item tab with the star items in focus.
    /// </summary>
    private void PurchaseProcess(ExportCardDeck data)
    {
        if (UnitySingleton<AppManager>.Instance.UserItem.star >= data.cost)
        {
            var popup = (UIPopupPurchase)UIPopupBase.Push("ui_popup_purchase", true);
            popup.popupTween = UIPopupTween.Tween;
            popup.Init(data);
            popup.onPopupMessage = (popupBase) =>
            {
                UIPopupBase.Pop(popupBase);
                if ((FUNCTION_MESSAGE)popup.popupParam.msg == FUNCTION_MESSAGE.YES)
                {
                    ((UIPopupShop)UIPopupBase.GetPopupTagName("ui_popup_shop")).PurchaseCard(data, false);
                }
            };
        }
        else
        {
            var popup = UIPopupBase.Push(UIPopupPrefab.Ok);
            popup.popupTween = UIPopupTween.Tween;
            popup.PopupTitle = UnitySingleton<DataManager>.Instance.GetGameText("notice");
            // The shortfall fills the text's placeholder; cost 500 with 320 stars shows 180.
            popup.PopupText = string.Format(UnitySingleton<DataManager>.Instance.GetGameText("starnotenough"), data.cost - UnitySingleton<AppManager>.Instance.UserItem.star);
            popup.onPopupMessage = (popupBase) =>
            {
                UIPopupBase.Pop(popupBase);
                if ((FUNCTION_MESSAGE)popup.popupParam.msg == FUNCTION_MESSAGE.YES)
                {
                    ((UIPopupShop)UIPopupBase.GetPopupTagName("ui_popup_shop")).OnClickItemButton();
                    ((UIPopupShop)UIPopupBase.GetPopupTagName("ui_popup_shop")).FocusItemScroll(ITEM_SCROLL_FOCUS.STAR);
                }
            };
        }
    }

    /// <summary>
    /// Waits until the end of the frame, after the confirm popup has been popped and the link
    /// opened, then asks the shop popup to purchase the bound deck.
    /// </summary>
    IEnumerator DelayCardPurchase()
    {
        yield return new WaitForEndOfFrame();
        ((UIPopupShop)UIPopupBase.GetPopupTagName("ui_popup_shop")).PurchaseCard(_cardData, false);
    }

    /// <summary>
    /// Clearing the handle lets the next Init start a fresh countdown, because Init only starts one
    /// while the handle is null.
    /// </summary>
    void OnDisable() {
        if (null != _limitedTimeCheck)
        {
            StopCoroutine(_limitedTimeCheck);
            _limitedTimeCheck = null;
        }
    }
}
