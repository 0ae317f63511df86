/*
 * Builds and drives the game's settings popup. OnAwake caches the NGUI sprites and labels under
 * the "Bg" child, sizes and places the panel depending on whether the privacy row is shown, then
 * paints every toggle from the shared AppManager.UserOption. Click handlers change that option
 * data through the manager singletons, usually save it, and repaint the affected buttons. Buttons
 * that open another popup only record a message code; OnDestoryPopup reads that code later and
 * pushes the matching popup.
 */
using UnityEngine;

public class UIPopupConfig : UIPopupBase
{
    /// <summary>
    /// Cached in OnAwake so the rest of the class can look up children by path without calling the
    /// transform property each time.
    /// </summary>
    private Transform _transform;
    private Transform _bgTransform;

    private UISprite _bgSpr;

    private UISprite _localNotiBtnSpr;

    private UISprite _cardPosLeft;
    private UISprite _cardPosRight;

    /// <summary>
    /// Exposed read-only to other classes; assigned once in OnAwake from the "Bg/DataSave" child.
    /// </summary>
    public Transform _dataSaveTr { get; private set; }
    public UISprite _dataSaveSpr { get; private set; }
    private UISprite _dataSaveAutoSpr;
    private UISprite _oneCardGameMode;
    private UISprite _threeCardGameMode;

    private UILabel _languageLabel;
    private UILabel _facebookId;

    private UILabel _version;

    private GameObject _localPushObj;
    private GameObject _manageGameDataObj;
    private GameObject _fanPageObj;
    private GameObject _moreGameOjb;
    private GameObject _reviewObj;
    private GameObject _dataPrivacyObj;
    private GameObject _couponeObj;

    /// <summary>
    /// Panel positions indexed by posIdx in OnAwake, which ends up as 1 or 2 there.
    /// </summary>
    private Vector3[] _popupPos = new Vector3[]
    {
        new Vector3(0f, 350f, 0f),
        new Vector3(0f, 397f, 0f),
        new Vector3(0f, 438f, 0f),
        new Vector3(0f, 250f, 0f)
    };

    private Color[] _soundColor = new Color[]
    {
        Color.white,
        new Color(155f / 255f, 155f / 255f, 155f / 255f)
    };

    /// <summary>
    /// Button tint pair used by every toggle in this class: index 0 marks the active or selected
    /// choice, index 1 the inactive one.
    /// </summary>
    private Color[] _soundBtnColor = new Color[]
    {
        new Color(166f / 255f, 215f / 255f, 2f / 255f),
        new Color(54f / 255f, 54f / 255f, 54f / 255f)
    };

    /// <summary>
    /// Coupon row position: index 0 when the privacy row is hidden, index 1 when it is shown, so
    /// the coupon sits below it.
    /// </summary>
    private Vector3[] _couponeLocalPos = new Vector3[]
    {
        new Vector3(0f, -770f, 0f),
        new Vector3(0f, -860f, 0f)
    };

    /// <summary>
    /// Panel heights chosen in OnAwake together with the positions; the height set last wins, so
    /// the final value comes from the coupon branch.
    /// </summary>
    private int[] _bgSize = new int[]
    {
        780,
        870,
        960,
        420
    };

