/*
 * Runs the in-game pause popup, whose sound and card-side buttons are coloured from the saved user
 * options. OnAwake caches the widgets and paints them, OnOpenComplete opens a banner at the botPos
 * anchor, and OnPopupTweenClose closes that banner again. Each toggle changes its option through
 * AppManager, saves and then repaints. The popup closes with param 1 on resume, 3 on retry and 2
 * on exit, and exit first asks for confirmation when a winning streak would be reset.
 */
using UnityEngine;

public class UIPopupPause : UIPopupBase
{
    StageManager _stageManager;
    Transform _bgTr;

    UISprite _bgmBtnSpr;
    UISprite _bgmSpr;

    UISprite _effectBtnSpr;
    UISprite _effectSpr;

    UISprite _voiceBtnSpr;
    UISprite _voiceSpr;

    UISprite _cardPosLeft;
    UISprite _cardPosRight;

    Transform _bannerPos;

    /// <summary>
    /// Index 0 is the on look and index 1 the off look. _soundBtnColor also colours the selected
    /// and unselected card-side buttons.
    /// </summary>
    Color[] _soundColor = { Color.white, new Color(155F / 255F, 155F / 255F, 155F / 255F, 255F / 255F) };
    Color[] _soundBtnColor = { new Color(166F / 255F, 215F / 255F, 2F / 255F, 255F / 255F), new Color(54F / 255F, 54F / 255F, 54F / 255F, 255F / 255F) };
    /// <summary>
    /// Bg sits at the origin for users with the no-ads item and 220 units higher on Y otherwise.
    /// </summary>
    Vector3[] _bgPoses = { new Vector3(0f, 0f, 0f), new Vector3(0f, 220f, 0f) };

    protected override void OnAwake()
    {
        base.OnAwake();

        if (null == _stageManager) {
            _stageManager = GameObject.Find("StageManager").GetComponent<StageManager>();
        }

        _bgTr = transform.Find("Bg");
        _bannerPos = _bgTr.Find("botPos");
        if (UnitySingleton<AppManager>.Instance.UserOption.hasNoAdsItem)
        {
            _bgTr.localPosition = _bgPoses[0];
        }
        else
        {
            _bgTr.localPosition = _bgPoses[1];
        }

        _bgmBtnSpr = transform.Find("Bg/Bgm").GetComponent<UISprite>();
        _bgmSpr = _bgmBtnSpr.transform.Find("Sprite").GetComponent<UISprite>();

        _effectBtnSpr = transform.Find("Bg/Effect").GetComponent<UISprite>();
        _effectSpr = _effectBtnSpr.transform.Find("Sprite").GetComponent<UISprite>();

        _voiceBtnSpr = transform.Find("Bg/Voice").GetComponent<UISprite>();
        _voiceSpr = _voiceBtnSpr.transform.Find("Sprite").GetComponent<UISprite>();

        _cardPosLeft = transform.Find("Bg/CardPos/Left").GetComponent<UISprite>();
        _cardPosRight = transform.Find("Bg/CardPos/Right").GetComponent<UISprite>();

        // Paints the toggles from the saved options before the popup shows.
        CheckSoundIcon();
        CheckCardPos();
    }

    protected override void OnStart()
    {
        base.OnStart();
        // Tapping outside the panel resumes, just like the resume button.
        onClickBackground = OnClickResume;
    }

    public override void OnOpenComplete()
    {
        base.OnOpenComplete();
        // botPos is converted to a screen point through the UI camera, so the banner follows the
        // Bg offset chosen in OnAwake.
        UnitySingleton<AdsManager>.Instance.OpenBanner(UICamera.mainCamera.WorldToScreenPoint(_bannerPos.position));
    }

    /// <summary>
    /// The chosen side gets colour index 0 and the other side index 1; a card_pos matching neither
    /// case leaves both unchanged.
    /// </summary>
    void CheckCardPos()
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
    /// Each sound option maps to colour index 0 when on and 1 when off. SetUserSoundVolume then
    /// applies the options, so every sound toggle reaches it through here.
    /// </summary>
    void CheckSoundIcon()
    {
        if (UnitySingleton<AppManager>.Instance.UserOption.bgm)
        {
            _bgmSpr.color = _soundColor[0];
            _bgmBtnSpr.color = _soundBtnColor[0];
        }
        else
        {
            _bgmSpr.color = _soundColor[1];
            _bgmBtnSpr.color = _soundBtnColor[1];
        }

        if (UnitySingleton<AppManager>.Instance.UserOption.effect)
        {
            _effectSpr.color = _soundColor[0];
            _effectBtnSpr.color = _soundBtnColor[0];
        }
        else
        {
            _effectSpr.color = _soundColor[1];
            _effectBtnSpr.color = _soundBtnColor[1];
        }

        if (UnitySingleton<AppManager>.Instance.UserOption.voice)
        {
            _voiceSpr.color = _soundColor[0];
            _voiceBtnSpr.color = _soundBtnColor[0];
        }
        else
        {
            _voiceSpr.color = _soundColor[1];
            _voiceBtnSpr.color = _soundBtnColor[1];
        }

        UnitySingleton<AppManager>.Instance.SetUserSoundVolume();
    }

