using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// 앱 전역 매니저.
/// Holds the player's data (UserInfo, saved under PrefsDefine.UserInfo, and UserSystem, saved
/// under PrefsDefine.UserSystem, both through DataManager's encrypted prefs), the item and record
/// operations, the clock, the language, the progress overlay and the app events.
/// </summary>
public class AppManager : UnitySingleton<AppManager>
{
    #region MORE GAMES
    public string _ageofsolitaireUrl = "https://store.example/apps/details?id=com.example.moregame1";
    public string _pandaUrl = "https://store.example/apps/details?id=com.example.moregame2";
    public string _ageof2048Url = "https://store.example/apps/details?id=com.example.moregame3";
    public string _mahjongCityBuilder = "https://store.example/apps/details?id=com.example.moregame4";
    public string _solitaireFarmVillage = "https://store.example/apps/details?id=com.example.moregame5";
    #endregion

    // 앱 시작 시간 ticks
    public static long AppStartTime { get; private set; }

    public StageManager _stageManager;
    public bool _isFirstCallLobby = true;       // 세션의 첫 로비 진입
    public bool _isFirstCallDailyMission;
    public bool _isIphoneX;

    /// <summary>
    /// Added to the device clock by Now and NowUTC (set from the developer panel).
    /// </summary>
    public TimeSpan _timeOffset = TimeSpan.Zero;

    public string MarketUrl { get; private set; }

    // GuestCollectAllCheck 로 새로 수집된 손님 수 (도감에서 확인하면 초기화)
    public int UserGuestCollectAddCount { get; private set; }

    private bool _isUserDataChanged;            // 마지막 자동 동기화 이후 저장이 있었음
    private ResultCoinStar _resultCardEffect;
    private int _screenWidth;
    private int _screenHeight;

    #region USER DATA
    public UserInfoData UserInfo { get; private set; }
    public UserSystemData UserSystem { get; private set; }

    public UserItemData UserItem { get { return UserInfo.item; } }
    public UserOptionData UserOption { get { return UserInfo.option; } }
    public UserPlayData UserPlay { get { return UserInfo.play; } }
    public UserEventData UserEvent { get { return UserInfo.eventData; } }
    public UserLuckyCardData UserLuckyCard { get { return UserInfo.luckyCard; } }
    public UserDailyMissionData UserDailyMission { get { return UserInfo.dailyMission; } }
    public UserMainMissionData UserMission { get { return UserInfo.mainMission; } }
    public UserCookData UserCook { get { return UserInfo.cookData; } }

    // 현재 쿠킹타워 테마
    public int ThemeID
    {
        get { return UserCook.themeID; }
        set
        {
            UserCook.themeID = value;

            // Each theme has its own coins, so the top bar's coin icon and count follow the theme.
            TopUI topUi = FindObjectOfType<TopUI>();
            if (topUi != null)
            {
                topUi.RefreshCoinIcon();
                topUi.InitCoin();
            }
        }
    }
    #endregion

    protected override void Init()
    {
        _clockStart = DateTime.Now.AddSeconds(-Time.realtimeSinceStartup);
        _clockStartUTC = DateTime.UtcNow.AddSeconds(-Time.realtimeSinceStartup);
        AppStartTime = Now.Ticks;

        UserInfoLoad();
        UserSystemLoad();

        _screenWidth = Screen.width;
        _screenHeight = Screen.height;
    }

    void Start()
    {
        SetUserSoundVolume();
    }

    void Update()
    {
        if (_screenWidth != Screen.width || _screenHeight != Screen.height)
        {
            _screenWidth = Screen.width;
            _screenHeight = Screen.height;
            SendAppEvent(AppEventType.ResolutionChange);
        }
    }

