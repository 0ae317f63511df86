/*
 * Drives the bottom strip of the card-game screen: the in-game item buttons (hint, undo, shuffle,
 * auto-complete, how-to, new game), the match-mode hint button and the row of lobby shortcut
 * icons. BotUIInit must run once before most other members, because it finds every child by path,
 * wires click handlers that forward to CardManager or to local popup openers, fills the item
 * counters and chooses iPhone X or normal anchoring. After that, the lobby row slides up or down
 * by a fixed 240 units through one tracked coroutine, and its colors come from DataManager for the
 * current table. The new-game, retry and exit handlers reset streaks, save through AppManager and
 * move StageManager between states, at times by way of an early-result state that later calls back
 * into this class.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using ApiProtocol;

/// <summary>
/// Derives from UnitySingleton, but its Init hook is left empty; the setup work is split between
/// Start and an explicit BotUIInit call.
/// </summary>
public class BotUI : UnitySingleton<BotUI>
{
    #region # Variable
    /// <summary>
    /// Cached own transform. It also acts as BotUIInit's run-once flag, because it stays null until
    /// the first call assigns it.
    /// </summary>
    private Transform _transform;

    private StageManager _stageManager;

    /// <summary>
    /// Read-only outside this class; BotUIInit finds these children, and on the iPhone X path
    /// IphoneAnchorProc re-anchors them to the top edge of this strip.
    /// </summary>
    public Transform _winningStreakAnchor { get; private set; }
    public Transform _luckyCardAnchor { get; private set; }
    public Transform _superSaleAnchor { get; private set; }
    
    /// <summary>
    /// Child CardObjDown; on the iPhone X path its widget is anchored to the UI root instead of to
    /// this strip.
    /// </summary>
    public Transform _cardDownPosTr { get; private set; }
    public Transform _settingTr { get; private set; }

    // Item
    private readonly Color[] _btnBgColor = new Color[] {
        new Color(0.203f, 0.431f, 0.733f, 1f),
        new Color(0.067f, 0.247f, 0.427f, 1f),
        new Color(0.145f, 0.137f, 0.384f, 1f),
        new Color(0.290f, 0.282f, 0.631f, 1f),
    };

    /// <summary>
    /// Match-mode group. SwitchMatchItemIcon plays or stops its Animation, and its Hint child shows
    /// the same hint count as the regular Hint button.
    /// </summary>
    private GameObject _matchItemIcons;

    private GameObject _matchHintObj;
    private BoxCollider2D _matchHintCol;
    private UIWidget _matchHintWidget;
    private UILabel _matchHintLabel;
    private UILabel _matchHintSubject;

    /// <summary>
    /// Pop animation of the match hint button. The match hint button is set up in BotUIInit but
    /// never played here.
    /// </summary>
    private Animation _matchHintPopAni;

    private GameObject _matchHowtoObj;
    private UIWidget _matchHowtoWidget;
    private UILabel _matchHowToSubject;

    /// <summary>
    /// Regular item group. SwitchItemIcons(false), GameEndSwitchUI and SetResultUi all deactivate
    /// the same six children of it.
    /// </summary>
    private GameObject _itemIcons;
    private GameObject _autoCompleteObj;
    /// <summary>
    /// Disabled in BotUIInit and toggled only by SwitchAutoCompleteBtn, so auto-complete takes no
    /// clicks until that is called with true.
    /// </summary>
    private BoxCollider2D _autoCompleteCol;
    private UIWidget _autoCompleteWidget;
    private GameObject _howtoObj;
    private UIWidget _howtoWidget;

    private GameObject _hintObj;
    private BoxCollider2D _hintCol;
    private UIWidget _hintWidget;
    private UILabel _hintLabel;
    private UILabel _hintSubject;

    private GameObject _undoObj;
    private BoxCollider2D _undoCol;
    private UIWidget _undoWidget;
    private UILabel _undoLabel;
    private UILabel _undoSubject;

    private GameObject _shuffleObj;
    private BoxCollider2D _shuffleCol;
    private UIWidget _shuffleWidget;
    private UILabel _shuffleLabel;
    private UILabel _shuffleSubject;

    /// <summary>
    /// Per-button pop animations. The SetLerp coroutines play and then stop them, and
    /// AllItemAniProc replays all three in a loop.
    /// </summary>
    private Animation _shufflePopAni;
    private Animation _hintPopAni;
    private Animation _undoPopAni;
    private Animation _itemIconAni;
    private Animation _matchItemIconAni;

    /// <summary>
    /// The NewGame button and its Exit, Retry and NewGame children. OnClickNewGameBtn reparents the
    /// button into the in-game new-game panel, and OnClickNewGameBG moves it back under ItemIcons.
    /// </summary>
    private Animation _newGameBtnAni;
    private GameObject _newGameChildExitBtn;
    private GameObject _newGameChildRetryBtn;
    private GameObject _newGameChildNewGameBtn;
    private UISprite _newGameChildExitSpr;
    private UISprite _newGameChildRetrySpr;
    private UISprite _newGameChildNewGameSpr;
    private GameObject _newGameObj;
    private UIWidget _newGameWidget;
    private UILabel _newGameSubject;

    private UILabel _autoCompleteSubject;
    private UILabel _howToSubject;

    // LobbyIcons
    private UIWidget _lobbyIconsWidget;

    /// <summary>
    /// Lobby shortcut row. Its parent is the object that the slide coroutines move and that
    /// SetLobbyIconsAnchor re-anchors.
    /// </summary>
    private GameObject _lobbyIcons;
    private GameObject _record;
    private GameObject _mission;
    private GameObject _itemShop;
    private GameObject _deckShop;
    private GameObject _almanac;
    private GameObject _setting;

    private Transform _recordTr;
    private Transform _missionTr;
    private Transform _itemShopTr;
    private Transform _deckShopTr;
    private Transform _almanacTr;

    private UISprite _recordSpr;
    private UISprite _missionSpr;
    private UISprite _itemShopSpr;
    private UISprite _deckShopSpr;
    private UISprite _almanacSpr;
    private UISprite _settingSpr;

    private UILabel _recordLb;
    private UILabel _missionLb;
    private UILabel _itemShopLb;
    private UILabel _deckShopLb;
    private UILabel _almanacLb;
    private UILabel _settingLb;

    private UISprite _btnBgSpr;

    /// <summary>
    /// Only the y of index 1 (240) is read. It is how far each up or down move shifts the lobby
    /// row, the same 240-unit gap as between SetLobbyIconsAnchor's up and down offsets.
    /// </summary>
    private readonly Vector3[] _lobbyIconPoses = new Vector3[] {
        Vector3.zero,
        new Vector3(0f, 240f, 0f)
    };

    /// <summary>
    /// The running slide coroutine, or null when idle. DownLobbyIcon stops it before moving, while
    /// UpLobbyIcon's animated path will not start a new slide while it is set.
    /// </summary>
    private IEnumerator _lobbyIconUpDownProc;

    /// <summary>
    /// Badge sprites switched by the Check*Noti methods. OnClickMission also reads the mission
    /// badge to choose which tab opens first.
    /// </summary>
    public UISprite _missionNoti { get; private set; }
    private UISprite _cardNoti;
    private UISprite _almanacNoti;

    private AppManager _appManager;
    private CardManager _cardManager;
    /// <summary>
    /// Set as the last step of BotUIInit. Until then CheckMissionNoti returns without touching the
    /// badge.
    /// </summary>
    private bool _isInit;
    private IngameUIController _ingameUIController;
    /// <summary>
    /// Shared scratch buffer for the counter labels. Every user resets Length to 0 before
    /// formatting, so no earlier text leaks into a label.
    /// </summary>
    private StringBuilder _sb = new StringBuilder();
    /// <summary>
    /// Filled with Screen.width and Screen.height by SetAnchor.
    /// </summary>
    private Dimension screenSize = new Dimension();

    #endregion # Variable

    #region # Property
    /// <summary>
    /// World position of the deck-shop icon. It throws if read before BotUIInit has assigned
    /// _deckShop.
    /// </summary>
    public Vector3 _deckShopPos
    {
        get { return _deckShop.transform.position; }
    }

    /// <summary>
    /// True while the new-game panel is open. It depends on _ingameUIController, which Start
    /// assigns.
    /// </summary>
    public bool IsNewGameBgOn
    {
        get { return _ingameUIController._newGamePanel.activeSelf; }
    }

    #endregion # Property

    #region # Implemented
    /// <summary>
    /// Left empty. Nothing is set up when the singleton base initialises; see Start and BotUIInit.
    /// </summary>
    protected override void Init() { }

    #endregion # Implemented

    #region # Init
    private void Start()
    {
        // Found by absolute scene path. If that object is missing, Find returns null and
        // GetComponent throws here.
        _ingameUIController = GameObject.Find("UI Root/IngameUI").GetComponent<IngameUIController>();
    }

    /// <summary>
    /// Run-once setup: a second call returns at once because _transform is already set. Every child
    /// is found by a fixed path with no null checks, so renaming a child in the prefab makes this
    /// throw. The last steps fill the counters, refresh badges and start the anchor coroutine.
    /// IphoneAnchorProc reads _ingameUIController on its first frame, so on that path Start must
    /// already have run.
    /// </summary>
    public void BotUIInit()
    {
        // Guard that makes repeated calls harmless: wiring the buttons twice would add duplicate
        // click handlers.
        if (_transform != null)
            return;

        _appManager = UnitySingleton<AppManager>.Instance;
        _cardManager = UnitySingleton<CardManager>.Instance;

        _transform = transform;

        _winningStreakAnchor = _transform.Find("WinningStreakAnchor");
        _luckyCardAnchor = _transform.Find("LuckyCardAnchor");
        // StageManager is found by object name, not through a singleton. The lobby handlers and
        // the new-game/exit flows all read it.
        _stageManager = GameObject.Find("StageManager").GetComponent<StageManager>();

        _cardDownPosTr = _transform.Find("CardObjDown");

        _matchItemIcons = _transform.Find("MatchItemIcons").gameObject;
        _matchItemIconAni = _matchItemIcons.GetComponent<Animation>();

        _matchHintObj = _transform.Find("MatchItemIcons/Hint").gameObject;
        _matchHintCol = _matchHintObj.GetComponent<BoxCollider2D>();
        _matchHintWidget = _matchHintObj.GetComponent<UIWidget>();
        _matchHintPopAni = _matchHintObj.GetComponent<Animation>();

        // Each button gets two click handlers through UIButtonEvent: its action, then the shared
        // click sound.
        var be = UIButtonEvent.Get(_matchHintObj);
        be.AddClickEvent(_cardManager.ClickMatchHint);
        be.AddClickEvent(be.PlaySoundClick);
        _matchHintLabel = _matchHintObj.transform.Find("Label").GetComponent<UILabel>();
        _matchHintSubject = _matchHintObj.transform.Find("subject").GetComponent<UILabel>();

        _matchHowtoObj = _transform.Find("MatchItemIcons/HowTo").gameObject;
        _matchHowtoWidget = _matchHowtoObj.GetComponent<UIWidget>();
        _matchHowToSubject = _matchHowtoWidget.transform.Find("subject").GetComponent<UILabel>();

        _itemIcons = _transform.Find("ItemIcons").gameObject;
        _itemIconAni = _itemIcons.GetComponent<Animation>();

        _autoCompleteObj = _transform.Find("ItemIcons/AutoComplete").gameObject;
        _autoCompleteWidget = _autoCompleteObj.GetComponent<UIWidget>();
        _autoCompleteCol = _autoCompleteObj.GetComponent<BoxCollider2D>();
        // Auto-complete starts unclickable. DownLobbyIcon later keeps this widget's current alpha,
        // so the dimmed look set by SwitchAutoCompleteBtn survives recoloring.
        _autoCompleteCol.enabled = false;
        _autoCompleteSubject = _autoCompleteObj.transform.Find("subject").GetComponent<UILabel>();

        be = UIButtonEvent.Get(_autoCompleteObj);
        be.AddClickEvent(_cardManager.ClickManualAutoComplete);
        be.AddClickEvent(be.PlaySoundClick);

        _howtoObj = _transform.Find("ItemIcons/HowTo").gameObject;
        _howtoWidget = _howtoObj.GetComponent<UIWidget>();
        _howToSubject = _howtoObj.transform.Find("subject").GetComponent<UILabel>();

        be = UIButtonEvent.Get(_howtoObj);
        be.AddClickEvent(OnClickHowto);
        be.AddClickEvent(be.PlaySoundClick);

        _shuffleObj = _transform.Find("ItemIcons/Shuffle").gameObject;
        _shuffleCol = _shuffleObj.GetComponent<BoxCollider2D>();
        _shuffleWidget = _shuffleObj.GetComponent<UIWidget>();
        _shufflePopAni = _shuffleObj.GetComponent<Animation>();

        be = UIButtonEvent.Get(_shuffleObj);
        be.AddClickEvent(_cardManager.ClickShuffle);
        be.AddClickEvent(be.PlaySoundClick);
        _shuffleLabel = _shuffleObj.transform.Find("Label").GetComponent<UILabel>();
        _shuffleSubject = _shuffleObj.transform.Find("subject").GetComponent<UILabel>();

        _hintObj = _transform.Find("ItemIcons/Hint").gameObject;
        _hintCol = _hintObj.GetComponent<BoxCollider2D>();
        _hintWidget = _hintObj.GetComponent<UIWidget>();
        _hintPopAni = _hintObj.GetComponent<Animation>();

        be = UIButtonEvent.Get(_hintObj);
        be.AddClickEvent(_cardManager.ClickHint);
        be.AddClickEvent(be.PlaySoundClick);
        _hintLabel = _hintObj.transform.Find("Label").GetComponent<UILabel>();
        _hintSubject = _hintObj.transform.Find("subject").GetComponent<UILabel>();

        _undoObj = _transform.Find("ItemIcons/Undo").gameObject;
        _undoCol = _undoObj.GetComponent<BoxCollider2D>();
        _undoWidget = _undoObj.GetComponent<UIWidget>();
        _undoPopAni = _undoObj.GetComponent<Animation>();

        be = UIButtonEvent.Get(_undoObj);
        be.AddClickEvent(_cardManager.ClickUndo);
        be.AddClickEvent(be.PlaySoundClick);
        _undoLabel = _undoObj.transform.Find("Label").GetComponent<UILabel>();
        _undoSubject = _undoObj.transform.Find("subject").GetComponent<UILabel>();

        _newGameObj = _transform.Find("ItemIcons/NewGame").gameObject;
        _newGameWidget = _newGameObj.GetComponent<UIWidget>();
        _newGameBtnAni = _newGameObj.GetComponent<Animation>();
        _newGameChildExitBtn = _newGameObj.transform.Find("Exit").gameObject;
        _newGameChildRetryBtn = _newGameObj.transform.Find("Retry").gameObject;
        _newGameChildNewGameBtn = _newGameObj.transform.Find("NewGame").gameObject;
        _newGameSubject = _newGameObj.transform.Find("subject").GetComponent<UILabel>();
        _newGameChildExitSpr = _newGameChildExitBtn.GetComponent<UISprite>();
        _newGameChildRetrySpr = _newGameChildRetryBtn.GetComponent<UISprite>();
        _newGameChildNewGameSpr = _newGameChildNewGameBtn.GetComponent<UISprite>();

        be = UIButtonEvent.Get(_newGameObj);
        be.AddClickEvent(OnClickNewGameBtn);
        be.AddClickEvent(be.PlaySoundClick);

        // lobby
        _lobbyIcons = transform.Find("LobbyIcons").gameObject;
        _lobbyIconsWidget = _lobbyIcons.GetComponent<UIWidget>();

        _record = transform.Find("LobbyIcons/Record").gameObject;
        _mission = transform.Find("LobbyIcons/Mission").gameObject;
        _itemShop = transform.Find("LobbyIcons/ItemShop").gameObject;
        _deckShop = transform.Find("LobbyIcons/CardDeckShop").gameObject;
        _setting = transform.Find("LobbyIcons/Setting").gameObject;
        _almanac = transform.Find("LobbyIcons/Almanac").gameObject;

        // Background sprite behind the strip. MenuProc and SiwtchBtnBg switch it on and off, and
        // the color methods repaint it.
        _btnBgSpr = transform.Find("ButtonBg").GetComponent<UISprite>();

        // lobby data
        _recordTr = _record.transform;
        _missionTr = _mission.transform;
        _itemShopTr = _itemShop.transform;
        _deckShopTr = _deckShop.transform;
        _almanacTr = _almanac.transform;
        _settingTr = _setting.transform;

        _recordSpr = _record.GetComponent<UISprite>();
        _missionSpr = _mission.GetComponent<UISprite>();
        _itemShopSpr = _itemShop.GetComponent<UISprite>();
        _deckShopSpr = _deckShop.GetComponent<UISprite>();
        _settingSpr = _setting.GetComponent<UISprite>();
        _almanacSpr = _almanac.GetComponent<UISprite>();

        _recordLb = _recordSpr.transform.Find("Label").GetComponent<UILabel>();
        _missionLb = _missionSpr.transform.Find("Label").GetComponent<UILabel>();
        _itemShopLb = _itemShopSpr.transform.Find("Label").GetComponent<UILabel>();
        _deckShopLb = _deckShopSpr.transform.Find("Label").GetComponent<UILabel>();
        _almanacLb = _settingSpr.transform.Find("Label").GetComponent<UILabel>();
        _settingLb = _almanacSpr.transform.Find("Label").GetComponent<UILabel>();

        var e = UIButtonEvent.Get(_record);
        e.AddClickEvent(OnClickRecrod);
        e.AddClickEvent(e.PlaySoundClick);

        e = UIButtonEvent.Get(_mission);
        e.AddClickEvent(OnClickMission);
        e.AddClickEvent(e.PlaySoundClick);

        e = UIButtonEvent.Get(_itemShop);
        e.AddClickEvent(OnClickItemShop);
        e.AddClickEvent(e.PlaySoundClick);

        e = UIButtonEvent.Get(_deckShop);
        e.AddClickEvent(OnClickDeckShop);
        e.AddClickEvent(e.PlaySoundClick);

        e = UIButtonEvent.Get(_setting);
        e.AddClickEvent(OnClickConfig);
        e.AddClickEvent(e.PlaySoundClick);

        e = UIButtonEvent.Get(_almanac);
        e.AddClickEvent(OnClickAlmanac);
        e.AddClickEvent(e.PlaySoundClick);

        // Each lobby icon with a badge must have a child named noti carrying a UISprite.
        _missionNoti = _mission.transform.Find("noti").GetComponent<UISprite>();
        _cardNoti = _deckShop.transform.Find("noti").GetComponent<UISprite>();
        _almanacNoti = _almanac.transform.Find("noti").GetComponent<UISprite>();

        // init
        SetHint();
        SetUndo();
        SetShuffle();

        CheckDirection();
        // This call happens before _isInit is set below, so it returns without touching the
        // mission badge. CheckCardNoti has no such guard and does set its badge here.
        CheckMissionNoti();
        CheckCardNoti();
        // Starts the anchor coroutine last, after all widgets it re-anchors have been cached.
        SetAnchor();
        // Marks setup complete, which enables later CheckMissionNoti calls.
        _isInit = true;
    }

    private void OnClickAlmanac()
    {
        // Every lobby shortcut does nothing while StageManager._canStart is false. This popup
        // simply closes itself on any message.
        if (!_stageManager._canStart)
            return;

        var popup = UIPopupBase.Push("ui_popup_guestbook", true);
        popup.onPopupMessage = delegate (UIPopupBase popupBase)
        {
            UIPopupBase.Pop(popupBase);
        };
    }

    private void OnClickConfig()
    {
        if (!_stageManager._canStart)
            return;

        // Config is also blocked in the MENU_PURCHASE state, which no other lobby shortcut checks.
        if (_stageManager.CurrentState == GAME_STATUS.MENU_PURCHASE)
            return;

        var popup = UIPopupBase.Push("ui_popup_config", true);
        popup.onPopupMessage = delegate (UIPopupBase popupBase)
        {
            UIPopupBase.Pop(popupBase);
        };
    }

    /// <summary>
    /// Lights the mission badge when any currently shown mission is complete but its reward has not
    /// been claimed.
    /// </summary>
    public void CheckMissionNoti()
    {
        if (!_isInit)
            return;

        var noti = false;
        // Iterates by the count of missionData but reads each entry through
        // GetCurrentAppearData(i). It stops at the first complete, unclaimed mission, so an empty
        // list leaves the badge off.
        for(var i = 0; i < _appManager.UserMission.missionData.Count; i++)
        {
            var missionData = _appManager.UserMission.GetCurrentAppearData(i);
            if(!missionData.isReward && missionData.isComplete)
            {
                noti = true;
                break;
            }
        }

        _missionNoti.enabled = noti;
    }

    /// <summary>
    /// Lights the deck-shop badge when an unowned deck with one of the listed star-based cost
    /// kinds, no limit date and an unlocked state costs no more stars than the user holds. It
    /// returns -1 when no deck qualifies. Otherwise it returns the sid of one qualifying deck,
    /// chosen by comparing each deck's cost with the cost of the first qualifying deck found. Decks
    /// with any other cost kind never count.
    /// </summary>
    public int CheckCardNoti()
    {
        var noti = false;
        var shortTargetSid = -1;
        var shortTargetCost = 0;
        var decks = DataManager.Instance.GetAllCardDeckDataToList();
        for (var i = 0; i < decks.Count; i++)
        {
            // Decks the user already owns are skipped first, so only decks still to be bought are
            // checked.
            if (UnitySingleton<AppManager>.Instance.UserItem.cardOwnDeck.Contains(decks[i].sid))
                continue;

            var isNoti = false;
            switch (decks[i].costkind)
            {
                case CARD_COST_KIND.STAR:
                case CARD_COST_KIND.FREE:
                case CARD_COST_KIND.STAR_CARDCOUNT:
                case CARD_COST_KIND.STAR_STORECOUNT:
                case CARD_COST_KIND.STAR_GUESTCOUNT:
                case CARD_COST_KIND.STAR_CARDOWN:
                case CARD_COST_KIND.STAR_RIBBON_1LV_COUNT:
                case CARD_COST_KIND.STAR_RIBBON_2LV_COUNT:
                case CARD_COST_KIND.STAR_RIBBON_3LV_COUNT:
                    // Inside the switch, continue moves on to the next deck of the for loop. A
                    // deck with a limit date or one that is still locked therefore never lights
                    // the badge.
                    if (!string.IsNullOrEmpty(decks[i].limitdate))
                        continue;
                    if (!decks[i].IsUnLock())
                        continue;
                    // An equal value qualifies. For example, with 120 stars a deck costing 120
                    // counts, but one costing 150 does not.
                    if (UnitySingleton<AppManager>.Instance.UserItem.star >= decks[i].cost)
                    {
                        isNoti = true;
                    }
                    break;
            }
            
            if(isNoti)
            {
                noti = true;
                if(shortTargetSid == -1)
                {
                    shortTargetSid = decks[i].sid;
                    shortTargetCost = decks[i].cost;
                } else
                {
                    if(decks[i].cost > shortTargetCost)
                    {
                        shortTargetSid = decks[i].sid;
                    }
                }
            }
        }
        // Badge state is written even when the list of decks is empty, which turns it off.
        _cardNoti.enabled = noti;
        return shortTargetSid;
    }

    public void CheckAlmanacNoti()
    {
        // Has no init guard, so it throws if called before BotUIInit has found _almanacNoti.
        _almanacNoti.enabled = UnitySingleton<AppManager>.Instance.UserCook.IsGuestNewCollected();
    }

    /// <summary>
    /// Records the current screen size, then starts exactly one of the two anchor coroutines,
    /// chosen by AppManager's iPhone X flag.
    /// </summary>
    private void SetAnchor()
    {
        screenSize.x = Screen.width;
        screenSize.y = Screen.height;

        if (_appManager._isIphoneX)
        {
            StartCoroutine(IphoneAnchorProc());
        }
        else
        {
            StartCoroutine(NormalAnchorProc());
        }
    }

    private IEnumerator NormalAnchorProc()
    {
        // Waits one frame before positioning the winning-streak and lucky-card objects, so they
        // are placed after the first frame's layout.
        yield return null;

        UnitySingleton<UIWinningStreak>.Instance.OnWinningStreakObj();
        _ingameUIController.SetLuckyCardPos();
    }

    /// <summary>
    /// Re-anchors the strip's pieces for the iPhone X layout. In NGUI, Anchor.Set(target, relative,
    /// absolute) ties an edge to the point at fraction relative of the target (0 = left or bottom,
    /// 1 = right or top), plus absolute pixels. For example, leftAnchor set to (root, 0, 748) puts
    /// the left edge 748 pixels right of the root's left edge. Each group ends with
    /// ResetAndUpdateAnchors so the new anchors apply at once.
    /// </summary>
    private IEnumerator IphoneAnchorProc()
    {
        var wg = _cardDownPosTr.GetComponent<UIWidget>();
        wg.leftAnchor.Set(_ingameUIController._uiRootTr, 0f, 748f);
        wg.rightAnchor.Set(_ingameUIController._uiRootTr, 1f, -752f);
        wg.bottomAnchor.Set(_ingameUIController._uiRootTr, 0f, -98f);
        wg.topAnchor.Set(_ingameUIController._uiRootTr, 0f, -3f);
        wg.ResetAndUpdateAnchors();

        // The card-down anchor is applied one frame before the panel, background and buttons are
        // re-anchored.
        yield return null;

        var panel = transform.GetComponent<UIPanel>();
        panel.leftAnchor.Set(_ingameUIController._uiRootTr, 0f, -440f);
        panel.rightAnchor.Set(_ingameUIController._uiRootTr, 1f, 440f);
        panel.bottomAnchor.Set(_ingameUIController._uiRootTr, 0f, 79f);
        panel.topAnchor.Set(_ingameUIController._uiRootTr, 0f, 187f);
        panel.ResetAndUpdateAnchors();

        _btnBgSpr.leftAnchor.Set(_ingameUIController._uiRootTr, 0f, -440f);
        _btnBgSpr.rightAnchor.Set(_ingameUIController._uiRootTr, 1f, 440f);
        _btnBgSpr.bottomAnchor.Set(_ingameUIController._uiRootTr, 0f, -140f);
        _btnBgSpr.topAnchor.Set(_ingameUIController._uiRootTr, 0f, 189f);
        _btnBgSpr.ResetAndUpdateAnchors();

        // Only the clip region's center y and height are replaced; its x and width stay as they
        // were.
        panel.baseClipRegion = new Vector4(panel.baseClipRegion.x, -108.5f, panel.baseClipRegion.z, 208f);

        // Same offsets as SetLobbyIconsAnchor's iPhone X up position, so the row starts in the
        // raised state.
        _lobbyIconsWidget.bottomAnchor.Set(_transform, 0f, 99f);
        _lobbyIconsWidget.topAnchor.Set(_transform, 0f, 199f);
        _lobbyIconsWidget.ResetAndUpdateAnchors();

        // Every item and match button is given the same band of this strip, from 124 to 200 above
        // its bottom edge, which is 76 units tall.
        _shuffleWidget.bottomAnchor.Set(_transform, 0f, 124f);
        _shuffleWidget.topAnchor.Set(_transform, 0f, 200f);
        _shuffleWidget.ResetAndUpdateAnchors();
        _undoWidget.bottomAnchor.Set(_transform, 0f, 124f);
        _undoWidget.topAnchor.Set(_transform, 0f, 200f);
        _undoWidget.ResetAndUpdateAnchors();
        _hintWidget.bottomAnchor.Set(_transform, 0f, 124f);
        _hintWidget.topAnchor.Set(_transform, 0f, 200f);
        _hintWidget.ResetAndUpdateAnchors();
        _autoCompleteWidget.bottomAnchor.Set(_transform, 0f, 124f);
        _autoCompleteWidget.topAnchor.Set(_transform, 0f, 200f);
        _autoCompleteWidget.ResetAndUpdateAnchors();
        _howtoWidget.bottomAnchor.Set(_transform, 0f, 124f);
        _howtoWidget.topAnchor.Set(_transform, 0f, 200f);
        _howtoWidget.ResetAndUpdateAnchors();
        _newGameWidget.bottomAnchor.Set(_transform, 0f, 124f);
        _newGameWidget.topAnchor.Set(_transform, 0f, 200f);
        _newGameWidget.ResetAndUpdateAnchors();

        _matchHintWidget.bottomAnchor.Set(_transform, 0f, 124f);
        _matchHintWidget.topAnchor.Set(_transform, 0f, 200f);
        _matchHintWidget.ResetAndUpdateAnchors();
        _matchHowtoWidget.bottomAnchor.Set(_transform, 0f, 124f);
        _matchHowtoWidget.topAnchor.Set(_transform, 0f, 200f);
        _matchHowtoWidget.ResetAndUpdateAnchors();

        // The winning-streak and lucky-card anchors hang from the top edge of the strip (relative
        // 1). Each one is then handed to its owner, which repositions from it.
        wg = _winningStreakAnchor.GetComponent<UIWidget>();
        wg.bottomAnchor.Set(_transform, 1f, -19f);
        wg.topAnchor.Set(_transform, 1f, 81f);
        wg.ResetAndUpdateAnchors();
        UnitySingleton<UIWinningStreak>.Instance.OnWinningStreakObj();

        wg = _luckyCardAnchor.GetComponent<UIWidget>();
        wg.bottomAnchor.Set(_transform, 1f, 15f);
        wg.topAnchor.Set(_transform, 1f, 115f);
        wg.ResetAndUpdateAnchors();
        _ingameUIController.SetLuckyCardPos();
    }

    public void CheckDirection()
    {
    }
    #endregion # Init

    #region # Proc
    /// <summary>
    /// true slides the lobby row up and shows the background sprite; false slides it down and hides
    /// the background. Both slides are animated at speed 3.
    /// </summary>
    public void MenuProc(bool value)
    {
        if (value)
        {
            UpLobbyIcon(false, 3f);

            _btnBgSpr.enabled = value;
        }
        else
        {
            DownLobbyIcon(false, 3f);
            _btnBgSpr.enabled = value;
        }
    }

    /// <summary>
    /// Paints the strip background for the current table and theme, then gives all six lobby icons
    /// and labels the table's LOBBYICON and LOBBYLABEL colors. For ALICE and OZ, a ThemeID other
    /// than 0, 1000 or 2000 leaves the background color as it was.
    /// </summary>
    public void SwitchBtnBgColor()
    {
        switch ((TABLE_KIND) _appManager.UserItem.currentTable)
        {
            case TABLE_KIND.ALICE:
                switch (_appManager.ThemeID)
                {
                    // ALICE with theme 0 uses a fixed color in place of a table lookup, while OZ
                    // with theme 0 uses the table's BOT color.
                    case 0:
                        _btnBgSpr.color = new Color(0.305f, 0.294f, 0.654f, 1f);
                        break;
                    case 1000:
                    case 2000:
                        _btnBgSpr.color = DataManager.Instance.GetTableColor((TABLE_KIND) _appManager.UserItem.currentTable, TABLE_COLOR.TABLE);
                        break;
                }
                break;
            case TABLE_KIND.OZ:
                switch (_appManager.ThemeID)
                {
                    case 0:
                        _btnBgSpr.color = DataManager.Instance.GetTableColor((TABLE_KIND)_appManager.UserItem.currentTable, TABLE_COLOR.BOT);
                        break;
                    case 1000:
                    case 2000:
                        _btnBgSpr.color = DataManager.Instance.GetTableColor((TABLE_KIND)_appManager.UserItem.currentTable, TABLE_COLOR.TABLE);
                        break;
                }
                break;
            default:
                _btnBgSpr.color = DataManager.Instance.GetTableColor((TABLE_KIND) _appManager.UserItem.currentTable, TABLE_COLOR.TABLE);
                break;
        }

        var col = DataManager.Instance.GetTableColor((TABLE_KIND) _appManager.UserItem.currentTable, TABLE_COLOR.LOBBYICON);
        _recordSpr.color = col;
        _missionSpr.color = col;
        _itemShopSpr.color = col;
        _deckShopSpr.color = col;
        _almanacSpr.color = col;
        _settingSpr.color = col;

        col = DataManager.Instance.GetTableColor((TABLE_KIND) _appManager.UserItem.currentTable, TABLE_COLOR.LOBBYLABEL);
        _recordLb.color = col;
        _missionLb.color = col;
        _itemShopLb.color = col;
        _deckShopLb.color = col;
        _almanacLb.color = col;
        _settingLb.color = col;
    }
    /// <summary>
    /// Switches the strip to its in-game colors and lowers the lobby row by 240 units. now=false
    /// animates at the given speed. now=true jumps at once, or one frame later when delay is true.
    /// Moves are relative to the row's current position, so each call must pair with an earlier up
    /// move.
    /// </summary>
    public void DownLobbyIcon(bool now, float speed, bool delay = false)
    {
        // The auto-complete widget keeps its current alpha, such as the 0.3 set by
        // SwitchAutoCompleteBtn(false), while every other item widget gets the ITEM color with its
        // alpha included.
        var alpha = _autoCompleteWidget.alpha;
        var col = DataManager.Instance.GetTableColor((TABLE_KIND) _appManager.UserItem.currentTable, TABLE_COLOR.ITEM);
        col.a = alpha;
        _autoCompleteWidget.color = col;
        col = DataManager.Instance.GetTableColor((TABLE_KIND) _appManager.UserItem.currentTable, TABLE_COLOR.ITEM);
        _howtoWidget.color = col;
        _shuffleWidget.color = col;
        _undoWidget.color = col;
        _hintWidget.color = col;
        _newGameWidget.color = col;

        _matchHowtoWidget.color = col;
        _matchHintWidget.color = col;

        _shuffleSubject.color = col;
        _undoSubject.color = col;
        _hintSubject.color = col;
        _matchHintSubject.color = col;
        _newGameSubject.color = col;
        _autoCompleteSubject.color = col;
        _howToSubject.color = col;
        _matchHowToSubject.color = col;

        // BOT color drives the counter label outlines and the background sprite. UpLobbyIcon later
        // restores the background color through SwitchBtnBgColor.
        col = DataManager.Instance.GetTableColor((TABLE_KIND) _appManager.UserItem.currentTable, TABLE_COLOR.BOT);
        _shuffleLabel.effectColor = col;
        _undoLabel.effectColor = col;
        _hintLabel.effectColor = col;
        _matchHintLabel.effectColor = col;

        _btnBgSpr.color = col;

        if (now)
        {
            // Any running slide is stopped first. A slide cut off partway stays at its partial
            // offset, and this move subtracts 240 from that offset.
            if (_lobbyIconUpDownProc != null)
            {
                StopCoroutine(_lobbyIconUpDownProc);
                _lobbyIconUpDownProc = null;
            }
            if (delay)
            {
                // The delayed jump is not stored in _lobbyIconUpDownProc, so a later Up or Down
                // call cannot cancel it.
                StartCoroutine(DownLobbyIconDelayProc());
            } else
            {
                // Instant move: shift y by 240 and set the matching lobby anchors in the same
                // frame.
                var pos = _lobbyIcons.transform.localPosition;
                pos.y -= _lobbyIconPoses[1].y;
                _lobbyIcons.transform.localPosition = pos;
                SetLobbyIconsAnchor(false);
            }
            
        }
        else
        {
            if (_lobbyIconUpDownProc != null)
            {
                StopCoroutine(_lobbyIconUpDownProc);
                _lobbyIconUpDownProc = null;
            }
            // Stored so that a later DownLobbyIcon call can stop it and UpLobbyIcon's animated
            // path can see it is running.
            _lobbyIconUpDownProc = DownLobbyIconProc(speed);
            StartCoroutine(_lobbyIconUpDownProc);
        }
    }

    private IEnumerator DownLobbyIconDelayProc()
    {
        yield return null;

        // Same instant move as DownLobbyIcon's no-delay branch, taken one frame later.
        var pos = _lobbyIcons.transform.localPosition;
        pos.y -= _lobbyIconPoses[1].y;
        _lobbyIcons.transform.localPosition = pos;
        SetLobbyIconsAnchor(false);
    }

    /// <summary>
    /// Slides the row down by 240 units. At speed 3 and 60 fps, fs rises by about 0.0167 × 3 = 0.05
    /// per frame, so the slide takes about 20 frames, roughly a third of a second.
    /// </summary>
    private IEnumerator DownLobbyIconProc(float speed)
    {
        var start = _lobbyIcons.transform.localPosition;
        var end = start;
        end.y -= _lobbyIconPoses[1].y;

        var fs = 0f;
        while (fs < 1f)
        {
            fs += Time.smoothDeltaTime * speed;
            // Vector3.Lerp clamps fs to 1, so the last step cannot overshoot even when fs passes
            // 1.
            _lobbyIcons.transform.localPosition = Vector3.Lerp(start, end, fs);
            yield return null;
        }

        // Snaps to the exact end, sets the down anchors, and clears the tracker so new slides may
        // start.
        _lobbyIcons.transform.localPosition = end;
        SetLobbyIconsAnchor(false);
        _lobbyIconUpDownProc = null;
    }

    /// <summary>
    /// Restores the lobby colors, then raises the row by 240 units, either at once (now) or
    /// animated at the given speed.
    /// </summary>
    public void UpLobbyIcon(bool now, float speed)
    {
        SwitchBtnBgColor();

        if (now)
        {
            var pos = _lobbyIcons.transform.localPosition;
            pos.y += _lobbyIconPoses[1].y;
            _lobbyIcons.transform.localPosition = pos;
            SetLobbyIconsAnchor(true);
        }
        else
        {
            // The animated raise is ignored while any slide is running. Unlike DownLobbyIcon, it
            // never stops one.
            if (_lobbyIconUpDownProc == null)
            {
                _lobbyIconUpDownProc = UpLobbyIconProc(speed);
                StartCoroutine(_lobbyIconUpDownProc);
            }
        }
    }

    private IEnumerator UpLobbyIconProc(float speed)
    {
        // Mirror of DownLobbyIconProc, adding 240 to y instead of subtracting it. It ends by
        // setting the up anchors and clearing the tracker.
        var start = _lobbyIcons.transform.localPosition;
        var end = start;
        end.y += _lobbyIconPoses[1].y;
        var fs = 0f;
        while (fs < 1f)
        {
            fs += Time.smoothDeltaTime * speed;
            _lobbyIcons.transform.localPosition = Vector3.Lerp(start, end, fs);
            yield return null;
        }

        _lobbyIcons.transform.localPosition = end;
        SetLobbyIconsAnchor(true);
        _lobbyIconUpDownProc = null;
    }

    /// <summary>
    /// Asks whether to switch between the one and three game modes. It does nothing while cards are
    /// moving, after the game is cleared or during the tutorial.
    /// </summary>
    public void SetGameModeInfo()
    {
        if (_cardManager._isCardProcessing)
            return;
        if (_cardManager._gameClear)
            return;
        if (_cardManager._tutorialManager._isTutorialOn)
            return;

        // The number shown in the text is the mode being switched to: One shows "3" and Three
        // shows "1". Any other mode leaves the string empty.
        var modeStr = string.Empty;
        switch (UnitySingleton<AppManager>.Instance.UserOption.game_mode)
        {
            case GameMode.One:
                modeStr = "3";
                break;
            case GameMode.Three:
                modeStr = "1";
                break;
        }

        var popup = UIPopupBase.Push(UIPopupPrefab.OkCancel);
        popup.popupTween = UIPopupTween.Tween;
        popup.PopupTitle = DataManager.Instance.GetGameText("notice");
        popup.PopupText = string.Format(DataManager.Instance.GetGameText("gamemodechange"), modeStr);
        popup.onPopupMessage = delegate (UIPopupBase popupBase)
        {
            // Only OK flips the mode. It then saves, stops the ads balloon, resets the combo and
            // restarts the card layout, so the current deal is discarded.
            if (popupBase.popupParam.msg == UIPopupMsg.Ok)
            {
                switch (UnitySingleton<AppManager>.Instance.UserOption.game_mode)
                {
                    case GameMode.One:
                        UnitySingleton<AppManager>.Instance.SwitchGameMode(GameMode.Three);
                        break;
                    case GameMode.Three:
                        UnitySingleton<AppManager>.Instance.SwitchGameMode(GameMode.One);
                        break;
                }
                UnitySingleton<AppManager>.Instance.UserInfoSave();
                _stageManager._adsBalloon.Stop();
                _stageManager.InitCombo(true);
                _cardManager.ReStart();
            }
            else
            {
                if (popupBase.popupParam.msg == UIPopupMsg.Cancel)
                {
                }
            }

            // The popup closes after either answer, once any mode change has been applied.
            UIPopupBase.Pop(popupBase);
        };
    }

    public void SwitchBotBtns(bool value)
    {
        if (value)
        {
            // Only true does anything: it slides the lobby row up. false leaves the strip
            // unchanged.
            UpLobbyIcon(false, 3f);
        }
        else
        {
        }
    }

    /// <summary>
    /// false stops the item animation and deactivates all six item buttons. true refreshes the
    /// hint, undo and shuffle counters and plays the item animation, but does not call SetActive on
    /// the buttons itself.
    /// </summary>
    public void SwitchItemIcons(bool value)
    {
        if (!value)
        {
            if (_itemIconAni.isPlaying)
            {
                _itemIconAni.Stop();
            }
            _undoObj.SetActive(value);
            _shuffleObj.SetActive(value);
            _hintObj.SetActive(value);
            _newGameObj.SetActive(value);
            _howtoObj.SetActive(value);
            _autoCompleteObj.SetActive(value);
        }
        else
        {
            SetUndo();
            SetShuffle();
            SetHint();
            _itemIconAni.Play();
        }
    }

    public void SwitchMatchItemIcon(bool value)
    {
        // false deactivates the Hint child and then the whole match group. true reactivates only
        // the group, then refreshes the hint count, restores full alpha and plays the group
        // animation.
        if (!value)
        {
            if (_matchItemIconAni.isPlaying)
            {
                _matchItemIconAni.Stop();
            }

            _matchHintObj.SetActive(value);
            _matchItemIcons.SetActive(value);
        }
        else
        {
            _matchItemIcons.SetActive(value);
            SetMatchHint();
            MatchHintIconAlpha(true);
            _matchItemIconAni.Play();
        }
    }

    public void GameEndSwitchUI()
    {
        // Same hiding as SwitchItemIcons(false).
        if (_itemIconAni.isPlaying)
        {
            _itemIconAni.Stop();
        }
        _undoObj.SetActive(false);
        _shuffleObj.SetActive(false);
        _hintObj.SetActive(false);
        _newGameObj.SetActive(false);
        _howtoObj.SetActive(false);
        _autoCompleteObj.SetActive(false);
    }

    public void SiwtchBtnBg(bool value)
    {
        _btnBgSpr.enabled = value;
    }

    /// <summary>
    /// Hides the item buttons as GameEndSwitchUI does, then also switches TopUI to its result
    /// layout with false.
    /// </summary>
    public void SetResultUi()
    {
        if (_itemIconAni.isPlaying)
        {
            _itemIconAni.Stop();
        }
        _undoObj.SetActive(false);
        _shuffleObj.SetActive(false);
        _hintObj.SetActive(false);
        _newGameObj.SetActive(false);
        _howtoObj.SetActive(false);
        _autoCompleteObj.SetActive(false);
        UnitySingleton<TopUI>.Instance.SetResultUI(false);
    }

    public void CheckGameModeSpr()
    {
    }
    #endregion # Proc

    #region # Item

    /// <summary>
    /// Safe to call before BotUIInit, because the null label makes it return. The count uses the
    /// "#,##0" format, so 12345 shows as "12,345" under a culture that groups digits with commas.
    /// </summary>
    public void SetHint()
    {
        if (_hintLabel == null)
            return;
        _sb.Length = 0;
        _sb.AppendFormat("{0:#,##0}", UnitySingleton<AppManager>.Instance.UserItem.hint);
        _hintLabel.text = _sb.ToString();
    }

    /// <summary>
    /// Shows the same AppManager hint count as SetHint, on the match-mode label.
    /// </summary>
    public void SetMatchHint()
    {
        if (_matchHintLabel == null)
            return;

        _sb.Length = 0;
        _sb.AppendFormat("{0:#,##0}", UnitySingleton<AppManager>.Instance.UserItem.hint);
        _matchHintLabel.text = _sb.ToString();
    }

    /// <summary>
    /// Item kinds other than HINT, UNDO and SHUFFLE play nothing.
    /// </summary>
    public void PlayIconAni(ITEM_KIND kind)
    {
        switch (kind)
        {
            case ITEM_KIND.HINT:
                _hintPopAni.Play();
                break;
            case ITEM_KIND.UNDO:
                _undoPopAni.Play();
                break;
            case ITEM_KIND.SHUFFLE:
                _shufflePopAni.Play();
                break;
        }
    }

    /// <summary>
    /// The caller passes the old count; the new one is read from AppManager when the coroutine
    /// starts, so the item total must already be updated. Several calls overlap and all write to
    /// the same label.
    /// </summary>
    public void SetLerpHint(int preCount)
    {
        StartCoroutine(SetLerpHintProc(preCount));
    }

    /// <summary>
    /// Counts the label from preCount up or down to the current hint total over about one second,
    /// since fs grows by real frame time, while the pop animation plays.
    /// </summary>
    private IEnumerator SetLerpHintProc(int preCount)
    {
        var end = UnitySingleton<AppManager>.Instance.UserItem.hint;
        var fs = 0f;

        _hintPopAni.Play();

        while (fs < 1f)
        {
            fs += Time.deltaTime;
            // Mathf.Lerp yields a float that the format rounds to a whole number. For example,
            // from 5 to 8 at fs 0.3 the value is 5.9, which shows as "6".
            _hintLabel.text = string.Format("{0:#,##0}", Mathf.Lerp(preCount, end, fs));
            yield return null;
        }

        _hintLabel.text = string.Format("{0:#,##0}", end);

        // Stopping the pop animation partway leaves whatever scale it had reached, so the scale is
        // set back to 1.
        _hintPopAni.Stop();
        _hintObj.transform.localScale = Vector3.one;
    }

    public void SetUndo()
    {
        if (_undoLabel == null)
            return;

        _sb.Length = 0;
        _sb.AppendFormat("{0:#,##0}", UnitySingleton<AppManager>.Instance.UserItem.undo);
        _undoLabel.text = _sb.ToString();
    }

    public void SetLerpUndo(int preCount)
    {
        StartCoroutine(SetLerpUndoProc(preCount));
    }

    /// <summary>
    /// Same counting scheme as SetLerpHintProc, using the undo total and the undo button.
    /// </summary>
    private IEnumerator SetLerpUndoProc(int preCount)
    {
        var end = UnitySingleton<AppManager>.Instance.UserItem.undo;
        var fs = 0f;

        _undoPopAni.Play();

        while (fs < 1f)
        {
            fs += Time.deltaTime;
            _undoLabel.text = string.Format("{0:#,##0}", Mathf.Lerp(preCount, end, fs));
            yield return null;
        }

        _undoLabel.text = string.Format("{0:#,##0}", end);

        _undoPopAni.Stop();
        _undoObj.transform.localScale = Vector3.one;
    }

    public void SetShuffle()
    {
        if (_shuffleLabel == null)
            return;

        _sb.Length = 0;
        _sb.AppendFormat("{0:#,##0}", UnitySingleton<AppManager>.Instance.UserItem.shuffle);
        _shuffleLabel.text = _sb.ToString();
    }

    public void SetLerpShuffle(int preCount)
    {
        StartCoroutine(SetLerpShuffleProc(preCount));
    }

    /// <summary>
    /// Same counting scheme as SetLerpHintProc, using the shuffle total and the shuffle button.
    /// </summary>
    private IEnumerator SetLerpShuffleProc(int preCount)
    {
        var end = UnitySingleton<AppManager>.Instance.UserItem.shuffle;
        _shufflePopAni.Play();

        var fs = 0f;
        while (fs < 1f)
        {
            fs += Time.deltaTime;
            _shuffleLabel.text = string.Format("{0:#,##0}", Mathf.Lerp(preCount, end, fs));
            yield return null;
        }

        _shuffleLabel.text = string.Format("{0:#,##0}", end);

        _shufflePopAni.Stop();
        _shuffleObj.transform.localScale = Vector3.one;
    }

    /// <summary>
    /// Keeps AllItemAniProc looping while true. AllItemAni(false) ends the loop at its next check.
    /// </summary>
    private bool _isAllItemAniPlay;

    /// <summary>
    /// Each true call starts another loop, so two true calls in a row run two loops together until
    /// false is set.
    /// </summary>
    public void AllItemAni(bool value)
    {
        _isAllItemAniPlay = value;
        if (_isAllItemAniPlay)
            StartCoroutine(AllItemAniProc());
    }

    IEnumerator AllItemAniProc()
    {
        while (_isAllItemAniPlay)
        {
            _shufflePopAni.Play();
            _hintPopAni.Play();
            _undoPopAni.Play();

            // The shuffle animation sets the pace: all three pops restart only after it finishes,
            // plus one more frame.
            while (_shufflePopAni.isPlaying)
                yield return null;

            yield return null;
        }
    }

    /// <summary>
    /// Enabled means full alpha and a live collider. Disabled means alpha 0.3 and no collider, so
    /// NGUI delivers no clicks to the button.
    /// </summary>
    public void SwitchAutoCompleteBtn(bool value)
    {
        if (value)
        {
            _autoCompleteWidget.alpha = 1f;
            _autoCompleteCol.enabled = true;
        }
        else
        {
            _autoCompleteWidget.alpha = 0.3f;
            _autoCompleteCol.enabled = false;
        }
    }

    #endregion # Item

    #region # OnClick
    /// <summary>
    /// Closes the new-game menu. The button goes back under ItemIcons, the panel is hidden, the
    /// three child buttons are made transparent and deactivated, and the ad banner is closed.
    /// </summary>
    public void OnClickNewGameBG()
    {
        _newGameObj.transform.parent = _itemIcons.transform;
        // After reparenting, NGUI must be told the parent changed so the widgets find their new
        // panel.
        NGUITools.MarkParentAsChanged(_itemIcons);
        _ingameUIController._newGamePanel.SetActive(false);
        _newGameChildExitSpr.alpha = 0f;
        _newGameChildRetrySpr.alpha = 0f;
        _newGameChildNewGameSpr.alpha = 0f;
        _newGameChildExitBtn.SetActive(false);
        _newGameChildNewGameBtn.SetActive(false);
        _newGameChildRetryBtn.SetActive(false);
        UnitySingleton<AdsManager>.Instance.CloseBanner();
    }

    /// <summary>
    /// Toggles the new-game menu. It is ignored while cards are moving or during the tutorial, and
    /// it closes the menu when the panel is already open.
    /// </summary>
    public void OnClickNewGameBtn()
    {
        if (_cardManager._isCardProcessing)
            return;
        if (_cardManager._tutorialManager._isTutorialOn)
            return;

        if (_ingameUIController._newGamePanel.activeSelf)
        {
            OnClickNewGameBG();
        }
        else
        {
            UnitySingleton<AdsManager>.Instance.OpenBanner(Vector3.zero);
            _ingameUIController._newGamePanel.SetActive(true);
            // Moving the button under the new-game panel makes it render with that panel while the
            // menu is open. OnClickNewGameBG reverses this.
            _newGameObj.transform.parent = _ingameUIController._newGamePanel.transform;
            NGUITools.MarkParentAsChanged(_ingameUIController._newGamePanel);
            _newGameChildExitBtn.SetActive(true);
            _newGameChildNewGameBtn.SetActive(true);
            _newGameChildRetryBtn.SetActive(true);
            _newGameBtnAni.Play();
        }
    }

    /// <summary>
    /// Restarts the same deal. It stops the ads balloon, hides the winning streak, records the
    /// elapsed play time with false, saves, retries the cards, sets the CARDMOVING state, resets
    /// the combo and closes the new-game menu.
    /// </summary>
    public void OnClickRetry()
    {
        _stageManager._adsBalloon.Stop();
        UnitySingleton<UIWinningStreak>.Instance.OffWinningStreakObj(false);
        UnitySingleton<AppManager>.Instance.SetGameRecord((int) _stageManager._gameTime, false);
        UnitySingleton<AppManager>.Instance.UserInfoSave();

        _cardManager.ReTry();
        _stageManager.SetGameStatus(GAME_STATUS.CARDMOVING);
        _stageManager.InitCombo(true);

        OnClickNewGameBG();
    }

    /// <summary>
    /// Leaves the current game for the lobby. With a winning streak above 0, it first asks for
    /// confirmation, because exiting resets the streak. Without a streak, it acts at once with the
    /// same two outcomes.
    /// </summary>
    public void OnClickExit()
    {
        if (UnitySingleton<AppManager>.Instance.UserPlay.winningStreak > 0)
        {
            UnitySingleton<AdsManager>.Instance.CloseBanner();
            var popup = UIPopupBase.Push(UIPopupPrefab.OkCancel);
            popup.popupTween = UIPopupTween.Tween;
            popup.PopupTitle = DataManager.Instance.GetGameText("notice");

            // A streak of exactly 1 uses the initinfo text, with the word for exit in two slots.
            // Longer streaks use initinfos, with the streak count placed between the two.
            if (UnitySingleton<AppManager>.Instance.UserPlay.winningStreak == 1)
            {
                popup.PopupText = string.Format(DataManager.Instance.GetGameText("initinfo"), DataManager.Instance.GetGameText("exit"), DataManager.Instance.GetGameText("exit"));
            }
            else
            {
                popup.PopupText = string.Format(DataManager.Instance.GetGameText("initinfos"), DataManager.Instance.GetGameText("exit"), UnitySingleton<AppManager>.Instance.UserPlay.winningStreak, DataManager.Instance.GetGameText("exit"));
            }

            popup.onPopupMessage = delegate (UIPopupBase popupBase)
            {
                // The popup is removed before acting on the answer, so the exit flow runs with the
                // popup already gone.
                UIPopupBase.Pop(popupBase);

                if (popupBase.popupParam.msg == UIPopupMsg.Ok)
                {
                    _stageManager._adsBalloon.Stop();
                    _cardManager.SwitchKSpr(false, true);
                    // When the stage coin count is above 0 and a next restaurant exists, the exit
                    // goes through the early-result state. Otherwise it goes straight to
                    // ExitOnBotUI.
                    if (_stageManager._coin > 0 && UICookingTower.Instance.IsExistNextRestaurant)
                    {
                        UnitySingleton<UIWinningStreak>.Instance.OffWinningStreakObj(false);
                        _cardManager.CardManagerInit();
                        UnitySingleton<AppManager>.Instance.InitWinningStreak();
                        UnitySingleton<AppManager>.Instance.UserInfoSave();

                        OnClickNewGameBG();
                        _stageManager.InitCombo(true);
                        // Registers ExitOnBotUI as StageManager's early-result callback before
                        // switching to EALRYRESULT. When it runs depends on StageManager.
                        _stageManager.SetEalryAction((value) => ExitOnBotUI(value));
                        _stageManager.SetGameStatus(GAME_STATUS.EALRYRESULT);
                    }
                    else
                    {
                        UnitySingleton<UIWinningStreak>.Instance.OffWinningStreakObj(false);
                        _cardManager.CardManagerInit();
                        UnitySingleton<AppManager>.Instance.InitWinningStreak();
                        UnitySingleton<AppManager>.Instance.UserInfoSave();

                        _stageManager.InitCombo(true);
                        OnClickNewGameBG();
                        ExitOnBotUI(true);
                    }
                }
                else
                {
                    if (popupBase.popupParam.msg == UIPopupMsg.Cancel)
                    {
                        // Cancel reopens the banner that was closed before the popup was shown.
                        UnitySingleton<AdsManager>.Instance.OpenBanner(Vector3.zero);
                    }
                }
            };
        }
        else
        {
            // No-streak path: it repeats the confirmed branch without a popup, except that
            // OnClickNewGameBG runs before the resets in the direct case.
            _stageManager._adsBalloon.Stop();
            _cardManager.SwitchKSpr(false, true);
            if (_stageManager._coin > 0 && UICookingTower.Instance.IsExistNextRestaurant)
            {
                UnitySingleton<UIWinningStreak>.Instance.OffWinningStreakObj(false);
                _cardManager.CardManagerInit();
                UnitySingleton<AppManager>.Instance.InitWinningStreak();
                UnitySingleton<AppManager>.Instance.UserInfoSave();

                OnClickNewGameBG();
                _stageManager.InitCombo(true);
                _stageManager.SetEalryAction((value) => ExitOnBotUI(value));
                _stageManager.SetGameStatus(GAME_STATUS.EALRYRESULT);
            }
            else
            {
                OnClickNewGameBG();
                UnitySingleton<UIWinningStreak>.Instance.OffWinningStreakObj(false);
                _cardManager.CardManagerInit();
                UnitySingleton<AppManager>.Instance.InitWinningStreak();
                UnitySingleton<AppManager>.Instance.UserInfoSave();

                _stageManager.InitCombo(true);
                ExitOnBotUI(true);
                
            }

        }
    }

    /// <summary>
    /// Starts a fresh deal. The flow matches OnClickExit, with a confirmation when a winning streak
    /// would be reset, and the early-result branch hands NewGameOnBotUI to StageManager.
    /// </summary>
    public void OnClickNewGame()
    {
        if (UnitySingleton<AppManager>.Instance.UserPlay.winningStreak > 0)
        {
            UnitySingleton<AdsManager>.Instance.CloseBanner();
            var popup = UIPopupBase.Push(UIPopupPrefab.OkCancel);
            popup.popupTween = UIPopupTween.Tween;
            popup.PopupTitle = DataManager.Instance.GetGameText("notice");

            if (UnitySingleton<AppManager>.Instance.UserPlay.winningStreak == 1)
            {
                popup.PopupText = string.Format(DataManager.Instance.GetGameText("initinfo"), DataManager.Instance.GetGameText("newgame"), DataManager.Instance.GetGameText("newgame"));
            }
            else
            {
                popup.PopupText = string.Format(DataManager.Instance.GetGameText("initinfos"), DataManager.Instance.GetGameText("newgame"), UnitySingleton<AppManager>.Instance.UserPlay.winningStreak, DataManager.Instance.GetGameText("newgame"));
            }

            popup.onPopupMessage = delegate (UIPopupBase popupBase) {
                UIPopupBase.Pop(popupBase);

                if (popupBase.popupParam.msg == UIPopupMsg.Ok)
                {
                    if (_stageManager._coin > 0 && UICookingTower.Instance.IsExistNextRestaurant)
                    {
                        // The early-result route resets and saves the streak here but records no
                        // game time. The direct route below calls SetGameRecord before saving.
                        UnitySingleton<AppManager>.Instance.InitWinningStreak();
                        UnitySingleton<AppManager>.Instance.UserInfoSave();

                        UnitySingleton<UIWinningStreak>.Instance.OffWinningStreakObj(false);
                        OnClickNewGameBG();
                        _stageManager.InitCombo(true);
                        _stageManager.SetEalryAction((value) => NewGameOnBotUI(value));
                        _stageManager.SetGameStatus(GAME_STATUS.EALRYRESULT);
                    }
                    else
                    {
                        OnClickNewGameBG();
                        UnitySingleton<UIWinningStreak>.Instance.OffWinningStreakObj(false);
                        UnitySingleton<AppManager>.Instance.InitWinningStreak();
                        UnitySingleton<AppManager>.Instance.SetGameRecord((int)_stageManager._gameTime, false);
                        UnitySingleton<AppManager>.Instance.UserInfoSave();

                        _cardManager.ReStart();
                        _stageManager.SetGameStatus(GAME_STATUS.CARDMOVING);
                        _stageManager.InitCombo(true);
                    }
                    // The ads balloon is stopped after either OK route.
                    _stageManager._adsBalloon.Stop();
                }
                else
                {
                    if (popupBase.popupParam.msg == UIPopupMsg.Cancel)
                    {
                        UnitySingleton<AdsManager>.Instance.OpenBanner(Vector3.zero);
                    }
                }
            };
        }
        else
        {

            if (_stageManager._coin > 0 && UICookingTower.Instance.IsExistNextRestaurant)
            {
                UnitySingleton<UIWinningStreak>.Instance.OffWinningStreakObj(false);
                OnClickNewGameBG();
                _stageManager.InitCombo(true);
                _stageManager.SetEalryAction((value) => NewGameOnBotUI(value));
                _stageManager.SetGameStatus(GAME_STATUS.EALRYRESULT);
            }
            else
            {
                UnitySingleton<UIWinningStreak>.Instance.OffWinningStreakObj(false);
                OnClickNewGameBG();
                UnitySingleton<AppManager>.Instance.SetGameRecord((int)_stageManager._gameTime, false);
                UnitySingleton<AppManager>.Instance.UserInfoSave();

                _cardManager.ReStart();
                _stageManager.SetGameStatus(GAME_STATUS.CARDMOVING);
                _stageManager.InitCombo(true);
            }
            _stageManager._adsBalloon.Stop();
        }
    }

    /// <summary>
    /// Opens the record popup. Every answer only closes it.
    /// </summary>
    private void OnClickRecrod()
    {
        if (!_stageManager._canStart)
            return;

        var popup = UIPopupBase.Push("ui_popup_record", true);
        popup.onPopupMessage = delegate (UIPopupBase popupBase)
        {
            if (popupBase.popupParam.msg == UIPopupMsg.Ok)
            {

            }
            else
            {
                if (popupBase.popupParam.msg == UIPopupMsg.Custom)
                {
                }
            }

            UIPopupBase.Pop(popupBase);
        };
    }

    /// <summary>
    /// Finishes an exit and its bool argument is not read. It resets and repositions the cards,
    /// records the elapsed time, saves, deletes the saved game, switches to LOBBY, hides the item
    /// buttons and moves the tab bar.
    /// </summary>
    private void ExitOnBotUI(bool value)
    {
        _cardManager.RefreshAllBackCard(true);
        _cardManager.InitCardManagerPos();
        UnitySingleton<UIWinningStreak>.Instance.OffWinningStreakObj(false);
        _appManager.SetGameRecord((int)_stageManager._gameTime, false);
        _appManager.UserInfoSave();
        _stageManager._gameSaveData.DeleteData();
        _stageManager.SetGameStatus(GAME_STATUS.LOBBY);

        SwitchItemIcons(false);
        _ingameUIController.SwitchTabToPlay(true);
    }

    /// <summary>
    /// Finishes a new game reached through the early-result state. It lays out and restarts the
    /// cards, sets CARDMOVING and shows the item buttons again.
    /// </summary>
    private void NewGameOnBotUI(bool value)
    {
        _ingameUIController.SwitchTabToPlay(false);
        _cardManager.InitCardManagerPos();
        _cardManager.UpCardPos(true);
        _cardManager.ReStart();
        _stageManager.SetGameStatus(GAME_STATUS.CARDMOVING);
        // Clears the early-result callback so it cannot fire a second time.
        _stageManager.SetEalryAction(null);

        SwitchItemIcons(true);
    }

    private void OnClickMission()
    {
        if (!_stageManager._canStart)
            return;
        // The mission popup opens on the MAIN tab when the mission badge is lit or the daily
        // reward has already been taken, and on DAILY otherwise.
        UIPopupMission popup = (UIPopupMission)UIPopupBase.Push("ui_popup_mission", true);

        if (_missionNoti.enabled || _appManager.UserDailyMission._isGetRewardDailyMission)
            popup.SetMissionKind(MISSION_KIND.MAIN);
        else
            popup.SetMissionKind(MISSION_KIND.DAILY);

        popup.onPopupMessage = delegate (UIPopupBase popupBase)
        {
            UIPopupBase.Pop(popupBase);
            if (popupBase.popupParam.msg == UIPopupMsg.Ok)
            {

            }
            else
            {
                if (popupBase.popupParam.msg == UIPopupMsg.Custom && popupBase.popupParam.param.Equals(1))                            // 데일리 팝업을 띄운다.
                {
                    // A second mission popup on the DAILY tab opens only if a daily reward can
                    // still be claimed, and its own handler only closes it.
                    if (UnitySingleton<AppManager>.Instance.UserDailyMission.CanRewardDailyMission())
                    {
                        UIPopupMission Dailypopup = (UIPopupMission)UIPopupBase.Push("ui_popup_mission", true);
                        Dailypopup.SetMissionKind(MISSION_KIND.DAILY);

                        Dailypopup.onPopupMessage = delegate (UIPopupBase popupBaseDaily)
                        {
                            UIPopupBase.Pop(Dailypopup);
                        };
                    }
                }
            }
        };
    }

    private void OnClickItemShop()
    {
        if (!_stageManager._canStart)
            return;

        // Opening the item shop counts toward a daily mission through the sixth argument. The user
        // data is saved only when that update reports a change.
        if (UnitySingleton<AppManager>.Instance.UserDailyMission.UpdateDailyMission3(0, 0, 0, 0, 0, 1, 0, 0, 0))
        {
            UnitySingleton<AppManager>.Instance.UserInfoSave();
        }

        // Opens the shop on the ITEM tab. Every answer only closes it.
        var popup = (UIPopupShop) UIPopupBase.Push("ui_popup_shop", true);
        popup.SetShopKind(SHOP_KIND.ITEM);
        popup.onPopupMessage = delegate (UIPopupBase popupBase)
        {
            UIPopupBase.Pop(popupBase);
            if (popupBase.popupParam.msg == UIPopupMsg.Ok)
            {

            }
            else
            {
                if (popupBase.popupParam.msg == UIPopupMsg.Custom)
                {

                }
            }
        };
    }

    private void OnClickDeckShop()
    {
        if (!_stageManager._canStart)
            return;

        var popup = (UIPopupShop) UIPopupBase.Push("ui_popup_shop", true);

        // The deck-shop icon opens the shop on the BACKGROUND tab when AppManager reports a new
        // table, and on CARD otherwise.
        if (UnitySingleton<AppManager>.Instance.IsNewTable())
        {
            popup.SetShopKind(SHOP_KIND.BACKGROUND);
        }
        else
        {
            popup.SetShopKind(SHOP_KIND.CARD);
        }
        

        popup.onPopupMessage = delegate (UIPopupBase popupBase)
        {
            UIPopupBase.Pop(popupBase);
            if (popupBase.popupParam.msg == UIPopupMsg.Ok) 
            {

            }
            else
            {
                if(popupBase.popupParam.msg == UIPopupMsg.Custom)
                {

                }
            }
        };
    }

    private void OnClickStickyGame() {
        if (!_stageManager._canStart)
            return;

        // Opens the page URL held by FirebaseDatabaseManager in the external browser, subject to
        // the same _canStart gate.
        Application.OpenURL(UnitySingleton<FirebaseDatabaseManager>.Instance._calteTecPage);
    }

    /// <summary>
    /// Opens the tutorial popup at page 0. During the tutorial it does nothing, and once the game
    /// is cleared it only plays the no-hint sound.
    /// </summary>
    private void OnClickHowto() {
        if (UnitySingleton<CardManager>.Instance._tutorialManager._isTutorialOn)
            return;

        if (UnitySingleton<CardManager>.Instance._gameClear) {
            UnitySingleton<SoundManager>.Instance.PlayEFT(SoundClip.NO_HINT, 1f);
            return;
        }

        var popup = (UIPopupTutorial)UIPopupBase.Push("ui_popup_tutorial", true);
        popup.Init(0);
        popup.onPopupMessage = delegate (UIPopupBase popupBase) {
            UIPopupBase.Pop(popupBase);
        };
    }

    #endregion # OnClick

    #region # UI Function
    /// <summary>
    /// Full alpha or 0.4; SwitchMatchItemIcon(true) restores the full value.
    /// </summary>
    public void MatchHintIconAlpha(bool isAlphaOne)
    {
        if (isAlphaOne)
            _matchHintWidget.alpha = 1f;
        else
            _matchHintWidget.alpha = 0.4f;
    }

    public void DeckshopAniPlay()
    {
        StartCoroutine(DeckshopAniProc());
    }

    /// <summary>
    /// Bounces the deck-shop icon to 1.2 times its scale and back. At speed 8 each half takes about
    /// an eighth of a second, and it ends at exactly scale 1. Overlapping calls fight over the same
    /// transform.
    /// </summary>
    private IEnumerator DeckshopAniProc()
    {
        var fs = 0f;
        var speed = 8f;
        var start = Vector3.one;
        var end = new Vector3(1.2f, 1.2f, 1f);

        var _tr = _deckShopSpr.transform;
        while (fs < 1f)
        {
            fs += Time.deltaTime * speed;
            _tr.localScale = Vector3.Lerp(start, end, fs);
            yield return null;
        }

        fs = 0f;
        while (fs < 1f)
        {
            fs += Time.deltaTime * speed;
            _tr.localScale = Vector3.Lerp(end, start, fs);
            yield return null;
        }
        _tr.localScale = start;
    }

    #endregion # UI Function

    #region # UI Function

    //lobby 아이콘 좌표에 맞춰 앵커도 조정
    private void SetLobbyIconsAnchor(bool isUp)
    {
        // Anchor offsets for each row position. iPhone X uses 99 to 199 up and -141 to -41 down;
        // other devices use 2 to 102 and -238 to -138. Each up/down pair differs by 240, the slide
        // distance in _lobbyIconPoses, and each band is 100 tall.
        if (_appManager._isIphoneX)
        {
            if (isUp)
            {
                _lobbyIconsWidget.bottomAnchor.Set(_transform, 0f, 99f);
                _lobbyIconsWidget.topAnchor.Set(_transform, 0f, 199f);
            }
            else
            {
                _lobbyIconsWidget.bottomAnchor.Set(_transform, 0f, -141f);
                _lobbyIconsWidget.topAnchor.Set(_transform, 0f, -41f);
            }
        } else
        {
            if (isUp)
            {
                _lobbyIconsWidget.bottomAnchor.Set(_transform, 0f, 2f);
                _lobbyIconsWidget.topAnchor.Set(_transform, 0f, 102f);
            }
            else
            {
                _lobbyIconsWidget.bottomAnchor.Set(_transform, 0f, -238f);
                _lobbyIconsWidget.topAnchor.Set(_transform, 0f, -138f);
            }
        }

        _lobbyIconsWidget.ResetAndUpdateAnchors();
    }
    #endregion # UI Function
}
