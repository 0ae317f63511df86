/*
 * Drives one popup for a card-matching mini game in three modes (start, clear and fail), chosen by
 * the MATCH_POPUP_KIND passed to OpenResult. OnAwake caches child objects and wires the buttons,
 * and OpenResult stores _popupKind, which OnPopupTweenOpen and OnClickOk then branch on, so
 * OpenResult has to run first. The start mode deals six face cards in three random pairs and flips
 * them in a looping coroutine. The clear mode raises the stored ribbon level, saves the user data,
 * spawns guests and enables OK only after the ribbon animation ends. The fail mode previews the
 * next bonus and may offer a retry through an ad. The outcome leaves through popupParam.param and
 * OnPopupCustom.
 */
using DG.Tweening;

public class UIPopupMatchresult : UIPopupBase
{
    private UnityEngine.Transform _transform;

    private UILabel _title;

    private UnityEngine.GameObject _startObj;
    private UnityEngine.GameObject _clearObj;
    private UnityEngine.GameObject _failObj;

    private UnityEngine.Transform[] _guestPoses;
    private CookGuest[] _guests;

    private UnityEngine.GameObject _startBtn;
    private UILabel _useHintInfoLabel;

    private UnityEngine.GameObject _okBtn;
    private UnityEngine.BoxCollider2D _okBtnCol;

    private UnityEngine.Transform _ribbonSprParent;

    private UISprite[] _ribbonSprs;
    /// <summary>
    /// Index 0 is the earned-ribbon sprite and index 1 is the unearned one, as used by
    /// CheckRibbonSpr.
    /// </summary>
    private string[] _ribbonSprNames = new string[] { "ribbon_on", "ribbon_off" };

    private UILabel _clearCoin1;

    private UnityEngine.GameObject _exitBtn;
    private UnityEngine.GameObject _retryAdsBtn;

    private UILabel _failCoin1;
    private UILabel _failCoin2;

    private UnityEngine.Transform _retryAdsLabelTr;
    private UILabel _retryLabel;
    private UISprite _retryAdsSpr;

    /// <summary>
    /// Index 0 tints the header in clear mode and index 1 in fail mode.
    /// </summary>
    private UnityEngine.Color[] _topBgColor = new UnityEngine.Color[] {
            new UnityEngine.Color(0.972f, 0.16f, 0.447f, 1f),
            new UnityEngine.Color(0.521f, 0.521f, 0.521f, 1f),
        };

    /// <summary>
    /// The exit button uses index 0 when the retry button is visible beside it, and index 1 when
    /// exit is shown alone.
    /// </summary>
    private UnityEngine.Vector3[] _failBtnPos = new UnityEngine.Vector3[] {
            new UnityEngine.Vector3(-136f, -151f, 0f),
            new UnityEngine.Vector3(0f, -151f, 0f),
        };

    private MATCH_POPUP_KIND _popupKind;

    private UISprite _topBg;

    private UITable _clearTable;
    private UITable _failTable;

    private RotateMiniMatchCard[] _rotateCards;

    /// <summary>
    /// The handle is kept so OnClickOk can stop the endless flip loop when the start popup closes.
    /// </summary>
    private UnityEngine.Coroutine _rotateCoroutine;

