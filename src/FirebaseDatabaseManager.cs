/*
 * Holds the game's tunable settings. Init fills every field with built-in defaults,
 * FirebaseDataInit connects to the Realtime Database, and GetConfigData reads the whole ConfigData
 * node once, overwriting the defaults from its per-platform and COMMON children. The read runs as
 * a coroutine that polls the database task while a 15-second timer runs beside it, and a shared
 * flag decides whether the snapshot is still applied. onCompleteConfigData fires right away when
 * offline or unconnected, and otherwise once the task ends. RefreshData only forwards what the
 * last fetch left in the fields, and CheckMailBox and CheckLuckyCardEnable answer queries from the
 * same loaded data.
 */
using Firebase;
using Firebase.Database;
using Firebase.Unity.Editor;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FirebaseDatabaseManager : UnitySingleton<FirebaseDatabaseManager>
{
    /// <summary>
    /// Set only after a root reference exists, so FirebaseDataInit does no repeat work once
    /// connected.
    /// </summary>
    private bool _isInit;
    private DependencyStatus dependencyStatus = DependencyStatus.UnavailableOther;

    /// <summary>
    /// Null until InitializeFirebase runs; GetConfigData treats null as "no connection" and
    /// finishes with defaults.
    /// </summary>
    private DatabaseReference _reference;

    /// <summary>
    /// The running timeout coroutine, kept so OnConfigData can stop it on a successful read; null
    /// when no timer is running.
    /// </summary>
    private IEnumerator _waitLimitTime;

    /// <summary>
    /// Root node of the fetch; every key below is a child path under it.
    /// </summary>
    private const string _configData = "ConfigData";

    /// <summary>
    /// COMMON holds values shared by all platforms, while the child named by _os holds per-platform
    /// ones such as the market URL, version and banner counts.
    /// </summary>
    private const string _common = "COMMON";
    private const string _mailBox = "MailBox";
   
    private const string _ios = "IOS";
    private const string _aos = "AOS";

    private const string _version = "Version";

    private const string _strMarketUrl = "MarketUrl";
    private const string _dailyMissionReward = "DailyMissionReward";
    private const string _dailyMissionStar = "DailyMissionStar";
    private const string _winsInARowReward = "WInsInARowReward";
    private const string _strThreeCardBonus = "ThreeCardBonus";
    private const string _strRotateOrEmpty = "RotateOrEmpty";
    private const string _strUpToResult = "UpToResult";
    private const string _strDownFromWaste = "DownFromWaste";
    private const string _strAppearOneCircle = "AppearOneCircle";
    private const string _strComboComplete = "ComboComplete";

    private const string _strGameCountFullBanner = "GameCountFullBanner";
    private const string _strDailyRewardCoin = "DailyRewardCoin";
    private const string _strBalloonAppearTime = "BalloonAppearTime";
    private const string _strBalloonFirstAppearTime = "BalloonFirstAppearTime";
    private const string _strCalteTecPage = "CalteTecPage";
    private const string _strMenuPrice = "MenuPrice";
    private const string _strCardDeck = "CardDeckPrice";
    private const string _strCardDeckCoinBonus = "CardDeckCoinBonus";
    private const string _strTimeBonusMin = "TimeBonusMin";
    private const string _strTimeBonusPercent = "TimeBonusPercent";
    private const string _strBalloonStayTime = "BalloonStayTime";
    private const string _strBalloonCount = "BalloonCount";
    private const string _strFullbannerDelay = "FullBannerDelay";
    private const string _strRestaurantConfig = "RestaurantConfig";
    private const string _strCardShopOpen = "CardShopOpen";
    private const string _strFirstItemCount = "FirstItemCount";
    private const string _strDailyMission = "DailyMission";
    private const string _strCardCollectBonus = "CardCollectBonus";
    private const string _strLuckySetting = "LuckySetting";
    private const string _strLuckyCardEnable = "LuckyCardEnable";
    private const string _strMailBoxCheck = "MailBoxCheck";
    private const string _strRibbon = "Ribbon";

    private const string _strMatchHintCount = "MatchHintCount";

    private const string _strFbShareUrl = "FBShareUrl";

    private const string _strAppVersion = "AppVersion";

    /// <summary>
    /// Fixed to the AOS child in Init, so every per-platform read uses that node.
    /// </summary>
    private string _os;

    public System.Action onCompleteConfigData;

    /// <summary>
    /// True once the fetch is over for any reason: offline, no reference, timeout or a handled
    /// result. OnConfigData reads a true value as "the timer already expired".
    /// </summary>
    public bool _getConfigData { get; private set; }
    /// <summary>
    /// Reflects only whether the database task faulted; it stays true even if parsing the snapshot
    /// throws later.
    /// </summary>
    public bool _successGetFirebaseData { get; private set; }


    public int _dailyMissionRewardCount { get; private set; }
    public int _dailyMissionStarCount { get; private set; }

    /// <summary>
    /// 승리 연승시 보상
    /// </summary>
    public int _winsInARowRewardCount { get; private set; }
    public int _rotateOrEmptyCoin { get; private set; }
    public int _upToResultCoin { get; private set; }
    public int _downFromWasteCoin { get; private set; }
    public int _appearOneCircleCoin { get; private set; }
    public int _comboCompleteCoin { get; private set; }
    public float _threeCardBonus { get; private set; }

    /// <summary>
    /// 풀배너 노출 카운트
    /// </summary>
    public int[] _gameCountFullBanner { get; private set; }

    /// <summary>
    /// 출석 체크시 코인
    /// </summary>
    public int[] _dailyRewardCoin { get; private set; }

    //풍선 출현 시간
    public float[] _balloonAppearTime { get; private set; }

    public float _balloonFirstAppearTime { get; private set; }

    public string _calteTecPage { get; private set; }

    public List<int> _menuPrice { get; private set; }

    public List<int> _cardDeckPrice { get; private set; }

    public List<int> _cardDeckCoinBonus { get; private set; }

    public List<int> _timeBonusMin { get; private set; }

    public List<float> _timeBonusPercent { get; private set; }

    public List<string> _dailyMission { get; private set; }

    public float _balloonStayTime { get; private set; }

    public float _fullBannerDelay { get; private set; }

    public string _marketUrl { get; private set; }

    public List<RESTAURANT_CONFIG> _restaurantConfig { get; private set; }

    public int _cardShopOpen { get; private set; }

    public int _firstItemCount { get; private set; }

    public int _balloonCount { get; private set; }

    public int _cardCollectBonus { get; private set; }

    public DBLuckySetting _luckySetting { get; private set; }

    public int _matchHintCount { get; private set; }

    public string _fbShareUrl { get; private set; }

    public string AppVersion { get; private set; }

    /// <summary>
    /// Indexed by DayOfWeek value, Sunday being 0, and read by CheckLuckyCardEnable.
    /// </summary>
    private List<bool> _luckyCardDay;

    /// <summary>
    /// MailBox entries are loaded only when the server's MailBoxCheck flag is true; otherwise
    /// _mailBoxes keeps its previous value, null at start.
    /// </summary>
    private bool _mailBoxesCheck = default;
    private List<MailBox> _mailBoxes = default;

    private List<CRibbonData[]> _ribbonData;

    /// <summary>
    /// Defaults used whenever the fetch is skipped, fails or stops partway; the initial market URL
    /// is also handed to AppManager here.
    /// </summary>
    protected override void Init()
    {
        _os = _aos;
        _calteTecPage = "https://store.example/apps/dev?id=example-developer";
        _marketUrl = "https://store.example/apps/details?id=com.example.cookingtown";
        UnitySingleton<AppManager>.Instance.SetMarketUrl(_marketUrl);

        _dailyMissionStarCount = 5;
        _dailyMissionRewardCount = 5;
        _winsInARowRewardCount = 10;
        _rotateOrEmptyCoin = 2;
        _upToResultCoin = 5;
        _downFromWasteCoin = 1;
        _appearOneCircleCoin = -3;
        _comboCompleteCoin = 7;

        _threeCardBonus = 0.5f;
        // These array lengths also fix how many entries OnConfigData reads: 3 banner counts, 5
        // daily reward coins and 3 balloon times.
        _gameCountFullBanner = new int[3] { 5, 4, 3 };
        _dailyRewardCoin = new int[5] { 300, 500, 700, 900, 1500 };
        _balloonAppearTime = new float[3] { 90f, 90f, 90f };
        _balloonFirstAppearTime = 45f;
        _balloonStayTime = 15f;
        _timeBonusMin = new List<int>();
        _timeBonusPercent = new List<float>();
        // _timeBonusMin and _timeBonusPercent are parallel lists, so the loop below adds one 0.85
        // entry for each of the six thresholds.
        _timeBonusMin.Add(2000);
        _timeBonusMin.Add(800);
        _timeBonusMin.Add(350);
        _timeBonusMin.Add(150);
        _timeBonusMin.Add(60);
        _timeBonusMin.Add(25);
        for (int i = 0; i < _timeBonusMin.Count; i++)
        {
            _timeBonusPercent.Add(0.85f);
        }

        _fullBannerDelay = 15f;

        _cardShopOpen = 3;
        _firstItemCount = 5;
        _balloonCount = 2;
        _cardCollectBonus = 50;

        _luckyCardDay = new List<bool>();
        // Saturday is 6, so the loop adds seven entries, one per weekday, all disabled.
        for (int i = 0; i < (int)System.DayOfWeek.Saturday + 1; i++)
        {
            _luckyCardDay.Add(false);
        }

        _matchHintCount = 5;

        _fbShareUrl = "https://social.example/sharer/sharer.php?u=https%3A%2F%2Fvideos.example%2Fcookingtown%2F";
    }

    /// <summary>
    /// Does nothing when already initialized or offline. When dependencies need fixing,
    /// InitializeFirebase runs later in the ContinueWith continuation, so _reference can still be
    /// null when this returns.
    /// </summary>
    public void FirebaseDataInit()
    {
        if (_isInit)
        {
            return;
        }

        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            return;
        }

        // The editor database URL is set before any FirebaseDatabase access so the default
        // instance resolves in the editor.
        FirebaseEditorExtensions.SetEditorDatabaseUrl(FirebaseApp.DefaultInstance, "https://YOUR-PROJECT-ID.firebaseio.com/");

        dependencyStatus = FirebaseApp.CheckDependencies();
        if (dependencyStatus != DependencyStatus.Available)
        {
            FirebaseApp.FixDependenciesAsync().ContinueWith(task => {
                dependencyStatus = FirebaseApp.CheckDependencies();
                if (dependencyStatus == DependencyStatus.Available)
                    InitializeFirebase();
            });
        }
        else
            InitializeFirebase();

    }

    /// <summary>
    /// Keeps an existing reference and marks the manager initialized.
    /// </summary>
    private void InitializeFirebase()
    {
        if (_reference == null)
        {
            _reference = FirebaseDatabase.DefaultInstance.RootReference;
        }

        _isInit = true;
    }

    /// <summary>
    /// Resets the done flag, then finishes at once with defaults when offline or when no reference
    /// could be obtained. Otherwise it starts the timer and the poller, which share _getConfigData.
    /// </summary>
    public void GetConfigData()
    {
        _getConfigData = false;
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            _getConfigData = true;

            if (onCompleteConfigData != null)
            {
                onCompleteConfigData();
            }

            return;
        }

        if (_reference == null)
        {
            FirebaseDataInit();
        }

        // A second check covers the asynchronous dependency fix, where FirebaseDataInit returns
        // before _reference is assigned.
        if (_reference == null)
        {

            _getConfigData = true;

            if (onCompleteConfigData != null)
            {
                onCompleteConfigData();
            }

            return;
        }

        // Stored before starting so OnConfigData can stop this exact coroutine.
        _waitLimitTime = WaitLimitTimeProc();
        StartCoroutine(_waitLimitTime);

        StartCoroutine(WaitConfigDataProc(_reference.Child(_configData).GetValueAsync()));
    }

    /// <summary>
    /// Polls once per frame so OnConfigData runs inside the coroutine on Unity's main thread, not
    /// on the task's thread.
    /// </summary>
    private IEnumerator WaitConfigDataProc(System.Threading.Tasks.Task<DataSnapshot> task)
    {
        while (!task.IsCompleted)
        {
            yield return null;
        }

        OnConfigData(task);
    }

    /// <summary>
    /// Accumulates frame time; after 15 seconds it only sets the done flag, and the callback still
    /// waits for the task to end.
    /// </summary>
    private IEnumerator WaitLimitTimeProc()
    {
        float fs = 0f;
        while(fs < 15f)
        {
            fs += Time.deltaTime;
            yield return null;
        }

        _getConfigData = true;

        _waitLimitTime = null;
    }

    /// <summary>
    /// If the timer already expired, the snapshot is discarded and only the callback is raised. A
    /// faulted task keeps the defaults. On success, each value is read in order; an exception from
    /// a missing node or bad format stops parsing there, keeping values already read and leaving
    /// later fields unchanged.
    /// </summary>
    private void OnConfigData(System.Threading.Tasks.Task<DataSnapshot> task)
    {
        if (_getConfigData)
        {
            if (onCompleteConfigData != null)
            {
                onCompleteConfigData();
            }

            return;
        }

        _successGetFirebaseData = !task.IsFaulted;
        if (_successGetFirebaseData)
        {
            try
            {
                if (_waitLimitTime != null)
                {
                    StopCoroutine(_waitLimitTime);
                    _waitLimitTime = null;
                }

                string[] myVersionParts = "1.2.6".Split('.');

                string[] serverVersionParts = task.Result.Child(string.Format("{0}/{1}", _os, _version)).Value.ToString().Split('.');

                string strServerVersion = string.Empty;
                string strMyVersion = string.Empty;
                // Versions are flattened into integers. With a one-digit last part a 0 is
                // inserted, so 1.2.6 becomes 1206; otherwise the parts are joined, so 1.2.12
                // becomes 1212. A server value such as 1.2 indexes a missing part and throws into
                // the catch.
                if (myVersionParts[myVersionParts.Length - 1].Length == 1)
                {
                    strMyVersion = string.Format("{0}{1}0{2}", myVersionParts[0], myVersionParts[1], myVersionParts[2]);
                }
                else
                {
                    for (int i = 0; i < myVersionParts.Length; i++)
                    {
                        strMyVersion = string.Format("{0}{1}", strMyVersion, myVersionParts[i]);
                    }
                }

                if (serverVersionParts[serverVersionParts.Length - 1].Length == 1)
                {
                    strServerVersion = string.Format("{0}{1}0{2}", serverVersionParts[0], serverVersionParts[1], serverVersionParts[2]);
                }
                else
                {
                    for (int i = 0; i < serverVersionParts.Length; i++)
                    {
                        strServerVersion = string.Format("{0}{1}", strServerVersion, serverVersionParts[i]);
                    }

                }

                // int.Parse throws on any non-digit text, which also ends parsing through the
                // catch.
                int myVersion = int.Parse(strMyVersion);
                int serverVersion = int.Parse(strServerVersion);

                // The fetched URL replaces the default and is pushed to AppManager again.
                _marketUrl = task.Result.Child(string.Format("{0}/{1}", _os, _strMarketUrl)).Value.ToString();
                UnitySingleton<AppManager>.Instance.SetMarketUrl(_marketUrl);

                _dailyMissionRewardCount = System.Convert.ToInt32(task.Result.Child(string.Format("{0}/{1}", _common, _dailyMissionReward)).Value.ToString());
                _dailyMissionStarCount = System.Convert.ToInt32(task.Result.Child(string.Format("{0}/{1}", _common, _dailyMissionStar)).Value.ToString());
                _winsInARowRewardCount = System.Convert.ToInt32(task.Result.Child(string.Format("{0}/{1}", _common, _winsInARowReward)).Value.ToString());
                _rotateOrEmptyCoin = System.Convert.ToInt32(task.Result.Child(string.Format("{0}/{1}", _common, _strRotateOrEmpty)).Value.ToString());
                _upToResultCoin = System.Convert.ToInt32(task.Result.Child(string.Format("{0}/{1}", _common, _strUpToResult)).Value.ToString());
                _downFromWasteCoin = System.Convert.ToInt32(task.Result.Child(string.Format("{0}/{1}", _common, _strDownFromWaste)).Value.ToString());
                _appearOneCircleCoin = System.Convert.ToInt32(task.Result.Child(string.Format("{0}/{1}", _common, _strAppearOneCircle)).Value.ToString());
                _comboCompleteCoin = System.Convert.ToInt32(task.Result.Child(string.Format("{0}/{1}", _common, _strComboComplete)).Value.ToString());

                _threeCardBonus = System.Convert.ToSingle(task.Result.Child(string.Format("{0}/{1}", _common, _strThreeCardBonus)).Value.ToString());

                _firstItemCount = System.Convert.ToInt32(task.Result.Child(string.Format("{0}/{1}", _common, _strFirstItemCount)).Value.ToString());

                if (_gameCountFullBanner == null)
                {
                    _gameCountFullBanner = new int[3];
                }

                // The loop runs over the array's current length, so extra server entries are
                // ignored and a shorter server list throws on the first missing index.
                for (int i = 0; i < _gameCountFullBanner.Length; i++)
                {
                    _gameCountFullBanner[i] = System.Convert.ToInt32(task.Result.Child(string.Format("{0}/{1}/{2}", _os, _strGameCountFullBanner, i)).Value.ToString());
                }

                if (_dailyRewardCoin == null)
                {
                    _dailyRewardCoin = new int[5];
                }

                for (int i = 0; i < _dailyRewardCoin.Length; i++)
                {
                    _dailyRewardCoin[i] = System.Convert.ToInt32(task.Result.Child(string.Format("{0}/{1}/{2}", _common, _strDailyRewardCoin, i)).Value.ToString());
                }

                if (_balloonAppearTime == null)
                {
                    _balloonAppearTime = new float[3];
                }

                for (int i = 0; i < _balloonAppearTime.Length; i++)
                {
                    _balloonAppearTime[i] = System.Convert.ToSingle(task.Result.Child(string.Format("{0}/{1}/{2}", _common, _strBalloonAppearTime, i)).Value.ToString());
                }

                _balloonFirstAppearTime = System.Convert.ToSingle(task.Result.Child(string.Format("{0}/{1}", _common, _strBalloonFirstAppearTime)).Value.ToString());

                _balloonStayTime = System.Convert.ToSingle(task.Result.Child(string.Format("{0}/{1}", _common, _strBalloonStayTime)).Value.ToString());

                _balloonCount = System.Convert.ToInt32(task.Result.Child(string.Format("{0}/{1}", _common, _strBalloonCount)).Value.ToString());

                _calteTecPage = task.Result.Child(string.Format("{0}/{1}", _os, _strCalteTecPage)).Value.ToString();

                _cardShopOpen = System.Convert.ToInt32(task.Result.Child(string.Format("{0}/{1}", _common, _strCardShopOpen)).Value.ToString());

                _cardCollectBonus = System.Convert.ToInt32(task.Result.Child(string.Format("{0}/{1}", _common, _strCardCollectBonus)).Value.ToString());

                _matchHintCount = System.Convert.ToInt32(task.Result.Child(string.Format("{0}/{1}", _common, _strMatchHintCount)).Value.ToString());

                _fbShareUrl = task.Result.Child(string.Format("{0}/{1}", _common, _strFbShareUrl)).Value.ToString();


                // These lists are replaced whole rather than filled in place, so their lengths
                // come from the server JSON.
                string rawJson = task.Result.Child(string.Format("{0}/{1}", _common, _strMenuPrice)).GetRawJsonValue();
                _menuPrice = Newtonsoft.Json.JsonConvert.DeserializeObject<List<int>>(rawJson);

                rawJson = task.Result.Child(string.Format("{0}/{1}", _common, _strCardDeck)).GetRawJsonValue();
                _cardDeckPrice = Newtonsoft.Json.JsonConvert.DeserializeObject<List<int>>(rawJson);

                rawJson = task.Result.Child(string.Format("{0}/{1}", _common, _strCardDeckCoinBonus)).GetRawJsonValue();
                _cardDeckCoinBonus = Newtonsoft.Json.JsonConvert.DeserializeObject<List<int>>(rawJson);

                rawJson = task.Result.Child(string.Format("{0}/{1}", _common, _strRestaurantConfig)).GetRawJsonValue();
                _restaurantConfig = Newtonsoft.Json.JsonConvert.DeserializeObject<List<RESTAURANT_CONFIG>>(rawJson);

                _mailBoxesCheck = Convert.ToBoolean(task.Result.Child(string.Format("{0}/{1}", _common, _strMailBoxCheck)).Value.ToString());
                if (_mailBoxesCheck == true)
                {
                    // MailBox sits directly under ConfigData, not under COMMON.
                    rawJson = task.Result.Child(string.Format("{0}", _mailBox)).GetRawJsonValue();
                    _mailBoxes = Newtonsoft.Json.JsonConvert.DeserializeObject<List<MailBox>>(rawJson);
                }

                rawJson = task.Result.Child(string.Format("{0}/{1}", _common, _strRibbon)).GetRawJsonValue();
                _ribbonData = Newtonsoft.Json.JsonConvert.DeserializeObject<List<CRibbonData[]>>(rawJson);


                // The two parallel time-bonus lists are taken from separate nodes; their counts
                // are not compared here.
                rawJson = task.Result.Child(string.Format("{0}/{1}", _common, _strTimeBonusMin)).GetRawJsonValue();
                _timeBonusMin = Newtonsoft.Json.JsonConvert.DeserializeObject<List<int>>(rawJson);
                rawJson = task.Result.Child(string.Format("{0}/{1}", _common, _strTimeBonusPercent)).GetRawJsonValue();
                _timeBonusPercent = Newtonsoft.Json.JsonConvert.DeserializeObject<List<float>>(rawJson);


                _fullBannerDelay = System.Convert.ToSingle(task.Result.Child(string.Format("{0}/{1}", _common, _strFullbannerDelay)).Value.ToString());


                rawJson = task.Result.Child(string.Format("{0}/{1}", _common, _strDailyMission)).GetRawJsonValue();
                _dailyMission = Newtonsoft.Json.JsonConvert.DeserializeObject<List<string>>(rawJson);
                


                // Replaces the seven-entry default with the server list, whose length
                // CheckLuckyCardEnable bounds-checks.
                rawJson = task.Result.Child(string.Format("{0}/{1}", _common, _strLuckyCardEnable)).GetRawJsonValue();
                _luckyCardDay = Newtonsoft.Json.JsonConvert.DeserializeObject<List<bool>>(rawJson);

                rawJson = task.Result.Child(string.Format("{0}/{1}", _common, _strLuckySetting)).GetRawJsonValue();
                _luckySetting = Newtonsoft.Json.JsonConvert.DeserializeObject<DBLuckySetting>(rawJson);

                AppVersion = task.Result.Child(string.Format("{0}/{1}", _os, _strAppVersion)).Value.ToString();
            }
            catch (System.Exception)
            {
            }
        }

        // Reached after a faulted task, after a caught exception and after a full read alike.
        _getConfigData = true;
        if (onCompleteConfigData != null)
        {
            onCompleteConfigData();
        }
    }

    /// <summary>
    /// Merges the items of every mail that IsValidMail accepts into one CRecieveItem, and returns
    /// null when no mail list is loaded or no mail is valid.
    /// </summary>
    public CRecieveItem CheckMailBox()
    {
        if(_mailBoxes == null)
        {
            return null;
        }
        
        CRecieveItem recieveItem = null;
        MailBox mailBox = null;
        // Starts from the saved id and is raised to the largest MailBoxId among valid mails.
        int mailBoxId = UnitySingleton<AppManager>.Instance.UserSystem.mailBoxId;

        for(int i = 0; i < _mailBoxes.Count; i++)
        {
            mailBox = _mailBoxes[i];
            if (mailBox.IsValidMail())
            {
                if(mailBoxId < mailBox.MailBoxId)
                {
                    mailBoxId = mailBox.MailBoxId;
                }

                if(recieveItem == null)
                {
                    recieveItem = new CRecieveItem();
                }

                // ItemIds and ItemCnt are paired by index; ids outside the five handled cases are
                // skipped.
                for (int j = 0; j < mailBox.ItemIds.Count; j++)
                {
                    switch (mailBox.ItemIds[j])
                    {
                        case MAILBOX_ITEM.COIN:
                            recieveItem.SetCoin(mailBox.ItemCnt[j]);
                            break;
                        case MAILBOX_ITEM.STAR:
                            recieveItem.SetStar(mailBox.ItemCnt[j]);
                            break;
                        case MAILBOX_ITEM.UNDO:
                            recieveItem.SetUndo(mailBox.ItemCnt[j]);
                            break;
                        case MAILBOX_ITEM.HINT:
                            recieveItem.SetHint(mailBox.ItemCnt[j]);
                            break;
                        case MAILBOX_ITEM.SHUFFLE:
                            recieveItem.SetShuffle(mailBox.ItemCnt[j]);
                            break;
                    }
                }
            }
        }

        // The raised id is stored and saved only when at least one valid mail was found.
        if(recieveItem != null)
        {
            UnitySingleton<AppManager>.Instance.UserSystem.SetMailBoxId(mailBoxId);

            UnitySingleton<AppManager>.Instance.UserSystemSave();
        }

        return recieveItem;
    }

    /// <summary>
    /// Sunday is 0 and Saturday 6, so on a Wednesday index 3 is read; a server list too short for
    /// that day yields false.
    /// </summary>
    public bool CheckLuckyCardEnable()
    {
        int day = FastEnumConvert.ToInt32(UnitySingleton<AppManager>.Instance.Now.DayOfWeek);
        if (_luckyCardDay.Count > day)
        {
            return _luckyCardDay[day];
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Pushes the fetched collections into DataManager and other singletons, skipping each one that
    /// is still null so the receivers keep their current data.
    /// </summary>
    public void RefreshData()
    {
        if (_menuPrice != null)
        {
            UnitySingleton<DataManager>.Instance.SetMenuPriceData(_menuPrice);
        }

        if (_restaurantConfig != null)
        {
            UnitySingleton<DataManager>.Instance.SetRestaurantConfig(_restaurantConfig);

            UICookingTower cookingTower = UICookingTower.Instance;
            if(cookingTower != null)
            {
                cookingTower.RefreshCookStoreTime();
            }
        }

        if (_cardDeckPrice != null)
        {
            UnitySingleton<DataManager>.Instance.RefreshCardDeckPrice(_cardDeckPrice);
        }

        if (_cardDeckCoinBonus != null)
        {
            UnitySingleton<DataManager>.Instance.RefreshCardDeckCoinBonus(_cardDeckCoinBonus);
        }

        // Passed without a null check, although no default is set for _dailyMission in Init.
        UnitySingleton<DataManager>.Instance.RefreshDailyMissionDescValue(_dailyMission);

        UnitySingleton<CardManager>.Instance.RefreshScoreData();

        if(_luckySetting != null)
        {
            // The static spin cost is set before the full setting is handed to DataManager.
            UserLuckyCardData.LUCKY_STAR_COST = _luckySetting.SpinCost;
            UnitySingleton<DataManager>.Instance.SetLuckySettingData(_luckySetting);
        }

        if(_ribbonData != null)
        {
            UnitySingleton<DataManager>.Instance.SetCookRibbonData(_ribbonData);
        }
    }
}