    /// <summary>
    /// Every child lookup must finish before the Check and Refresh calls at the end, because those
    /// write straight to the cached sprites and labels and would hit null references otherwise.
    /// </summary>
    protected override void OnAwake()
    {
        base.OnAwake();

        _transform = transform;
        _bgTransform = _transform.Find("Bg");
        _bgSpr = _bgTransform.GetComponent<UISprite>();

        // Option
        _localNotiBtnSpr = _transform.Find("Bg/LocalNoti").GetComponent<UISprite>();

        // card pos
        _cardPosLeft = _transform.Find("Bg" + "/CardPos" + "/Left").GetComponent<UISprite>();
        _cardPosRight = _transform.Find("Bg" + "/CardPos" + "/Right").GetComponent<UISprite>();

        // data save
        _dataSaveTr = _transform.Find("Bg" + "/DataSave");
        _dataSaveSpr = _dataSaveTr.GetComponent<UISprite>();
        _dataSaveAutoSpr = _dataSaveTr.Find("icon").GetComponent<UISprite>();

        //game mode
        _oneCardGameMode = _transform.Find("Bg/GameMode/Left").GetComponent<UISprite>();
        _threeCardGameMode = _transform.Find("Bg/GameMode/Right").GetComponent<UISprite>();

        // language
        _languageLabel = _transform.Find("Bg/Language/Label").GetComponent<UILabel>();

        // facebook Id
        _facebookId = _transform.Find("Bg/FacebookId/ID").GetComponent<UILabel>();

        _version = _transform.Find("Bg/Version").GetComponent<UILabel>();
        _version.text = string.Format("v{0}", "1.2.6");

        _localPushObj = _transform.Find("Bg" + "/LocalNoti").gameObject;
        _manageGameDataObj = _transform.Find("Bg" + "/DataSave").gameObject;
        _fanPageObj = _transform.Find("Bg" + "/FanPage").gameObject;
        _moreGameOjb = _transform.Find("Bg" + "/MoreGames").gameObject;
        _reviewObj = _transform.Find("Bg" + "/Review").gameObject;
        _dataPrivacyObj = _transform.Find("Bg" + "/DataPrivacy").gameObject;
        // Counts the optional rows that are shown and picks the panel position at the end.
        int posIdx = 0;
        
        // With the privacy row shown, the panel grows and posIdx advances, so the coupon branch
        // below can assume the extra row is there.
        if (UnitySingleton<AppManager>.Instance.IsOpenGdpr())
        {
            this._dataPrivacyObj.SetActive(true);
            this._bgSpr.SetDimensions(this._bgSpr.width, this._bgSize[1]);
            ++posIdx;
        }
        else
        {
            this._dataPrivacyObj.SetActive(false);
            this._bgSpr.SetDimensions(this._bgSpr.width, this._bgSize[0]);
        }

        this._couponeObj = this._transform.Find("Bg" + "/Coupon").gameObject;
        this._couponeObj.SetActive(true);
        // The coupon row is always shown, so posIdx always advances here, giving 1 without the
        // privacy row and 2 with it.
        ++posIdx;

        // Example with the privacy row shown: coupon goes to y -860, height becomes 960 and posIdx
        // 2 selects y 438; without it, y -770, height 870 and y 397.
        if (UnitySingleton<AppManager>.Instance.IsOpenGdpr())
        {
            this._couponeObj.transform.localPosition = this._couponeLocalPos[1];
            this._bgSpr.SetDimensions(this._bgSpr.width, this._bgSize[2]);
        }
        else
        {
            this._couponeObj.transform.localPosition = this._couponeLocalPos[0];
            this._bgSpr.SetDimensions(this._bgSpr.width, this._bgSize[1]);
        }

        this._bgTransform.localPosition = this._popupPos[posIdx];

        // Paints every toggle from the saved options so the popup opens showing the current
        // settings.
        CheckCardPos();
        RefreshFacebookId();
        CheckLanguageLabel();
        CheckLocalNoti();
        CheckDataSaveIcon();
        CheckGameModeSpr();

        UnitySingleton<AppManager>.Instance.AutoSyncUserDataProc(false);
    }

    /// <summary>
    /// Click handlers only store a code through OnMessageParam; the popup named by that code opens
    /// here, when this one is torn down. Code 1 opens data sync, 2 the privacy policy, 3 the
    /// coupon, 4 the sound settings; any other message or code opens nothing.
    /// </summary>
    protected override void OnDestoryPopup()
    {
        if (popupParam.msg == UIPopupMsg.Custom)
        {
            switch (popupParam.param)
            {
                case 1:
                    OpenPlatformDataSync();
                    break;
                case 2:
                    OpenDataPrivacyPolicy();
                    break;
                case 3:
                    OpenCoupon();
                    break;
                case 4:
                    OpenSoundConfig();
                    break;
            }
        }
    }