    protected override void OnAwake()
    {
        base.OnAwake();

        _transform = transform;

        _title = _transform.Find("ui_title").GetComponent<UILabel>();

        _topBg = _transform.Find("ui_bg/Sprite").GetComponent<UISprite>();

        _startObj = _transform.Find("Start").gameObject;
        _clearObj = _transform.Find("Clear").gameObject;
        _failObj = _transform.Find("GameOver").gameObject;

        _clearCoin1 = _clearObj.transform.Find("Value/coin").GetComponent<UILabel>();

        _failCoin1 = _failObj.transform.Find("Value/coin1").GetComponent<UILabel>();
        _failCoin2 = _failObj.transform.Find("Value/coin2").GetComponent<UILabel>();

        _useHintInfoLabel = _startObj.transform.Find("useHint").GetComponent<UILabel>();
        // The hint count is read once here, so later changes to it do not show until the popup is
        // awakened again.
        _useHintInfoLabel.text = string.Format("({0})", string.Format(UnitySingleton<DataManager>.Instance.GetGameText("usehintitem"), UnitySingleton<FirebaseDatabaseManager>.Instance._matchHintCount));

        _rotateCards = new RotateMiniMatchCard[6];
        for (int i = 0; i < _rotateCards.Length; i++)
        {
            _rotateCards[i] = _startObj.transform.Find(string.Format("cards/{0}", i)).GetComponent<RotateMiniMatchCard>();
        }

        _clearTable = _clearObj.transform.Find("Value").GetComponent<UITable>();
        _failTable = _failObj.transform.Find("Value").GetComponent<UITable>();

        _okBtn = _clearObj.transform.Find("btn_ok").gameObject;

        _okBtnCol = _okBtn.GetComponent<UnityEngine.BoxCollider2D>();

        _ribbonSprs = new UISprite[3];

        _ribbonSprParent = _clearObj.transform.Find("Ribbon");

        for (int i = 0; i < _ribbonSprs.Length; i++)
        {
            _ribbonSprs[i] = _ribbonSprParent.Find(string.Format("{0}", i)).GetComponent<UISprite>();
        }

        _exitBtn = _failObj.transform.Find("btn_exit").gameObject;
        _retryAdsBtn = _failObj.transform.Find("btn_retryAds").gameObject;

        _retryAdsLabelTr = _retryAdsBtn.transform.Find("Labe").transform;
        _retryLabel = _retryAdsLabelTr.GetComponent<UILabel>();
        _retryLabel.text = UnitySingleton<DataManager>.Instance.GetGameText("continue");

        _retryAdsSpr = _retryAdsBtn.transform.Find("Sprite").GetComponent<UISprite>();

        _startBtn = _startObj.transform.Find("btn_start").gameObject;
        // Start, OK and exit all share OnClickOk, which decides what to report from _popupKind.
        UIButtonEvent ev = UIButtonEvent.Get(_startBtn);
        ev.AddClickEvent(OnClickOk);
        ev.AddClickEvent(ev.PlaySoundClick);

        ev = UIButtonEvent.Get(_okBtn);
        ev.AddClickEvent(OnClickOk);
        ev.AddClickEvent(ev.PlaySoundClick);

        ev = UIButtonEvent.Get(_retryAdsBtn);
        ev.AddClickEvent(OnClickRetryAds);
        ev.AddClickEvent(ev.PlaySoundClick);

        ev = UIButtonEvent.Get(_exitBtn);
        ev.AddClickEvent(OnClickOk);
        ev.AddClickEvent(ev.PlaySoundClick);
    }