    /// <summary>
    /// The sound toggles all follow one order: switch the option, save, then repaint.
    /// </summary>
    public void OnClickBgm()
    {
        UnitySingleton<AppManager>.Instance.SwitchBgm();
        UnitySingleton<AppManager>.Instance.UserInfoSave();
        CheckSoundIcon();
    }

    public void OnClickVoice()
    {
        UnitySingleton<AppManager>.Instance.SwitchVoice();
        UnitySingleton<AppManager>.Instance.UserInfoSave();
        CheckSoundIcon();
    }

    public void OnClickEffect()
    {
        UnitySingleton<AppManager>.Instance.SwitchEffect();
        UnitySingleton<AppManager>.Instance.UserInfoSave();
        CheckSoundIcon();
    }

    public void OnClickCardPos()
    {
        // Flips between Left and Right, and CardManager.SwitchCardPos runs only after the new
        // option is set.
        UnitySingleton<AppManager>.Instance.SetCardPos(UnitySingleton<AppManager>.Instance.UserOption.card_pos.Equals(CardPos.Left) ? CardPos.Right : CardPos.Left);
        UnitySingleton<CardManager>.Instance.SwitchCardPos();
        UnitySingleton<AppManager>.Instance.UserInfoSave();
        CheckCardPos();
    }

    public void OnClickCardPosLeft()
    {
        UnitySingleton<AppManager>.Instance.SetCardPos(CardPos.Left);
        UnitySingleton<CardManager>.Instance.SwitchCardPos();
        UnitySingleton<AppManager>.Instance.UserInfoSave();
        CheckCardPos();
    }

    public void OnClickCardPosRight()
    {
        UnitySingleton<AppManager>.Instance.SetCardPos(CardPos.Right);
        UnitySingleton<CardManager>.Instance.SwitchCardPos();
        UnitySingleton<AppManager>.Instance.UserInfoSave();
        CheckCardPos();
    }

    public override bool OnKeyBack()
    {
        OnClickResume();
        return IsKeyBackUsed;
    }

    public void OnClickResume()
    {
        // param records how the popup was left: 1 for resume, 3 for retry, 2 for exit.
        popupParam.param = 1;
        OnPopupCustom();
    }

    public void OnClickRetry()
    {
        popupParam.param = 3;
        OnPopupCustom();
    }

    public void OnClickExit()
    {
        // 연승중일때 타이틀버튼 누르면 테이터 리셋
        if (UnitySingleton<AppManager>.Instance.UserPlay.winningStreak > 0)
        {
            // With a streak above zero, leaving resets it, so the banner is hidden and a confirm
            // popup comes first. A streak of one uses the initinfo text; longer streaks use
            // initinfos, so a streak of 4 fills in exit, 4, exit.
            UnitySingleton<AdsManager>.Instance.CloseBanner();
            UIPopupBase p = UIPopupBase.Push(UIPopupPrefab.OkCancel);
            p.popupTween = UIPopupTween.Tween;
            p.PopupTitle = UnitySingleton<DataManager>.Instance.GetGameText("notice");
            if (UnitySingleton<AppManager>.Instance.UserPlay.winningStreak == 1)
                p.PopupText = string.Format(UnitySingleton<DataManager>.Instance.GetGameText("initinfo"), UnitySingleton<DataManager>.Instance.GetGameText("exit"), UnitySingleton<DataManager>.Instance.GetGameText("exit"));
            else
                p.PopupText = string.Format(UnitySingleton<DataManager>.Instance.GetGameText("initinfos"), UnitySingleton<DataManager>.Instance.GetGameText("exit"), UnitySingleton<AppManager>.Instance.UserPlay.winningStreak, UnitySingleton<DataManager>.Instance.GetGameText("exit"));
            p.onPopupMessage = delegate (UIPopupBase popupBase) {
                // Ok resets the card manager and the streak, saves, and closes with param 2, while
                // Cancel reopens the banner. The confirm popup is popped in both cases.
                if (popupBase.popupParam.msg == UIPopupMsg.Ok)
                {
                    UnitySingleton<CardManager>.Instance.CardManagerInit();
                    UnitySingleton<AppManager>.Instance.InitWinningStreak();
                    UnitySingleton<AppManager>.Instance.UserInfoSave();
                    popupParam.param = 2;
                    OnPopupCustom();
                }
                else if (popupBase.popupParam.msg == UIPopupMsg.Cancel)
                {
                    UnitySingleton<AdsManager>.Instance.OpenBanner(UICamera.mainCamera.WorldToScreenPoint(_bannerPos.position));
                }
                UIPopupBase.Pop(popupBase);
            };
        }
        else
        {
            // With no streak to lose, the card manager is reset and the popup exits at once,
            // without saving.
            UnitySingleton<CardManager>.Instance.CardManagerInit();
            popupParam.param = 2;
            OnPopupCustom();
        }
    }

    /// <summary>
    /// Every tween close hides the banner before the base close runs.
    /// </summary>
    protected override void OnPopupTweenClose(System.Action onFinish) {
        UnitySingleton<AdsManager>.Instance.CloseBanner();
        base.OnPopupTweenClose(onFinish);
    }

    public void OnClickKing()
    {
    }
}