    /// <summary>
    /// Green tint when local notifications are on, dark when they are off.
    /// </summary>
    private void CheckLocalNoti()
    {
        if (UnitySingleton<AppManager>.Instance.UserOption.isLocalNotiOn)
        {
            _localNotiBtnSpr.color = _soundBtnColor[0];
        }
        else
        {
            _localNotiBtnSpr.color = _soundBtnColor[1];
        }
    }

    /// <summary>
    /// Reads the label text for the current language, then recolors the card-position buttons as
    /// well.
    /// </summary>
    private void CheckLanguageLabel()
    {
        _languageLabel.text = UnitySingleton<DataManager>.Instance.GetGameText("language");
        CheckCardPos();
    }

    /// <summary>
    /// Shows the logged-in Facebook user id, or clears the label when no one is logged in, so a
    /// stale id does not stay on screen.
    /// </summary>
    private void RefreshFacebookId()
    {
        if (UnitySingleton<FacebookManager>.Instance._isFacebookLogedIn)
        {
            _facebookId.text = string.Format("{0}", UnitySingleton<FacebookManager>.Instance._userId);
        }
        else
        {
            _facebookId.text = string.Empty;
        }
    }

    /// <summary>
    /// Tints the chosen side as active and the other as inactive; a card_pos value other than Left
    /// or Right leaves both colors as they were.
    /// </summary>
    private void CheckCardPos()
    {
        switch (UnitySingleton<AppManager>.Instance.UserOption.card_pos)
        {
            case CardPos.Left:
                _cardPosLeft.color = _soundBtnColor[0];
                _cardPosRight.color = _soundBtnColor[1];
                break;

            case CardPos.Right:
                _cardPosLeft.color = _soundBtnColor[1];
                _cardPosRight.color = _soundBtnColor[0];
                break;
        }
    }

    /// <summary>
    /// Alpha goes back to full first so that, when auto sync is off and the tween is stopped, the
    /// icon is not left part-faded.
    /// </summary>
    private void CheckDataSaveIcon()
    {
        _dataSaveAutoSpr.alpha = 1f;

        if (UnitySingleton<AppManager>.Instance.UserOption.autoSync)
        {
            _dataSaveAutoSpr.spriteName = "icon_noti_on";

            // Fades the "on" icon toward 0.25 alpha over one second and ping-pongs back, so it
            // keeps pulsing while auto sync is enabled.
            TweenAlpha tweenAlpha = TweenAlpha.Begin(_dataSaveAutoSpr.gameObject, 1f, 0.25f, 0f);
            tweenAlpha.method = UITweener.Method.EaseIn;
            tweenAlpha.style = UITweener.Style.PingPong;
        }
        else
        {
            _dataSaveAutoSpr.spriteName = "icon_noti_off";

            // Auto sync off: stops any pulse left from an earlier call, and the alpha reset above
            // keeps the icon solid.
            TweenAlpha tweenAlpha = _dataSaveAutoSpr.GetComponent<TweenAlpha>();
            if (tweenAlpha != null)
            {
                tweenAlpha.enabled = false;
            }
        }
    }

    /// <summary>
    /// XOR with true flips the stored flag in the same expression and passes the new value on, so
    /// on becomes off and off becomes on; the change is then saved and the button repainted.
    /// </summary>
    public void OnClickLocalNoti()
    {
        bool isOn = true;
        UserOptionData option = UnitySingleton<AppManager>.Instance.UserOption;
        UnitySingleton<AppManager>.Instance.SetLocalNoti(option.isLocalNotiOn ^= isOn);
        UnitySingleton<AppManager>.Instance.UserInfoSave();

        CheckLocalNoti();
    }

    /// <summary>
    /// Sets code 4 for OnDestoryPopup, which then opens the sound settings popup.
    /// </summary>
    public void OnClickSoundConfig()
    {
        OnMessageParam(UIPopupMsg.Custom, 4);
    }