    public void OpenResult(MATCH_POPUP_KIND kind, bool continueBtn)
    {
        _popupKind = kind;
        ExportCookStore storeData = UnitySingleton<CardManager>.Instance._matchGameStoreData;

        switch (_popupKind)
        {
            case MATCH_POPUP_KIND.START:
                // Only ribbon levels 0 to 2 send an analytics event; any other level sends none.
                switch (storeData.GetRibbonLevel())
                {
                    case 0:
                        UnitySingleton<AppsFlyerManager>.Instance.SendEvent(APPSFLYER_EVENT.RIBBON_LV1);
                        break;

                    case 1:
                        UnitySingleton<AppsFlyerManager>.Instance.SendEvent(APPSFLYER_EVENT.RIBBON_LV2);
                        break;

                    case 2:
                        UnitySingleton<AppsFlyerManager>.Instance.SendEvent(APPSFLYER_EVENT.RIBBON_LV3);
                        break;
                }

                _startObj.SetActive(true);
                _topBg.enabled = false;

                _title.enabled = false;

                int randomIdx = 0;
                // The upper bound is exclusive and starts at 1, so decks 1 to enum count minus 1
                // can be chosen. With four enum values that is deck 1, 2 or 3, loaded from
                // "Cards/N".
                int deckRandom = UnityEngine.Random.Range(1, System.Enum.GetValues(typeof(CARD_DECK_KIND)).Length);
                UIAtlas atlas = ResourceHelper.LoadResource<UIAtlas>(string.Format("Cards/{0}", deckRandom));

                System.Collections.Generic.List<int> cardList = new System.Collections.Generic.List<int>();
                System.Collections.Generic.List<int> listCardNumber = new System.Collections.Generic.List<int>();
                int listCount = UnitySingleton<DataManager>.Instance.GetCookMenuListByMatchGame().Count;
                // Menu numbers from 10 up to listCount minus 1 are candidates. Three distinct ones
                // are drawn and each is added twice, making three pairs, so listCount must be at
                // least 13.
                for (int i = 10; i < listCount; i++)
                {
                    cardList.Add(i);
                }

                for (int i = 0; i < 3; i++)
                {
                    randomIdx = UnityEngine.Random.Range(0, cardList.Count);
                    listCardNumber.Add(cardList[randomIdx]);
                    listCardNumber.Add(cardList[randomIdx]);
                    cardList.RemoveAt(randomIdx);
                }

                cardList.Clear();

                // The list is reused as a pool of positions 0 to 5 in listCardNumber, so each card
                // takes a random remaining entry and the pairs end up scattered.
                for (int i = 0; i < 6; i++)
                {
                    cardList.Add(i);
                }

                int randomNum = 0;
                for (int i = 0; i < _rotateCards.Length; i++)
                {
                    randomIdx = UnityEngine.Random.Range(0, cardList.Count);
                    randomNum = listCardNumber[cardList[randomIdx]];
                    // Number n maps to shop (n/5)+1 in two digits and menu (n%5)+1, so 12 becomes
                    // "shop03_menu3".
                    _rotateCards[i].SetAtlas(atlas, deckRandom, string.Format("shop{0:00}_menu{1}", (randomNum / 5) + 1, (randomNum % 5) + 1));
                    cardList.RemoveAt(randomIdx);
                }

                _rotateCoroutine = StartCoroutine(RotateMiniCards());
                break;

            case MATCH_POPUP_KIND.CLEAR:
                switch (storeData.GetRibbonLevel())
                {
                    case 0:
                        UnitySingleton<AppsFlyerManager>.Instance.SendEvent(APPSFLYER_EVENT.RIBBON_LV1_CLEAR);
                        break;

                    case 1:
                        UnitySingleton<AppsFlyerManager>.Instance.SendEvent(APPSFLYER_EVENT.RIBBON_LV2_CLEAR);
                        break;

                    case 2:
                        UnitySingleton<AppsFlyerManager>.Instance.SendEvent(APPSFLYER_EVENT.RIBBON_LV3_CLEAR);
                        break;
                }

                // Ribbons are drawn for the level before this clear; the level is raised and saved
                // just after.
                CheckRibbonSpr(storeData);
                // The OK collider stays off until OnCompleteRibbonAni, so clear mode cannot be
                // closed while the ribbon is animating.
                _okBtnCol.enabled = false;
                _clearObj.SetActive(true);
                _topBg.enabled = true;
                _topBg.color = _topBgColor[0];
                _title.enabled = true;
                _title.text = UnitySingleton<DataManager>.Instance.GetGameText("gameclear");

                _clearTable.Reposition();

                // Guests must exist before SetGuestAni(Jump) below, because that loop calls into
                // every slot of _guests.
                SetGuest();

                UnitySingleton<CardManager>.Instance._matchGameStoreData.SetRibbonLevel(UnitySingleton<CardManager>.Instance._matchGameStoreData.GetRibbonLevel() + 1);
                UnitySingleton<AppManager>.Instance.UserInfoSave();

                _clearCoin1.text = string.Format("+ {0:#,##0}", UICookingTower.Instance.TowerRibbonBonus);
                RibbonRot ribbonRot = UnitySingleton<ObjectPool>.Instance.GetObject<RibbonRot>(POOL_NAME.RIBBONROT);
                // Level minus 1 after the increment is the ribbon just earned. A store at level 1
                // becomes level 2 and animates ribbon index 1.
                ribbonRot.RibbonOnRot(_ribbonSprParent, UnitySingleton<CardManager>.Instance._matchGameStoreData.GetRibbonLevel() - 1, OnCompleteRibbonAni);

                SetGuestAni(CookGuest.AnimationState.Jump);
                UnitySingleton<SoundManager>.Instance.PlayEFT(SoundClip.MENUOPEN_YEAH, 1f);
                UnitySingleton<TopUI>.Instance.PlayMenuPurchaseParticle(true, false, false);
                break;

            case MATCH_POPUP_KIND.FAIL:

                _failObj.SetActive(true);
                _topBg.enabled = true;
                _topBg.color = _topBgColor[1];
                _title.enabled = true;
                _title.text = UnitySingleton<DataManager>.Instance.GetGameText("gameover");

                int bonus2 = UICookingTower.Instance.TowerRibbonBonus;
                // The NGUI colour tags grey out the current bonus and colour the arrow. A bonus of
                // 1000 with a next-level bonus of 500 reads "+ 1,000 ->" and then "+ 1,500".
                _failCoin1.text = string.Format("[565656]+ {0:#,##0}[-] [DD1656]->[-]", bonus2);
                _failCoin2.text = string.Format("+ {0:#,##0}", bonus2 + storeData.NextRibbonLevelData.bonus);

                _failTable.Reposition();

                // Without the continue option, retry is hidden and exit is centred.
                if (continueBtn)
                {
                    // When an ad is ready, the retry button's active state and position are left
                    // as they were.
                    if (!UnitySingleton<AppManager>.Instance.UserOption.hasAdsSkip)
                    {
                        // 광고 준비 안되면 버튼 숨김
                        if (!UnitySingleton<AdsManager>.Instance.GetAdReady())
                        {
                            _retryAdsBtn.SetActive(false);
                            _exitBtn.transform.localPosition = _failBtnPos[1];
                        }
                    }
                    else
                    {
                        // With ad skipping, retry stays visible. Its label is centred and its
                        // sprite hidden, since no ad will play.
                        _retryAdsBtn.SetActive(true);
                        _exitBtn.transform.localPosition = _failBtnPos[0];
                        _retryAdsLabelTr.localPosition = UnityEngine.Vector3.zero;
                        _retryAdsSpr.enabled = false;
                    }
                }
                else
                {
                    _retryAdsBtn.SetActive(false);
                    _exitBtn.transform.localPosition = _failBtnPos[1];
                }
                break;
        }
    }