    void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            UserInfoSave();
            UserSystemSave();
            RegisterNotification();
        }
    }

    void OnApplicationQuit()
    {
        UserInfoSave();
        UserSystemSave();
        RegisterNotification();
    }

    #region SAVE / LOAD
    /// <summary>
    /// Reads the saved player data; a new player (or unreadable data) gets the starting data, which
    /// is saved at once.
    /// </summary>
    private void UserInfoLoad()
    {
        UserInfoData userInfo = null;
        string json = DataManager.GetPrefsDataString(PrefsDefine.UserInfo);
        if (!string.IsNullOrEmpty(json))
        {
            try
            {
                userInfo = JsonHelper.DeserializeObject<UserInfoData>(json);
            }
            catch (Exception e)
            {
                Debug.LogError(string.Format("UserInfo load failed : {0}", e.Message));
            }
        }

        if (userInfo == null)
        {
            UserInfo = UserInfoDefault();
            UserInfo.VersionCheck();
            Language = UserOption.language;
            UserInfoSave();
        }
        else
        {
            UserInfo = userInfo;
            UserInfo.VersionCheck();
            Language = UserOption.language;
        }
    }

    private void UserSystemLoad()
    {
        UserSystemData userSystem = null;
        string json = DataManager.GetPrefsDataString(PrefsDefine.UserSystem);
        if (!string.IsNullOrEmpty(json))
        {
            try
            {
                userSystem = JsonHelper.DeserializeObject<UserSystemData>(json);
            }
            catch (Exception e)
            {
                Debug.LogError(string.Format("UserSystem load failed : {0}", e.Message));
            }
        }

        if (userSystem == null)
        {
            UserSystem = new UserSystemData();
            UserSystemSave();
        }
        else
        {
            UserSystem = userSystem;
        }
    }

    public void UserInfoSave()
    {
        if (UserInfo == null)
            return;

        DataManager.SetPrefsDataString(PrefsDefine.UserInfo, JsonHelper.SerializeObject(UserInfo));
        _isUserDataChanged = true;
    }

    public void UserSystemSave()
    {
        if (UserSystem == null)
            return;

        DataManager.SetPrefsDataString(PrefsDefine.UserSystem, JsonHelper.SerializeObject(UserSystem));
    }

    /// <summary>
    /// The data a new player starts with: the default deck and table, no items, English, one-card
    /// mode. It is only returned; UserInfoLoadData puts it in use.
    /// </summary>
    public UserInfoData UserInfoDefault()
    {
        UserInfoData userInfo = new UserInfoData();
        userInfo.uid = (UserInfo != null) ? UserInfo.uid : Guid.NewGuid().ToString("N");

        userInfo.item = new UserItemData();
        userInfo.item.coin.Add(0, 0);
        userInfo.item.cardOwnDeck.Add(UserItemData.DEFAULT_CARD_DECK);
        userInfo.item.tableOwn.Add(UserItemData.DEFAULT_TABLE);
        userInfo.item.currentCardDeck = UserItemData.DEFAULT_CARD_DECK;
        userInfo.item.currentTable = UserItemData.DEFAULT_TABLE;

        userInfo.play = new UserPlayData();
        userInfo.option = new UserOptionData();
        userInfo.option.language = AppLanguage.ENG;
        userInfo.option.game_mode = GameMode.One;
        userInfo.option.isLocalNotiOn = true;
        userInfo.cookData = new UserCookData();
        userInfo.mainMission = new UserMainMissionData();
        userInfo.dailyMission = new UserDailyMissionData();
        userInfo.eventData = new UserEventData();
        userInfo.eventData.attendGroupID = 1;
        userInfo.luckyCard = new UserLuckyCardData();

        return userInfo;
    }

    /// <summary>
    /// Puts other player data in use (a cloud copy or a reset) and re-applies it to the tables.
    /// </summary>
    public void UserInfoLoadData(UserInfoData userInfo)
    {
        if (userInfo == null)
            return;

        UserInfo = userInfo;
        UserInfo.VersionCheck();
        Language = UserOption.language;
        ApplyUserDataToTables();
    }

    /// <summary>
    /// Reloads the saved data and restarts the main scene through the loading scene.
    /// </summary>
    public void ReloadUserDataSync()
    {
        UserInfoLoad();
        UserSystemLoad();
        ApplyUserDataToTables();

        _stageManager = null;
        SceneHelper.LoadScene(2);
    }

    private void ApplyUserDataToTables()
    {
        DataManager dataManager = UnitySingleton<DataManager>.Instance;
        if (!dataManager.IsLoadedData)
            return;

        UserCook.VersionCheck();
        dataManager.CookUserDataApply(UserCook);
        UserOption.CheckBgmList();
        UserMission.SyncMainMission();
        SetUserCardBuffData();
    }
    #endregion

    #region TIME
    // The clock runs on from the start by Time.realtimeSinceStartup, as DateTime.Now does.
    static DateTime _clockStart;
    static DateTime _clockStartUTC;

    public DateTime Now { get { return _clockStart.AddSeconds(Time.realtimeSinceStartup) + _timeOffset; } }
    public DateTime NowUTC { get { return _clockStartUTC.AddSeconds(Time.realtimeSinceStartup) + _timeOffset; } }

    public static void SetTimeScale(float scale)
    {
        Time.timeScale = scale;
    }
    #endregion

    #region LANGUAGE
    private static AppLanguage _language = AppLanguage.ENG;

    /// <summary>
    /// A change sends FontChange to the app event listeners.
    /// </summary>
    public static AppLanguage Language
    {
        get { return _language; }
        set
        {
            if (_language == value)
                return;
            _language = value;
            SendAppEvent(AppEventType.FontChange);
        }
    }

    // 텍스트 리스트 인덱스 (ENG, KOR, JPN, CHI, TAI, RUS, SPA, GER, TUR)
    public static int LanguageCode
    {
        get { return (int)_language; }
    }
    #endregion

    #region APP EVENT
    private static List<Action<AppEventType>> _appEventCallbacks = new List<Action<AppEventType>>();

    public static void AddAppEventCallabck(Action<AppEventType> callback)
    {
        if (callback != null && !_appEventCallbacks.Contains(callback))
        {
            _appEventCallbacks.Add(callback);
        }
    }

    public static void RemoveAppEventCallback(Action<AppEventType> callback)
    {
        _appEventCallbacks.Remove(callback);
    }

    private static void SendAppEvent(AppEventType eventType)
    {
        // 콜백 중 등록/해제가 있을 수 있으므로 복사본으로 호출
        Action<AppEventType>[] callbacks = _appEventCallbacks.ToArray();
        for (int i = 0; i < callbacks.Length; i++)
        {
            callbacks[i](eventType);
        }
    }
    #endregion

    #region PROGRESS
    private bool _showProgress;
    private int _progressAlpha;
    private UIPopupBase _progressPopup;

    /// <summary>
    /// True shows the progress popup (ui_popup_progress), false closes it.
    /// </summary>
    public bool ShowProgress
    {
        get { return _showProgress; }
        set
        {
            if (_showProgress == value)
                return;

            _showProgress = value;
            if (value)
            {
                _progressPopup = UIPopupBase.Push("ui_popup_progress");
                if (_progressPopup != null)
                {
                    _progressPopup.IsKeyBackUsed = false;
                }
            }
            else
            {
                if (_progressPopup != null)
                {
                    UIPopupBase.Pop(_progressPopup);
                }
                _progressPopup = null;
            }
        }
    }

    // 프로그레스 배경 알파 (0~255)
    public int ProgressAlpha
    {
        get { return _progressAlpha; }
        set
        {
            _progressAlpha = value;
            if (_progressPopup != null)
            {
                _progressPopup.BGAlpha = value / 255f;
            }
        }
    }
    #endregion

    #region STATE
    /// <summary>
    /// The main scene starts here; a player in the GDPR region who has not confirmed the data
    /// policy gets the consent popup (ui_popup_gdpr) first.
    /// </summary>
    public void SetStageManager(StageManager stageManager)
    {
        _stageManager = stageManager;

        if (IsOpenGdpr() && !UserOption.confirmPolicy)
        {
            UIPopupBase popup = UIPopupBase.Push("ui_popup_gdpr", true);
            popup.IsKeyBackUsed = false;
            popup.onPopupMessage = UIPopupBase.Pop;
        }
    }

    public void SetFirstCallLobby(bool value)
    {
        _isFirstCallLobby = value;
    }

    public void SetFirstDailyMissionCall(bool value)
    {
        _isFirstCallDailyMission = value;
    }

    public void SetTutorialIndex()
    {
        UserPlay.tutorialIndex++;
    }

    public void SetMarketUrl(string url)
    {
        MarketUrl = url;
    }
    #endregion

    #region COIN / STAR / ITEM
    public int GetCoinTheme()
    {
        return UserItem.GetCoin(ThemeID);
    }

    /// <summary>
    /// Adds coins of the current theme. is_refresh redraws the top bar at once; callers that
    /// animate the count pass false. Gained coins send MENUPURCHASE, since a menu may now be
    /// affordable.
    /// </summary>
    public void SetCoinAdd(int count, bool is_refresh = false)
    {
        UserItem.AddCoin(ThemeID, count);

        if (is_refresh)
        {
            TopUI topUi = FindObjectOfType<TopUI>();
            if (topUi != null)
                topUi.InitCoin();
        }

        if (count > 0)
        {
            UserMission.UpdateCount(16, count);
            SendAppEvent(AppEventType.MENUPURCHASE);
        }
    }

    /// <summary>
    /// Adds stars (negative to spend); the total never goes below zero.
    /// </summary>
    public void SetStarAdd(int count, bool is_refresh = false)
    {
        UserItem.star = Math.Max(0, UserItem.star + count);
        if (count > 0)
            UserMission.UpdateCount(11, count);

        if (is_refresh)
        {
            TopUI topUi = FindObjectOfType<TopUI>();
            if (topUi != null)
                topUi.InitStar();
        }
    }

    public void SetHintItem(int count)
    {
        UserItem.hint = Math.Max(0, UserItem.hint + count);
    }

    public void SetUndoItem(int count)
    {
        UserItem.undo = Math.Max(0, UserItem.undo + count);
    }

    public void SetShuffleItem(int count)
    {
        UserItem.shuffle = Math.Max(0, UserItem.shuffle + count);
    }

    public void SetNoAdsItem(bool value)
    {
        UserOption.hasNoAdsItem = value;
    }

    // 일일 보상 코인 (진행한 매장 단계별)
    public int GetDailyRewardCoin()
    {
        int[] coins = UnitySingleton<FirebaseDatabaseManager>.Instance._dailyRewardCoin;
        if (coins == null || coins.Length == 0)
            return 0;

        int index = Mathf.Clamp(UnitySingleton<DataManager>.Instance.GetCookStoreUnlockMaxID() - 1, 0, coins.Length - 1);
        return coins[index];
    }

    public void SetDailyRewardTime(long ticks)
    {
        UserPlay.dailyRewardTime = ticks;
    }

    public static string GetCoinSprNames(COIN_SPR_KIND kind)
    {
        string name = (kind == COIN_SPR_KIND.INGAME) ? "ingameCoin" : "resultCoin";
        int theme_id = Instance.ThemeID;
        if (theme_id != 0)
        {
            name = string.Format("{0}_{1}", name, theme_id);
        }
        return name;
    }
    #endregion

    #region CARD DECK / TABLE
    public bool IsOwnCard(int sid)
    {
        return UserItem.IsCardDeckOwn(sid);
    }

    /// <summary>
    /// Adds the deck to the owned ones. is_check also runs the guest collection check (decks owned
    /// and deck counts collect guests).
    /// </summary>
    public void PurchaseCardDeckId(int sid, bool is_check)
    {
        UserItem.AddCardDeck(sid);
        SetUserCardBuffData();

        if (is_check)
        {
            GuestCollectAllCheck();
        }
    }

    public void PurchaseTableId(int sid, bool is_check)
    {
        UserItem.AddTable(sid);
        SetUserCardBuffData();

        if (is_check)
        {
            GuestCollectAllCheck();
        }
    }

    public void SetEquipCardDeckId(int sid)
    {
        if (UserItem.currentCardDeck != sid)
            UserMission.UpdateCount(17, 1);
        UserItem.currentCardDeck = sid;
    }

    public void SetEquipTableId(int sid)
    {
        UserItem.currentTable = sid;
    }

    // 상점에서 아직 확인하지 않은 카드덱
    public bool IsNewCard(int sid)
    {
        return !UserItem.viewCardDeck.Contains(sid);
    }

    public void ViewNewCard(int sid)
    {
        if (!UserItem.viewCardDeck.Contains(sid))
        {
            UserItem.viewCardDeck.Add(sid);
        }
    }

    public bool IsNewTable(int sid)
    {
        return !UserItem.viewTable.Contains(sid);
    }

    // 상점 테이블 목록 중 확인하지 않은 것이 있는가
    public bool IsNewTable()
    {
        List<ExportTable> tables = UnitySingleton<DataManager>.Instance.GetUserTableList();
        for (int i = 0; i < tables.Count; i++)
        {
            if (IsNewTable(tables[i].sid))
                return true;
        }
        return false;
    }

    public void ViewNewTable(int sid)
    {
        if (!UserItem.viewTable.Contains(sid))
        {
            UserItem.viewTable.Add(sid);
        }
    }

    /// <summary>
    /// Recomputes what the owned decks and tables give: the result coin bonus is the best coin
    /// effect of an owned deck, the result star bonus the sum of the owned star effects, and the
    /// menu sale the sum of the owned tables' buff values.
    /// </summary>
    public void SetUserCardBuffData()
    {
        ResultCoinStar effect = GetResultCardEffect();
        effect._coin = 0;
        effect._star = 0;

        DataManager dataManager = UnitySingleton<DataManager>.Instance;
        for (int i = 0; i < UserItem.cardOwnDeck.Count; i++)
        {
            ExportCardDeck deck = dataManager.GetCardDeckData(UserItem.cardOwnDeck[i]);
            if (deck == null)
                continue;

            if (deck.kind == CARD_EFFECT_KIND.COIN)
            {
                effect._coin = Math.Max(effect._coin, deck.effect);
            }
            else if (deck.kind == CARD_EFFECT_KIND.STAR)
            {
                effect._star += deck.effect;
            }
        }

        int sale = 0;
        for (int i = 0; i < UserItem.tableOwn.Count; i++)
        {
            ExportTable table = dataManager.GetTableData(UserItem.tableOwn[i]);
            if (table != null && (int)table.buffKind != 0)
            {
                sale += table.buffValue;
            }
        }
        dataManager.SetCookMenuSale(sale);
    }

    public ResultCoinStar GetResultCardEffect()
    {
        if (_resultCardEffect == null)
        {
            _resultCardEffect = new ResultCoinStar();
        }
        return _resultCardEffect;
    }
    #endregion

    #region GUEST
    /// <summary>
    /// Collects every guest whose rule is now met and counts them for the guest book popup.
    /// </summary>
    public void GuestCollectAllCheck()
    {
        int count = UserCook.GuestCollectAllCheck();
        if (count > 0)
        {
            UserGuestCollectAddCount += count;
            UserInfoSave();
        }
    }

    public void GuestCollectEvent(GUEST_COLLECT collect_type, int param)
    {
        UserCook.GuestCollectEventParam(collect_type, param);
        GuestCollectAllCheck();
    }

    public void ResetGuestCollectAddCount()
    {
        UserGuestCollectAddCount = 0;
    }
    #endregion

    #region RECORD
    /// <summary>
    /// Counts a started game: totals, the three-card total and today's bar of the play graph.
    /// </summary>
    public void SetTotalGameCount()
    {
        UserPlay.totalGameCount++;
        if (UserOption.game_mode == GameMode.Three)
        {
            UserPlay.total3CardGameCount++;
        }

        InitGraphData();
        PlayCountGraph today = UserPlay.playCountGraph[0];
        today.count++;
    }

    /// <summary>
    /// Records a finished game of game_time seconds. A win adds to the wins and the winning
    /// streak, and updates the best and average win times; a loss leaves the streak to
    /// InitWinningStreak. The times are kept in ticks, as the record popup reads them.
    /// </summary>
    public void SetGameRecord(int game_time, bool is_win)
    {
        long ticks = game_time * TimeSpan.TicksPerSecond;
        UserPlay.totalGameTime += ticks;

        if (is_win)
        {
            UserPlay.winGameCount++;
            UserPlay.winningStreak++;
            UserMission.UpdateCount(4, 1);
            if (UserPlay.bestWinningStreak < UserPlay.winningStreak)
            {
                UserPlay.bestWinningStreak = UserPlay.winningStreak;
            }
            UserDailyMission.SetDailyWiningStreakPoint(UserPlay.winningStreak);

            if (UserPlay.bestWinTime == 0 || ticks < UserPlay.bestWinTime)
            {
                UserPlay.bestWinTime = ticks;
            }

            // 평균 = (이전 평균 * (승수 - 1) + 이번 시간) / 승수
            long wins = UserPlay.winGameCount;
            UserPlay.avgWinTime = (UserPlay.avgWinTime * (wins - 1) + ticks) / wins;
        }
    }

    public long GetAvgWinTime()
    {
        return UserPlay.winGameCount > 0 ? UserPlay.avgWinTime : 0;
    }

    public void InitWinningStreak()
    {
        UserPlay.winningStreak = 0;
        UserMission.InitCount(4);
        UserDailyMission.SetDailyWiningStreakPoint(0);
    }

    public void SetBestCoinCount(int coin)
    {
        if (UserPlay.bestCoinCount < coin)
        {
            UserPlay.bestCoinCount = coin;
        }
    }

    /// <summary>
    /// Keeps the play graph at the last seven days: entry 0 is today, entry 6 six days ago.
    /// Counts of days still in range are kept.
    /// </summary>
    public void InitGraphData()
    {
        DateTime today = Now.Date;
        List<PlayCountGraph> oldList = UserPlay.playCountGraph;
        List<PlayCountGraph> newList = new List<PlayCountGraph>(7);

        for (int i = 0; i < 7; i++)
        {
            long day = today.AddDays(-i).Ticks;
            PlayCountGraph graph = null;
            if (oldList != null)
            {
                graph = oldList.Find(a => a != null && a._dateTime == day);
            }

            if (graph == null)
            {
                graph = new PlayCountGraph();
                graph._dateTime = day;
            }
            newList.Add(graph);
        }

        UserPlay.playCountGraph = newList;
    }
    #endregion

    #region OPTION
    public void SwitchGameMode(GameMode mode)
    {
        UserOption.game_mode = mode;
    }

    public void SetCardPos(CardPos pos)
    {
        UserOption.card_pos = pos;
    }

    public void SetLocalNoti(bool isOn)
    {
        if (!isOn)
        {
            UnitySingleton<LocalNotiManager>.Instance.CancelAllNotification();
        }
    }

    public void SwitchBgm()
    {
        UserOption.bgm = !UserOption.bgm;
    }

    public void SwitchEffect()
    {
        UserOption.effect = !UserOption.effect;
    }

    public void SwitchVoice()
    {
        UserOption.voice = !UserOption.voice;
    }

    // 사운드 옵션을 볼륨에 적용
    public void SetUserSoundVolume()
    {
        SoundManager soundManager = UnitySingleton<SoundManager>.Instance;
        soundManager.UserVolumeBGM = UserOption.bgm ? 1f : 0f;
        soundManager.UserVolumeETF = UserOption.effect ? 1f : 0f;
        soundManager.UserGuestVolumeETF = UserOption.voice ? 1f : 0f;
        soundManager.VolumeSave();
    }

    public void SetConfirmPolicy()
    {
        UserOption.confirmPolicy = true;
    }

    public void SetReviewCoplete()
    {
        UserPlay.isReviewComplete = true;
        UserPlay.reviewOpenTime = Now.Ticks;
    }

    public bool CanOpenReview()
    {
        return !UserPlay.isReviewComplete && Now.Ticks >= UserPlay.reviewOpenTime;
    }

    /// <summary>
    /// The data privacy items are shown to players in the EU region (the device's region).
    /// </summary>
    public bool IsOpenGdpr()
    {
        string[] gdprRegions = { "AT", "BE", "BG", "HR", "CY", "CZ", "DK", "EE", "FI", "FR", "DE", "GR", "HU", "IE", "IT", "LV", "LT", "LU", "MT", "NL", "PL", "PT", "RO", "SK", "SI", "ES", "SE", "GB", "IS", "LI", "NO" };
        string region;
        try
        {
            region = new RegionInfo(CultureInfo.CurrentCulture.Name).TwoLetterISORegionName;
        }
        catch (Exception)
        {
            return false;
        }
        return Array.IndexOf(gdprRegions, region) >= 0;
    }

    /// <summary>
    /// True when the store version is newer than this build: ("1.2.6", "1.3.0") is true, an
    /// unreadable version is false.
    /// </summary>
    public static bool IsAppUpdateCheck(string app_version, string store_version)
    {
        Version current;
        Version latest;
        if (!Version.TryParse(app_version, out current) || !Version.TryParse(store_version, out latest))
            return false;

        return latest > current;
    }
    #endregion

    #region DATA SYNC
    public static bool IsNetworkConnected()
    {
        return Application.internetReachability != NetworkReachability.NotReachable;
    }

    public bool IsDataSyncPlatformUsed()
    {
        if (UserSystem == null || string.IsNullOrEmpty(UserSystem.syncID))
            return false;

        return UserSystem.syncPlatform != PLATFORM_KIND.None && UserSystem.syncPlatform != PLATFORM_KIND.NONE;
    }

    public void SetAutoDataSync(bool value)
    {
        UserOption.autoSync = value;
    }

    /// <summary>
    /// With auto sync on and a linked platform, uploads the player data. Without is_force the
    /// upload is skipped when nothing was saved since the last one.
    /// </summary>
    public void AutoSyncUserDataProc(bool is_force)
    {
        if (!UserOption.autoSync || !IsDataSyncPlatformUsed() || !IsNetworkConnected())
            return;

        if (!is_force && !_isUserDataChanged)
            return;

        _isUserDataChanged = false;
        UnitySingleton<NetworkManager>.Instance.UseInfoUpload(UserSystem.syncID, UserInfo, (result, notify) =>
        {
            if (!result.IsSuccess())
            {
                _isUserDataChanged = true;
                Debug.Log(string.Format("Auto sync failed : {0}", result.code));
            }
        });
    }
    #endregion

    #region SHARE
    /// <summary>
    /// Shares a screenshot through the chosen service; onResult gets whether it was posted.
    /// </summary>
    public void ShareScreenshot(SHARE_KIND kind, Texture2D texture, SHARE_CALL shareCall, Action<bool> onResult)
    {
        DataManager dataManager = UnitySingleton<DataManager>.Instance;
        string title = dataManager.GetGameText("share_title");
        string content = dataManager.GetGameText("share_text");
        Action<bool, int> action = (isSuccess, code) =>
        {
            if (onResult != null)
                onResult(isSuccess);
        };

        ShareManager shareManager = UnitySingleton<ShareManager>.Instance;
        switch (kind)
        {
            case SHARE_KIND.FACEBOOK:
                shareManager.FacebookShare(title, content, texture, action, shareCall);
                break;
            case SHARE_KIND.INSTA:
                shareManager.InstarShare(texture, content, action, shareCall);
                break;
            case SHARE_KIND.TWITTER:
                shareManager.TwitterShare(title, content, texture, action, shareCall);
                break;
            default:
                action(false, 0);
                break;
        }
    }
    #endregion

    #region NOTIFICATION
    /// <summary>
    /// Replaces the scheduled local notifications: with notifications on, one reminds the player
    /// when the next daily reward is ready.
    /// </summary>
    public void RegisterNotification()
    {
        if (UserInfo == null)
            return;

        LocalNotiManager notiManager = UnitySingleton<LocalNotiManager>.Instance;
        notiManager.CancelAllNotification();

        if (!UserOption.isLocalNotiOn)
            return;

        long seconds = (UserPlay.dailyRewardTime - Now.Ticks) / TimeSpan.TicksPerSecond;
        if (seconds > 0 && seconds < int.MaxValue)
        {
            DataManager dataManager = UnitySingleton<DataManager>.Instance;
            notiManager.SetLocalNotification(dataManager.GetGameText("noti_title"), dataManager.GetGameText("noti_daily"), (int)seconds);
        }
    }
    #endregion
}