    /// <summary>
    /// Tapping the side that is already chosen skips the swap and the save, so cards are not moved
    /// twice; the colors are repainted either way.
    /// </summary>
    public void OnClickCardPosLeft()
    {
        if (UnitySingleton<AppManager>.Instance.UserOption.card_pos != CardPos.Left)
        {
            UnitySingleton<AppManager>.Instance.SetCardPos(CardPos.Left);
            UnitySingleton<CardManager>.Instance.SwitchCardPos();
            UnitySingleton<AppManager>.Instance.UserInfoSave();
        }

        CheckCardPos();
    }

    /// <summary>
    /// Same as the left handler but for the right side: changes, swaps and saves only when the side
    /// differs.
    /// </summary>
    public void OnClickCardPosRight()
    {
        if (UnitySingleton<AppManager>.Instance.UserOption.card_pos != CardPos.Right)
        {
            UnitySingleton<AppManager>.Instance.SetCardPos(CardPos.Right);
            UnitySingleton<CardManager>.Instance.SwitchCardPos();
            UnitySingleton<AppManager>.Instance.UserInfoSave();
        }

        CheckCardPos();
    }

    /// <summary>
    /// Switches to one-card mode only when it is not already set, saves, and then repaints both
    /// mode buttons.
    /// </summary>
    public void OnClickOneCardGameMode()
    {
        if (UnitySingleton<AppManager>.Instance.UserOption.game_mode != GameMode.One)
        {
            UnitySingleton<AppManager>.Instance.SwitchGameMode(GameMode.One);
            UnitySingleton<AppManager>.Instance.UserInfoSave();
        }
        CheckGameModeSpr();
    }

    /// <summary>
    /// Switches to three-card mode only when needed, saves, and then repaints both mode buttons.
    /// </summary>
    public void OnClickThreeCardGameMode()
    {
        if (UnitySingleton<AppManager>.Instance.UserOption.game_mode != GameMode.Three)
        {
            UnitySingleton<AppManager>.Instance.SwitchGameMode(GameMode.Three);
            UnitySingleton<AppManager>.Instance.UserInfoSave();
        }
        CheckGameModeSpr();
    }

    /// <summary>
    /// Tints the selected mode as active; a game_mode value other than One or Three leaves both
    /// colors as they were.
    /// </summary>
    public void CheckGameModeSpr()
    {
        switch (UnitySingleton<AppManager>.Instance.UserOption.game_mode)
        {
            case GameMode.One:
                _oneCardGameMode.color = _soundBtnColor[0];
                _threeCardGameMode.color = _soundBtnColor[1];
                break;

            case GameMode.Three:
                _oneCardGameMode.color = _soundBtnColor[1];
                _threeCardGameMode.color = _soundBtnColor[0];
                break;
        }
    }

    /// <summary>
    /// Steps forward through a fixed ring: ENG, KOR, JPN, CHI, TAI, RUS, SPA, GER, TUR, then back
    /// to ENG. Both the saved option and the static AppManager.Language are set, so they stay in
    /// step. Nothing is saved here; OnClickClose saves.
    /// </summary>
    public void OnClickRightLanguage()
    {
        switch (UnitySingleton<AppManager>.Instance.UserOption.language)
        {
            case AppLanguage.ENG:
                UnitySingleton<AppManager>.Instance.UserOption.language = AppLanguage.KOR;
                AppManager.Language = AppLanguage.KOR;
                break;

            case AppLanguage.KOR:
                UnitySingleton<AppManager>.Instance.UserOption.language = AppLanguage.JPN;
                AppManager.Language = AppLanguage.JPN;
                break;

            case AppLanguage.JPN:
                UnitySingleton<AppManager>.Instance.UserOption.language = AppLanguage.CHI;
                AppManager.Language = AppLanguage.CHI;
                break;

            case AppLanguage.CHI:
                UnitySingleton<AppManager>.Instance.UserOption.language = AppLanguage.TAI;
                AppManager.Language = AppLanguage.TAI;
                break;

            case AppLanguage.TAI:
                UnitySingleton<AppManager>.Instance.UserOption.language = AppLanguage.RUS;
                AppManager.Language = AppLanguage.RUS;
                break;

            case AppLanguage.RUS:
                UnitySingleton<AppManager>.Instance.UserOption.language = AppLanguage.SPA;
                AppManager.Language = AppLanguage.SPA;
                break;

            case AppLanguage.SPA:
                UnitySingleton<AppManager>.Instance.UserOption.language = AppLanguage.GER;
                AppManager.Language = AppLanguage.GER;
                break;

            case AppLanguage.GER:
                UnitySingleton<AppManager>.Instance.UserOption.language = AppLanguage.TUR;
                AppManager.Language = AppLanguage.TUR;
                break;

            case AppLanguage.TUR:
                UnitySingleton<AppManager>.Instance.UserOption.language = AppLanguage.ENG;
                AppManager.Language = AppLanguage.ENG;
                break;
        }

        // After the language changes, the label and the top bar's star and coin texts are rebuilt
        // so they show the new language.
        CheckLanguageLabel();

        // Star Text
        UnitySingleton<TopUI>.Instance.InitStar();

        // Bit Text
        UnitySingleton<TopUI>.Instance.InitCoin();
    }