    private void OnCompleteRibbonAni()
    {
        CheckRibbonSpr(UnitySingleton<CardManager>.Instance._matchGameStoreData);
        _okBtnCol.enabled = true;
    }

    /// <summary>
    /// Start and clear use the base open tween. Fail plays a sound and hides the popup, then fades
    /// the background alpha from 0 back to its original value over one second, then scales the
    /// popup from 0.9 to 1 over 0.3 seconds before onFinish runs.
    /// </summary>
    protected override void OnPopupTweenOpen(System.Action onFinish)
    {
        switch (_popupKind)
        {
            case MATCH_POPUP_KIND.START:
            case MATCH_POPUP_KIND.CLEAR:
                base.OnPopupTweenOpen(onFinish);
                break;

            case MATCH_POPUP_KIND.FAIL:
                UnitySingleton<SoundManager>.Instance.PlayEFT(SoundClip.EVENTFAIL, 0.8f);
                gameObject.SetActive(false);
                // With NoTween the object is shown again at once, before onFinish.
                if (popupTween == UIPopupTween.NoTween)
                {
                    gameObject.SetActive(true);
                    if (onFinish != null)
                    {
                        onFinish();
                    }
                    return;
                }

                // The flag stays set until the scale tween's finish callback clears it.
                isPopupTween = true;

                // The target alpha is captured before BGAlpha is zeroed; otherwise the fade would
                // end at zero.
                UnityEngine.Color startBg = BGColor;
                BGAlpha = 0f;

                DOTween.To(() => BGAlpha, a => BGAlpha = a, startBg.a, 1.0f)
                    .OnComplete(delegate ()
                    {
                        gameObject.SetActive(true);

                        UnityEngine.Transform trans = transform;
                        // The two-argument Vector3 leaves z at 0, and the finish callback restores
                        // a full Vector3.one scale.
                        trans.localScale = new UnityEngine.Vector3(0.9f, 0.9f);

                        TweenScale ts = TweenScale.Begin(gameObject, 0.3f, new UnityEngine.Vector3(1f, 1f));
                        // Ignoring time scale lets the scale-in run even while game time is
                        // paused.
                        ts.ignoreTimeScale = true;
                        ts.method = UITweener.Method.EaseOut;
                        ts.SetOnFinished(
                            delegate ()
                            {
                                isPopupTween = false;
                                trans.localScale = UnityEngine.Vector3.one;

                                if (onFinish != null)
                                {
                                    onFinish();
                                }
                            });
                    });
                break;
        }
    }