    /// <summary>
    /// Walks the same ring backwards, for example ENG goes to TUR and KOR goes to ENG, and then
    /// refreshes the same texts as the forward handler.
    /// </summary>
    public void OnClickLeftLanguage()
    {
        switch (UnitySingleton<AppManager>.Instance.UserOption.language)
        {
            case AppLanguage.ENG:
                UnitySingleton<AppManager>.Instance.UserOption.language = AppLanguage.TUR;
                AppManager.Language = AppLanguage.TUR;
                break;

            case AppLanguage.KOR:
                UnitySingleton<AppManager>.Instance.UserOption.language = AppLanguage.ENG;
                AppManager.Language = AppLanguage.ENG;
                break;

            case AppLanguage.JPN:
                UnitySingleton<AppManager>.Instance.UserOption.language = AppLanguage.KOR;
                AppManager.Language = AppLanguage.KOR;
                break;

            case AppLanguage.CHI:
                UnitySingleton<AppManager>.Instance.UserOption.language = AppLanguage.JPN;
                AppManager.Language = AppLanguage.JPN;
                break;

            case AppLanguage.TAI:
                UnitySingleton<AppManager>.Instance.UserOption.language = AppLanguage.CHI;
                AppManager.Language = AppLanguage.CHI;
                break;

            case AppLanguage.RUS:
                UnitySingleton<AppManager>.Instance.UserOption.language = AppLanguage.TAI;
                AppManager.Language = AppLanguage.TAI;
                break;

            case AppLanguage.SPA:
                UnitySingleton<AppManager>.Instance.UserOption.language = AppLanguage.RUS;
                AppManager.Language = AppLanguage.RUS;
                break;

            case AppLanguage.GER:
                UnitySingleton<AppManager>.Instance.UserOption.language = AppLanguage.SPA;
                AppManager.Language = AppLanguage.SPA;
                break;

            case AppLanguage.TUR:
                UnitySingleton<AppManager>.Instance.UserOption.language = AppLanguage.GER;
                AppManager.Language = AppLanguage.GER;
                break;
        }

        CheckLanguageLabel();

        // Star Text
        UnitySingleton<TopUI>.Instance.InitStar();

        // Bit Text
        UnitySingleton<TopUI>.Instance.InitCoin();
    }

    /// <summary>
    /// Saves before cancelling so option changes that were not saved yet, such as the language, are
    /// written.
    /// </summary>
    public void OnClickClose()
    {
        UnitySingleton<AppManager>.Instance.UserInfoSave();
        OnPopupCancel();
    }

    /// <summary>
    /// Sets code 1 for OnDestoryPopup, which then opens a data sync popup.
    /// </summary>
    public void OnClickSave()
    {
        OnMessageParam(UIPopupMsg.Custom, 1);
    }

    /// <summary>
    /// Opens the sync popup directly only when a sync platform is already in use and the tutorial
    /// is not running; in all other cases it opens the platform choice popup. Either popup pops
    /// itself on its first message.
    /// </summary>
    private void OpenPlatformDataSync()
    {
        if (UnitySingleton<AppManager>.Instance.IsDataSyncPlatformUsed()
            && !UnitySingleton<CardManager>.Instance._tutorialManager._isTutorialOn)
        {
            UIPopupBase uipopupBase = UIPopupBase.Push("ui_popup_datasync", true);
            uipopupBase.onPopupMessage = delegate (UIPopupBase popupBase)
            {
                UIPopupBase.Pop(popupBase);
            };
        }
        else
        {
            UIPopupBase uipopupBase = UIPopupBase.Push("ui_popup_platform", true);
            uipopupBase.onPopupMessage = delegate (UIPopupBase popupBase)
            {
                UIPopupBase.Pop(popupBase);
            };
        }
    }

    /// <summary>
    /// Counts this tap toward a daily mission through the seventh argument and saves only when the
    /// mission data reports a change, then opens the page whose address is kept by
    /// FirebaseDatabaseManager.
    /// </summary>
    public void OnClickStickyGame()
    {
        if (UnitySingleton<AppManager>.Instance.UserDailyMission.UpdateDailyMission3(0, 0, 0, 0, 0, 0, 1, 0, 0))
        {
            UnitySingleton<AppManager>.Instance.UserInfoSave();
        }
        Application.OpenURL(UnitySingleton<FirebaseDatabaseManager>.Instance._calteTecPage);
    }

    /// <summary>
    /// Marks the review as done and saves before leaving the game for the store page, so the flag
    /// is stored even if the app is then suspended.
    /// </summary>
    public void OnClickReview()
    {
        UnitySingleton<AppManager>.Instance.SetReviewCoplete();
        UnitySingleton<AppManager>.Instance.UserInfoSave();
        Application.OpenURL(UnitySingleton<AppManager>.Instance.MarketUrl);
    }

    /// <summary>
    /// Works like OnClickStickyGame but counts toward the eighth mission argument and opens a fixed
    /// fan page address.
    /// </summary>
    public void OnClickFanPage()
    {
        if (UnitySingleton<AppManager>.Instance.UserDailyMission.UpdateDailyMission3(0, 0, 0, 0, 0, 0, 0, 1, 0))
        {
            UnitySingleton<AppManager>.Instance.UserInfoSave();
        }
        Application.OpenURL("https://www.facebook.com/ExampleGameStudio/");
    }

    /// <summary>
    /// Sets code 2 for OnDestoryPopup, which then opens the privacy policy popup.
    /// </summary>
    public void OnClickDataPrivacyPolicy()
    {
        OnMessageParam(UIPopupMsg.Custom, 2);
    }

    /// <summary>
    /// Sets code 3 for OnDestoryPopup, which then opens the coupon popup.
    /// </summary>
    public void OnClickCoupon()
    {
        OnMessageParam(UIPopupMsg.Custom, 3);
    }
    
    /// <summary>
    /// Pushes the policy popup, which pops itself as soon as it sends any message.
    /// </summary>
    private void OpenDataPrivacyPolicy()
    {
        UIPopupBase uipopupBase = UIPopupBase.Push("ui_popup_datapolicy", true);
        uipopupBase.onPopupMessage = delegate (UIPopupBase popupBase)
        {
            UIPopupBase.Pop(popupBase);
        };
    }

    /// <summary>
    /// Pushes the coupon popup, which closes itself on its first message.
    /// </summary>
    private void OpenCoupon()
    {
        UIPopupBase uipopupBase = UIPopupBase.Push("ui_popup_coupon", true);
        uipopupBase.onPopupMessage = delegate (UIPopupBase popupBase)
        {
            UIPopupBase.Pop(popupBase);
        };
    }

    /// <summary>
    /// Pushes the sound settings popup, which pops itself on its first message.
    /// </summary>
    private void OpenSoundConfig()
    {
        UIPopupBase uipopupBase = UIPopupBase.Push("ui_popup_soundconfig", true);
        uipopupBase.onPopupMessage = delegate(UIPopupBase popupBase)
        {
            UIPopupBase.Pop(popupBase);
        };
    }

    public void OnClickKing()
    {
    }
}