    /// <summary>
    /// Flips the six cards one after another at roughly 0.05 second gaps, pauses about half a
    /// second, reverses the flip direction and repeats until stopped. Each wait adds Time.deltaTime
    /// once per frame, so it always lasts at least one frame and follows the game's time scale.
    /// </summary>
    private System.Collections.IEnumerator RotateMiniCards()
    {
        float flipInterval = 0.05f;
        float passPause = 0.5f;

        bool isToggle = true;
        float tick = 0f;

        bool nextToggle = true;

        while (true)
        {
            for (int i = 0; i < _rotateCards.Length; i++)
            {
                _rotateCards[i].Rotate(nextToggle);
                tick = 0f;
                while (tick < flipInterval)
                {
                    tick += UnityEngine.Time.deltaTime;
                    yield return null;
                }
            }

            // XOR with true always inverts the flag, so the cards turn one way on one pass and
            // back on the next.
            nextToggle ^= isToggle;
            tick = 0f;
            while (tick < passPause)
            {
                tick += UnityEngine.Time.deltaTime;
                yield return null;
            }
        }
    }

    /// <summary>
    /// Fills five guest slots under "Guest/0" to "Guest/4". For each slot, random entries are drawn
    /// and removed from the guest list until one loads a prefab. Guests therefore never repeat
    /// within a call, and entries without a resource are skipped. A slot gets no new guest once the
    /// list runs out.
    /// </summary>
    private void SetGuest()
    {
        System.Collections.Generic.List<ExportCookGuest> guestList = UnitySingleton<DataManager>.Instance.GetLuckyCookGuestList();

        // The arrays are created only on the first call and reused by later clear popups.
        if (_guests == null) { _guests = new CookGuest[5]; }
        if (_guestPoses == null) { _guestPoses = new UnityEngine.Transform[5]; }

        int r = 0;
        ExportCookGuest data = null;
        UnityEngine.GameObject prefab = null;
        for (int i = 0; i < _guestPoses.Length; i++)
        {
            _guestPoses[i] = _clearObj.transform.Find(string.Format("Guest/{0}", i));

            prefab = null;
            while (null == prefab && guestList.Count > 0)
            {
                r = UnityEngine.Random.Range(0, guestList.Count);
                data = guestList[r];
                prefab = ResourceHelper.LoadResource<UnityEngine.GameObject>(string.Format("Prefab/Guest/{0}", data.res));
                guestList.RemoveAt(r);
            }

            if (null != prefab)
            {
                _guests[i] = UnityEngine.Object.Instantiate(prefab).GetComponent<CookGuest>();
                _guests[i].Init();
                _guests[i].SetSpeed(1);
                // Each guest is parented to its slot with zero offset and unit scale, so it sits
                // exactly on the slot marker.
                _guests[i].transCache.parent = _guestPoses[i];
                _guests[i].transCache.localPosition = UnityEngine.Vector3.zero;
                _guests[i].transCache.localScale = UnityEngine.Vector3.one;
            }
        }

        SetGuestAni(CookGuest.AnimationState.Idle);
    }

    private void SetGuestAni(CookGuest.AnimationState state)
    {
        for (int i = 0; i < _guests.Length; i++)
        {
            _guests[i].SetAniState(state);
        }
    }

    /// <summary>
    /// The first ribbonLv sprites show as earned and the rest as unearned, so level 2 lights
    /// sprites 0 and 1 and leaves sprite 2 off.
    /// </summary>
    private void CheckRibbonSpr(ExportCookStore data)
    {
        int ribbonLv = data.GetRibbonLevel();
        for (int i = 0; i < _ribbonSprs.Length; i++)
        {
            if (i < ribbonLv)
            {
                _ribbonSprs[i].spriteName = _ribbonSprNames[0];
            }
            else
            {
                _ribbonSprs[i].spriteName = _ribbonSprNames[1];
            }
        }
    }

    /// <summary>
    /// Sends FIVEABILITY from start mode, OK from clear mode and CANCEL from fail mode through
    /// popupParam.param, after any mode-specific cleanup.
    /// </summary>
    public void OnClickOk()
    {
        switch (_popupKind)
        {
            case MATCH_POPUP_KIND.START:
                if (_rotateCoroutine != null)
                {
                    StopCoroutine(_rotateCoroutine);
                    _rotateCoroutine = null;
                }
                popupParam.param = (int)MESSAGE.FIVEABILITY;
                OnPopupCustom();
                break;

            case MATCH_POPUP_KIND.CLEAR:
                UnitySingleton<TopUI>.Instance.StopMenuPurchaseParticle();
                popupParam.param = (int)MESSAGE.OK;
                OnPopupCustom();
                // The tower's ribbon display is refreshed after the popup has reported OK.
                UICookingTower.Instance.RefreshRibbon(true);
                break;

            case MATCH_POPUP_KIND.FAIL:
                popupParam.param = (int)MESSAGE.CANCEL;
                OnPopupCustom();
                break;
        }
    }

    /// <summary>
    /// With ad skipping, retry succeeds at once. Otherwise, a missing ad swaps the label to "noads"
    /// and stops. If an ad is ready but the label still reads "noads", that click only restores
    /// "continue". Only a click with "continue" showing opens the confirm popup.
    /// </summary>
    public void OnClickRetryAds()
    {
        if (UnitySingleton<AppManager>.Instance.UserOption.hasAdsSkip)
        {
            CompleteAdsShow(true);
        }
        else
        {
            if (!UnitySingleton<AdsManager>.Instance.GetAdReady())
            {
                _retryLabel.text = UnitySingleton<DataManager>.Instance.GetGameText("noads");
                return;
            }
            else
            {
                if (_retryLabel.text.Equals(UnitySingleton<DataManager>.Instance.GetGameText("noads")))
                {
                    _retryLabel.text = UnitySingleton<DataManager>.Instance.GetGameText("continue");
                    return;
                }
            }

            UIPopupBase ui = UIPopupBase.Push(UIPopupPrefab.OkCancel);
            ui.popupTween = UIPopupTween.Tween;
            ui.PopupTitle = UnitySingleton<DataManager>.Instance.GetGameText("notice");
            ui.PopupText = UnitySingleton<DataManager>.Instance.GetGameText("adsretry");
            ui.onPopupMessage = delegate (UIPopupBase popupBase)
            {
                // The confirm popup is closed whichever choice was made, and only OK goes on to
                // show the ad.
                UIPopupBase.Pop(popupBase);

                if ((MESSAGE)popupBase.popupParam.msg == MESSAGE.OK)
                {
                    UnitySingleton<AdsManager>.Instance.ShowAds(CompleteAdsShow);
                }
            };
        }
    }

    /// <summary>
    /// Only a true result logs the event and reports MOVE. A false result leaves the fail popup
    /// open.
    /// </summary>
    private void CompleteAdsShow(bool value)
    {
        if (value)
        {
            UnitySingleton<AppsFlyerManager>.Instance.SendEvent(APPSFLYER_EVENT.RIBBON_ADS);
            popupParam.param = (int)MESSAGE.MOVE;
            OnPopupCustom();
        }
    }
}
