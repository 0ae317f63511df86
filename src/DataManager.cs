/*
 * Loads the game's static data tables from JSON text assets into in-memory dictionaries and lists,
 * then answers lookups over them for cards, cooking, daily and lucky rewards, in-app purchases,
 * missions, tables, texts, tutorials and background music. Init starts LoadData, which runs every
 * table loader in a fixed order and sets IsLoadedData so later calls skip reloading until
 * ClearData resets the flag. Several Set and Refresh methods overwrite loaded values with
 * caller-supplied numbers, matching entries either by id or by list position. The static prefs
 * helpers store byte payloads AES-encrypted and Base64-encoded in PlayerPrefs under a hashed key
 * name, and read a file of the same hashed name when no such pref exists.
 */
using UnityEngine;
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;

/// <summary>
/// Reached through UnitySingleton&lt;DataManager&gt;.Instance. Each table field is filled only by
/// its loader; a loader whose asset text is missing or empty leaves that field as it was, so the
/// field keeps its initializer value or the table from an earlier load.
/// </summary>
public class DataManager : UnitySingleton<DataManager> 
{
    // 암호키
    public const string CryptDataKey = "CRYPT_KEY_PLACEHOLDER";
    /// <summary>
    /// Same value as CryptDataKey. The prefs helpers use CryptDataKey for both encryption and
    /// decryption, so changing it leaves previously stored prefs unreadable.
    /// </summary>
    public const string CRYPT_PASS = CryptDataKey;

    // 로딩 완료 체크.
    public bool IsLoadedData;

    /// <summary>
    /// Holds 39 ascending thresholds from 0 to 10000. Readonly stops the field from being
    /// reassigned, but the array's elements can still be changed.
    /// </summary>
    public readonly int[] _winningStreakRange = new int[] { 0, 5, 10, 15, 20, 30, 40, 50, 70, 90, 120, 150, 200, 250, 350, 450, 550, 650, 750, 850, 1000, 1500, 2000, 2500, 3000, 3500, 4000, 4500, 5000, 5500, 6000, 6500, 7000, 7500, 8000, 8500, 9000, 9500, 10000 };
	
	#region BGM DATA
	/// <summary>
	/// Keyed by id. ToDictionary throws ArgumentException if two rows share an id.
	/// </summary>
	private Dictionary<int, ExportBgmList> exportBgmListDic = new Dictionary<int, ExportBgmList>();
	
	/// <summary>
	/// A missing asset keeps the current dictionary. CheckBgmList runs in both cases, and it runs
	/// only after the dictionary has been assigned.
	/// </summary>
	private void LoadBGMListData()
	{
		string data_str = ResourceHelper.LoadAssetText("JsonData/ExportBgmList");
		if (!string.IsNullOrEmpty(data_str))
		{
			var py_data = JsonHelper.DeserializeObject<List<ExportBgmList>>(data_str);
			exportBgmListDic = py_data.ToDictionary(i => i.id);
		}
		
		UnitySingleton<AppManager>.Instance.UserOption.CheckBgmList();
	}
	
	/// <summary>
	/// Returns a new list built from the dictionary values, so callers can change it without
	/// touching the table. The null branch is reached only if the field is null, and neither the
	/// initializer nor ToDictionary leaves it null.
	/// </summary>
	public List<ExportBgmList> GetBgmList()
	{
		if(null != exportBgmListDic)
		return exportBgmListDic.Values.ToList();
		
		return null;
	}
	#endregion
	
    #region CARD DATA
    /// <summary>
    /// Deck rows keyed by sid. The Refresh methods below overwrite cost and effect in place.
    /// </summary>
    private Dictionary<int, ExportCardDeck> exportCardDeckDic = new Dictionary<int, ExportCardDeck>();
    /// <summary>
    /// Per-deck colour, number position and flag values keyed by sid, read by the colour, position
    /// and Is* helpers.
    /// </summary>
    private Dictionary<int, ExportCardDeckProperty> exportCardDeckPropertyDic = new Dictionary<int, ExportCardDeckProperty>();
	/// <summary>
	/// Name and description rows keyed by sid.
	/// </summary>
	private Dictionary<int, ExportCardDeckText> exportCardDeckTextyDic = new Dictionary<int, ExportCardDeckText>();
	/// <summary>
	/// Flat reward list. Several rows may share a sid, and they are searched linearly by id or sid.
	/// </summary>
	private List<ExportCardReward> exportCardRewardList = new List<ExportCardReward>();

    /// <summary>
    /// Four independent tables; each missing asset leaves only its own table unchanged. Duplicate
    /// sids in the three keyed tables make ToDictionary throw.
    /// </summary>
    private void LoadCardData()
    {
        string data_str = ResourceHelper.LoadAssetText("JsonData/ExportCardDeck");
        if(!string.IsNullOrEmpty(data_str))
        {
            List<ExportCardDeck> py_data = JsonHelper.DeserializeObject<List<ExportCardDeck>>(data_str);
            exportCardDeckDic = py_data.ToDictionary(i => i.sid);
        }
		
		data_str = ResourceHelper.LoadAssetText("JsonData/ExportCardProperty");
        if(!string.IsNullOrEmpty(data_str))
        {
            var py_data = JsonHelper.DeserializeObject<List<ExportCardDeckProperty>>(data_str);
            exportCardDeckPropertyDic = py_data.ToDictionary(i => i.sid);
        }
		
		data_str = ResourceHelper.LoadAssetText("JsonData/ExportCardText");
        if(!string.IsNullOrEmpty(data_str))
        {
            var py_data = JsonHelper.DeserializeObject<List<ExportCardDeckText>>(data_str);
            exportCardDeckTextyDic = py_data.ToDictionary(i => i.sid);
        }
		
		data_str = ResourceHelper.LoadAssetText("JsonData/ExportCardReward");
		if (!string.IsNullOrEmpty(data_str))
		{
			exportCardRewardList = JsonHelper.DeserializeObject<List<ExportCardReward>>(data_str);
		}
    }
    
    /// <summary>
    /// Returns null for an unknown id. GetCardColor and GetCardName index the dictionaries directly
    /// and throw instead.
    /// </summary>
    public ExportCardDeck GetCardDeckData(int _id)
    {
        if (exportCardDeckDic.ContainsKey(_id))
            return exportCardDeckDic[_id];
        else
            return null;
    }
    
    /// <summary>
    /// Returns a new list each call, so callers can change it without touching the table.
    /// </summary>
    public List<ExportCardDeck> GetAllCardDeckDataToList()
    {
        return exportCardDeckDic.Values.ToList();
    }	

    // 유저의 럭키 카드 덱 리스트 (이벤트 제외)
    public List<ExportCardDeck> GetUserLuckCardDeckList()
    {
		// Owned decks (sid in cardOwnDeck) are always listed. Unowned decks are dropped when their
		// cost kind is NONE, FREE_HIDE_STORECLEAR with costValue ≥ 1000, or FREE with costValue
		// exactly 2, or when limitdate parses to a time before AppManager.Now. For example, an
		// unowned IAB deck with no limitdate is kept here, but GetUserCardDeckList drops it.
		UserItemData userItem = UnitySingleton<AppManager>.Instance.UserItem;
        List<ExportCardDeck> list = new List<ExportCardDeck>();
        foreach(KeyValuePair<int, ExportCardDeck> pair in exportCardDeckDic)
        {
            ExportCardDeck data = pair.Value;

            if (!userItem.cardOwnDeck.Contains(data.sid))
            {
				if (data.costkind == CARD_COST_KIND.NONE)
					continue;

				// 럭키에서 안보이는것 체크
				if (data.costkind == CARD_COST_KIND.FREE_HIDE_STORECLEAR && data.costValue >= 1000)
					continue;
				
				if (data.costkind == CARD_COST_KIND.FREE && data.costValue == 2)
					continue;
				
                DateTime limitTime;
                // An empty limitdate, or one that does not parse, means no expiry.
                // DateTime.TryParse reads the string using the current culture.
                if (!string.IsNullOrEmpty(data.limitdate) && DateTime.TryParse(data.limitdate, out limitTime))
                {
                    // The comparison is strict, so a deck whose limit equals Now exactly is still
                    // listed.
                    if (limitTime.Ticks < UnitySingleton<AppManager>.Instance.Now.Ticks)
                        continue;
                }
            }
			
			list.Add(data);
        }
        return list;
    }

	// 카드 상점에 보일수 있는 카드 리스트
    public List<ExportCardDeck> GetUserCardDeckList()
    {
		// Owned decks are always listed. Unowned decks are dropped for NONE, IAB, FREE_HIDE and
		// FREE_HIDE_STORECLEAR, and for FREE only when costValue is 2. Every other unowned deck
		// goes on to the expiry check below.
		UserItemData userItem = UnitySingleton<AppManager>.Instance.UserItem;
        List<ExportCardDeck> list = new List<ExportCardDeck>();
        foreach(KeyValuePair<int, ExportCardDeck> pair in exportCardDeckDic)
        {
            ExportCardDeck data = pair.Value;

            if (!userItem.cardOwnDeck.Contains(data.sid))
            {
				switch(data.costkind)
				{
					case CARD_COST_KIND.NONE:
						// Inside the switch, continue applies to the foreach, so the deck is
						// skipped. A break would instead fall through to the date check.
						continue;
					
					case CARD_COST_KIND.FREE:
						if (data.costValue == 2)
							continue;
						// Breaking out of the switch sends a FREE deck with any other costValue on
						// to the expiry check.
						break;

					case CARD_COST_KIND.IAB:
						continue;
					
					case CARD_COST_KIND.FREE_HIDE:
						continue;
					
					case CARD_COST_KIND.FREE_HIDE_STORECLEAR:
						continue;
				}
				
                DateTime limitTime;
                if (!string.IsNullOrEmpty(data.limitdate) && DateTime.TryParse(data.limitdate, out limitTime))
                {
                    if (limitTime.Ticks < UnitySingleton<AppManager>.Instance.Now.Ticks)
                        continue;
                }
            }
			
			list.Add(data);
        }
        return list;
    }

	public int CardCount
	{
		// Counts every loaded deck, whether or not the store lists it.
		get { return exportCardDeckDic.Count; }
	}
	
    /// <summary>
    /// Indexes the property table directly, so an unknown id throws KeyNotFoundException. WHITE
    /// selects the r-prefixed channels, and any other value selects the b-prefixed ones. Each 0–255
    /// channel is divided by 255: rr=255, rg=128, rb=0 gives (1, 0.502, 0, 1).
    /// </summary>
    public Color GetCardColor(int id, CARD_NUMBER_COLOR color)
    {
        ExportCardDeckProperty property = exportCardDeckPropertyDic[id];
        if(color == CARD_NUMBER_COLOR.WHITE)
        {
            return new Color(property.rr / 255f, property.rg / 255f , property.rb / 255f, 1f);
        }
        else
        {
            return new Color(property.br / 255f, property.bg / 255f , property.bb / 255f, 1f);
        }
    }
    
    /// <summary>
    /// Throws KeyNotFoundException for an id with no text row.
    /// </summary>
    public string GetCardName(int id)
    {
        return exportCardDeckTextyDic[id].Name;
    }
    
    public string GetCardDesc(int id)
    {
        return exportCardDeckTextyDic[id].Desc;
    }
    
    /// <summary>
    /// px and py become x and y, with z fixed at 0. An unknown id throws.
    /// </summary>
    public Vector3 GetCardNumberPos(int id)
    {
        ExportCardDeckProperty property = exportCardDeckPropertyDic[id];
        return new Vector3(property.px, property.py, 0f);
    }

    /// <summary>
    /// Returns the x and y fields. An unknown id throws.
    /// </summary>
    public Dimension GetCardNumDimension(int id)
    {
        ExportCardDeckProperty property = exportCardDeckPropertyDic[id];
        return new Dimension(property.x, property.y);
    }

    /// <summary>
    /// True when the jqk field is nonzero; false for zero or for an id with no property row.
    /// </summary>
    public bool IsNoJQK(int id)
    {
		if (!exportCardDeckPropertyDic.ContainsKey(id))
			return false;
		
        return exportCardDeckPropertyDic[id].jqk == 0 ? false : true;
    }

    /// <summary>
    /// True when front is nonzero; false for zero or for an unknown id.
    /// </summary>
    public bool IsDoubleFront(int id)
    {
		if (!exportCardDeckPropertyDic.ContainsKey(id))
			return false;
		
        return exportCardDeckPropertyDic[id].front == 0 ? false : true;
    }

    /// <summary>
    /// List position i is applied to sid i+1. For example, [300, 500] sets sid 1's cost to 300 and
    /// sid 2's to 500. Positions whose sid is not loaded are skipped, and decks with sids above the
    /// list length keep their cost.
    /// </summary>
    public void RefreshCardDeckPrice(List<int> priceList)
    {
        int id = 0;
        for (int i = 0; i < priceList.Count; ++i)
        {
            id = i + 1;
            if (exportCardDeckDic.ContainsKey(id))
            {
                ExportCardDeck exportCardDeckData = exportCardDeckDic[id];

                exportCardDeckData.cost = priceList[i];

                // Storing the value back keeps the dictionary updated even if ExportCardDeck is a
                // value type; for a reference type it stores the same object again.
                exportCardDeckDic[id] = exportCardDeckData;
            }
        }
    }

    /// <summary>
    /// Uses the same position-to-sid mapping as RefreshCardDeckPrice, but writes the effect field.
    /// </summary>
    public void RefreshCardDeckCoinBonus(List<int> coinBonusList)
    {
        int id = 0;
        for (int i = 0; i < coinBonusList.Count; ++i)
        {
            id = i + 1;
            if (exportCardDeckDic.ContainsKey(id))
            {
                ExportCardDeck exportCardDeckData = exportCardDeckDic[id];

                exportCardDeckData.effect = coinBonusList[i];

                exportCardDeckDic[id] = exportCardDeckData;
            }
        }
    }
	
	/// <summary>
	/// True only when the property row's number equals 2; false for unknown ids.
	/// </summary>
	public bool IsTwoNumber(int id)
	{
		if (exportCardDeckPropertyDic.ContainsKey(id))
		{
			var property = exportCardDeckPropertyDic[id];
			if (property.number.Equals(2))
				return true;
		}
		return false;
	}
	
	/// <summary>
	/// True only when acard equals 1; false for unknown ids.
	/// </summary>
	public bool IsAcard(int id)
	{
		if (exportCardDeckPropertyDic.ContainsKey(id))
		{
			var property = exportCardDeckPropertyDic[id];
			if (property.acard.Equals(1))
				return true;
		}
		return false;
	}
		
	/// <summary>
	/// Returns 2 when the id has no property row.
	/// </summary>
	public int CardNumberIndex(int id)
	{
		if (exportCardDeckPropertyDic.ContainsKey(id))
		{
			var property = exportCardDeckPropertyDic[id];
			return property.nindex;
		}
		return 2;
	}

	/// <summary>
	/// Returns 0 when the id has no property row.
	/// </summary>
	public float GetTenXPos(int id)
	{
		if (exportCardDeckPropertyDic.ContainsKey(id))
		{
			var property = exportCardDeckPropertyDic[id];
			return property.tenposx;
		}
		return 0;
	}
    
	// ================================================================ //
    // 카드 질초 
    // ================================================================ //
	
	public ExportCardReward GetCardRewardById(int id)
	{
		// Returns the first reward with this id, or null.
		return exportCardRewardList.Find(a => a.id == id);
	}
    
    public List<ExportCardReward> GetCardRewardBySid(int sid)
    {
        // Returns every reward row for the deck, or an empty list.
        return exportCardRewardList.FindAll(a => a.sid == sid);
    }
    #endregion  //end CARD DATA

    #region COOK DATA
    /// <summary>
    /// Static, so it is shared across instances and survives ClearData and reloads. It changes only
    /// through SetCookMenuSale and always stays within 0–100.
    /// </summary>
    public static int CookMenuSalePercent { get; private set; }
    
    /// <summary>
    /// Keyed by text id. It has no initializer, so the cook text getters throw until LoadCookData
    /// has read the asset.
    /// </summary>
    private Dictionary<string, ExportCookText> exportCookTextDic;
    [SerializeField]
    private List<ExportCookTheme> exportCookThemeList;
    [SerializeField]
    private List<ExportCookStore> exportCookStoreList;
    [SerializeField]
    private List<ExportCookRibbon> exportCookRibbonList;
    [SerializeField]
    private List<ExportCookMenu> exportCookMenuList;
    [SerializeField]
    private List<ExportCookGuest> exportCookGuestList;
    [SerializeField]
    private List<ExportCookGuestTalk> exportCookGuestTalkList;
    [SerializeField]
    private List<ExportCookReward> exportCookRewardList;

    // 현재 해금되어있는 레스토랑 데이터
    public ExportCookStore CurrentCookStore
    {
        // Scans from the end of the list, so it returns the last store in list order that is
        // unlocked and has at least one menu. For example, with [A unlocked with 3 menus, B
        // unlocked with 0 menus, C locked], it returns A. It returns null if no store qualifies or
        // the list is null.
        get
        {
            if (null != exportCookStoreList)
            {
                for (int i = exportCookStoreList.Count - 1; i >= 0; --i)
                {
                    ExportCookStore store = exportCookStoreList[i];
                    if (store.IsUnlock && store.MenuCount > 0)
                        return store;
                }
            }
            return null;
        }
    }

    // 쿠킹게임1 데이터를 로드한다.
    private void LoadCookData()
    {
		// Loads seven cook tables and then links them. The linking loops index exportCookMenuList
		// and exportCookStoreList directly, so the menu and store assets must load for this method
		// to finish.
		string data_str;
		
        data_str = ResourceHelper.LoadAssetText("JsonData/ExportCookText");
        if (!string.IsNullOrEmpty(data_str))
        {
            List<ExportCookText> py_data = JsonHelper.DeserializeObject<List<ExportCookText>>(data_str);
            // Duplicate string ids make ToDictionary throw.
            exportCookTextDic = py_data.ToDictionary(i => i.id);
        }

        // 식사 테마 리스트
        data_str = ResourceHelper.LoadAssetText("JsonData/ExportCookTheme");
        if (!string.IsNullOrEmpty(data_str))
        {
            exportCookThemeList = JsonHelper.DeserializeObject<List<ExportCookTheme>>(data_str);
        }

        // 식당 정보 .
        data_str = ResourceHelper.LoadAssetText("JsonData/ExportCookStore");
        if (!string.IsNullOrEmpty(data_str))
        {
            exportCookStoreList = JsonHelper.DeserializeObject<List<ExportCookStore>>(data_str);
        }

        // 식당별 리본 .
        data_str = ResourceHelper.LoadAssetText("JsonData/ExportCookRibbon");
        if (!string.IsNullOrEmpty(data_str))
        {
            exportCookRibbonList = JsonHelper.DeserializeObject<List<ExportCookRibbon>>(data_str);
        }

        // 식당별 메뉴 .
        data_str = ResourceHelper.LoadAssetText("JsonData/ExportCookMenu");
        if (!string.IsNullOrEmpty(data_str))
        {
            exportCookMenuList = JsonHelper.DeserializeObject<List<ExportCookMenu>>(data_str);
        }

        // 손님
        data_str = ResourceHelper.LoadAssetText("JsonData/ExportCookGuest");
        if (!string.IsNullOrEmpty(data_str))
        {
            exportCookGuestList = JsonHelper.DeserializeObject<List<ExportCookGuest>>(data_str);
            // Sorts by sort ascending and breaks ties by id, so the order is fixed. For example,
            // (sort 1, id 7), (sort 1, id 3), (sort 0, id 9) becomes 9, 3, 7.
            exportCookGuestList.Sort((a,b) => 
            {
                if (a.sort == b.sort)
                    return a.id.CompareTo(b.id);
                return a.sort.CompareTo(b.sort);
            });
        }

        // 손님 대화
        data_str = ResourceHelper.LoadAssetText("JsonData/ExportCookGuestTalk");
        if (!string.IsNullOrEmpty(data_str))
        {
            exportCookGuestTalkList = JsonHelper.DeserializeObject<List<ExportCookGuestTalk>>(data_str);
        }

		// 보상
        data_str = ResourceHelper.LoadAssetText("JsonData/ExportCookReward");
        if (!string.IsNullOrEmpty(data_str))
        {
            exportCookRewardList = JsonHelper.DeserializeObject<List<ExportCookReward>>(data_str);
        }

        // 데이터 연결
        for (int i = 0; i < exportCookMenuList.Count; ++i)
        {
            // unlockTarget is the first menu whose mid equals this menu's unlock_id, or null when
            // there is none.
            ExportCookMenu info = exportCookMenuList[i];
            info.unlockTarget = GetCookMenuById(info.unlock_id);

        }

        for (int i = 0; i < exportCookStoreList.Count; ++i)
        {
            ExportCookStore info = exportCookStoreList[i];
            // The store's ribbons come from GetCookRibbonByStore, so a store with no ribbon rows
            // of its own gets the sid 0 rows. Its menus are every menu row with the same sid.
            info.unlockTarget = GetCookStoreById(info.unlock_id);
            info.ribbonDataList = GetCookRibbonByStore(info.sid);
            info.menuDataList = GetCookStoreMenuList(info.sid);

            // Gives each menu a reference back to the store that owns it.
            if (null != info.menuDataList)
            {
                for (int m = 0; m < info.menuDataList.Count; ++m)
                    info.menuDataList[m].menuStore = info;
            }
        }

        // Applies the user's cleared-menu state only after all menus are linked. This reads
        // AppManager.UserCook, so AppManager must be up before cook data loads.
        CookUserDataApply(UnitySingleton<AppManager>.Instance.UserCook);
    }

    /// <summary>
    /// Sets IsClear on every menu from cookData by mid. A null cookData returns early and leaves
    /// the flags as they were. It can be called again whenever the user's cook data changes.
    /// </summary>
    public void CookUserDataApply(UserCookData cookData)
    {
        if (cookData == null)
            return;

        // 정답 메뉴 클리어 상황을 설정한다.
        for (int i = 0; i < exportCookMenuList.Count; ++i)
        {
            ExportCookMenu info = exportCookMenuList[i];
            info.IsClear = cookData.IsMenuClear(info.mid);
        }
    }

    public void SetCookMenuSale(int percent)
    {
        // Clamps the value: 150 becomes 100, and -5 becomes 0.
        CookMenuSalePercent = Mathf.Clamp(percent, 0, 100);
    }

    public int GetCookMenuSale()
    {
        return CookMenuSalePercent;
    }

    public bool IsCookMenuSale()
    {
        // True for any sale from 1 to 100 percent.
        return CookMenuSalePercent > 0;
    }

    // 쿠킹게임1 텍스트를 찾는다.
    public ExportCookText GetCookTextData(string _id)
    {
        // Throws KeyNotFoundException for an unknown id, unlike GetCookText, which returns null.
        return exportCookTextDic[_id];
    }
	
	public string GetCookText(string _id)
	{
		// Uses AppManager.LanguageCode as the index into the text's per-language array.
		return GetCookText(_id, AppManager.LanguageCode);
	}

    // 쿠킹게임1 텍스트를 찾는다.
    public string GetCookText(string _id, int _index)
    {
        // Returns null for an unknown id. A known id with an index past the end of its text array
        // throws IndexOutOfRangeException.
        if (exportCookTextDic.ContainsKey(_id))
        {
            return exportCookTextDic[_id].text[_index];
        }
        return null;
    }

    #region COOK THEME
    public List<ExportCookTheme> GetCookThemeList()
    {
        return exportCookThemeList;
    }

    public ExportCookTheme GetCookThemeById(int theme_id)
    {
        // Returns the first theme with this theme_id, or null.
        return exportCookThemeList.Find(a => a.theme_id == theme_id);
    }

    public ExportCookTheme GetCookThemeCurrentEvent()
    {
        // Both ends of the date window are inclusive. It returns the first Event theme in list
        // order whose window contains now, or null.
        DateTime kst_now = UnitySingleton<AppManager>.Instance.Now;
        return exportCookThemeList.Find(a => a.type == ThemeType.Event && (a.sdate <= kst_now && kst_now <= a.edate));
    }
    #endregion

    #region COOK STORE
    public List<ExportCookStore> GetCookStoreList()
    {
        return exportCookStoreList;
    }

    public List<ExportCookStore> GetCookStoreListByTheme(int theme_id)
    {
        // Returns every store whose theme matches, or an empty list.
        return exportCookStoreList.FindAll(a => a.theme == theme_id);
    }

    public ExportCookStore GetCookStoreById(int sid)
    {
        // Also used during linking to resolve each store's unlock_id.
        return exportCookStoreList.Find(a => a.sid == sid);
    }

    public ExportCookStore GetCookStoreByUnlockId(int unlock_id)
    {
        return exportCookStoreList.Find(a => a.unlock_id == unlock_id);
    }

    public int GetCookStoreIndexById(int sid)
    {
        // Returns -1 when no store has this sid.
        return exportCookStoreList.FindIndex(a => a.sid == sid);
    }

    /// <summary>
    /// Returns the largest sid among unlocked stores that have menus, or 0 if none. Unlike
    /// CurrentCookStore, this compares sids, not list positions.
    /// </summary>
    public int GetCookStoreUnlockMaxID()
    {
        int max_id = 0;
        for (int i = 0; i < exportCookStoreList.Count; ++i)
        {
            var store = exportCookStoreList[i];
            if (store.IsUnlock && store.MenuCount > 0)
            {
                if (max_id < store.sid)
                    max_id = store.sid;
            }
        }
        return max_id;
    }
    #endregion

    #region COOK RIBBON
    /// <summary>
    /// The list index is used directly as the store sid, so entry 0 writes sid 0, the rows other
    /// stores fall back to. The array index plus 1 is the level. A matching row gets its cost and
    /// bonus overwritten; a missing row is created. A null list changes nothing.
    /// </summary>
    public void SetCookRibbonData(List<CRibbonData[]> dataList)
    {
        if (null == dataList)
            return;

        for (int store_id = 0; store_id < dataList.Count; ++store_id)
        {
            int sid = store_id;
            var ribbons = dataList[store_id];
            for (int level = 0; level < ribbons.Length; ++level)
            {
                int no = level + 1;
                // Linear search for each level, so the work grows with stores × levels × ribbon
                // rows.
                ExportCookRibbon data = exportCookRibbonList.Find(a => a.sid == sid && a.level == no);
                if (data == null)
                {
                    // A new row gets only sid, level, cost (from star) and bonus (from coin); id
                    // and any other fields keep their defaults, so GetCookRibbonById cannot tell
                    // new rows apart by id.
                    ExportCookRibbon newData = new ExportCookRibbon();
                    newData.sid = sid;
                    newData.level = no;
                    newData.cost = ribbons[level].star;
                    newData.bonus = ribbons[level].coin;
                    exportCookRibbonList.Add(newData);
                }
                else
                {
                    data.cost = ribbons[level].star;
                    data.bonus = ribbons[level].coin;
                }
            }
        }

        // Each store's ribbonDataList is a separate list built by FindAll, so it is rebuilt here
        // to pick up added rows and any change in fallback to sid 0.
        for (int i = 0; i < exportCookStoreList.Count; ++i)
        {
            ExportCookStore info = exportCookStoreList[i];
            info.ribbonDataList = GetCookRibbonByStore(info.sid);
        }
    }

    public List<ExportCookRibbon> GetCookRibbonList()
    {
        return exportCookRibbonList;
    }

    public ExportCookRibbon GetCookRibbonById(int id)
    {
        return exportCookRibbonList.Find(a => a.id == id);
    }

    /// <summary>
    /// Returns the store's own ribbon rows. If there are none, it returns the sid 0 rows instead.
    /// For example, sid 5 with no rows gets the sid 0 rows, or an empty list when those are missing
    /// too.
    /// </summary>
    public List<ExportCookRibbon> GetCookRibbonByStore(int sid)
    {
        List<ExportCookRibbon> result = exportCookRibbonList.FindAll(a => a.sid == sid);
        if (result == null || result.Count == 0)
        {
            result = exportCookRibbonList.FindAll(a => a.sid == 0); // 테마로 설정되어있음.
        }
        return result;
    }

    /// <summary>
    /// Searches the possibly fallback list by level, and returns null when the level is absent.
    /// </summary>
    public ExportCookRibbon GetCookRibbonByStoreNo(int sid, int level)
    {
        List<ExportCookRibbon> ribbons = GetCookRibbonByStore(sid);
        if (null == ribbons || ribbons.Count == 0)
            return null;
        return ribbons.Find(a => a.level == level);
    }
    #endregion

    #region COOK MENU
    public List<ExportCookMenu> GetCookMenuListAll()
    {
        return exportCookMenuList;
    }

    public List<ExportCookMenu> GetCookMenuListByMatchGame()
    {
        // Keeps only menus whose sid is below 1000.
        return exportCookMenuList.FindAll(a => a.sid < 1000);
    }

    public ExportCookMenu GetCookMenuById(int mid)
    {
        // Also used during linking to resolve each menu's unlock_id.
        return exportCookMenuList.Find(a => a.mid == mid);
    }

    public ExportCookMenu GetCookMenuByUnlockId(int mid)
    {
        return exportCookMenuList.Find(a => a.unlock_id == mid);
    }

    public List<ExportCookMenu> GetCookStoreMenuList(int sid)
    {
        return exportCookMenuList.FindAll(a => a.sid == sid);
    }

    /// <summary>
    /// Matches by position: price i goes to the i-th menu in JSON order, not by mid. Extra prices
    /// are ignored, and menus past the end of the list keep their cost.
    /// </summary>
    public void SetMenuPriceData(List<int> menuPriceList)
    {
        if (null == menuPriceList)
            return;

        for (int i = 0; i < menuPriceList.Count; ++i)
        {
            if (i < exportCookMenuList.Count)
            {
                exportCookMenuList[i].cost = menuPriceList[i];
            }
        }
    }
    #endregion

    #region REASTAURANT CONFIG
    /// <summary>
    /// Matches by position like SetMenuPriceData: config i sets restar and retime on the i-th store
    /// in JSON order. Extra entries are ignored.
    /// </summary>
    public void SetRestaurantConfig(List<RESTAURANT_CONFIG> config)
    {
        if (null == config)
            return;

        for (int i = 0; i < config.Count; ++i)
        {
            if (i < exportCookStoreList.Count)
            {
                exportCookStoreList[i].restar = config[i]._rewardStar;
                exportCookStoreList[i].retime = config[i]._coolTime;
            }
        }
    }
    #endregion

    #region COOK GUEST
    public List<ExportCookGuest> GetCookGuestList()
    {
        return exportCookGuestList;
    }

    public List<ExportCookGuest> GetCookGuesBooktList()
    {
        // Returns guests whose collect value is anything other than None.
        return exportCookGuestList.FindAll(a => a.collect != GUEST_COLLECT.None);
    }

    public List<ExportCookGuest> GetUserCookGuestList()
    {
        // Normal, Special and Event guests that are collected; Clerk guests are left out.
        return (from c in exportCookGuestList
                where (c.kind == ExportCookGuest.GuestKind.Normal ||
                c.kind == ExportCookGuest.GuestKind.Special ||
                c.kind == ExportCookGuest.GuestKind.Event) && c.IsCollected()
                select c).ToList();
    }

    public List<ExportCookGuest> GetLuckyCookGuestList()
    {
        // Same as GetUserCookGuestList, but Clerk guests are included.
        return (from c in exportCookGuestList
                where (c.kind == ExportCookGuest.GuestKind.Clerk ||
                c.kind == ExportCookGuest.GuestKind.Special ||
                c.kind == ExportCookGuest.GuestKind.Event || 
				c.kind == ExportCookGuest.GuestKind.Normal) && c.IsCollected()
                select c).ToList();
    }

    public List<ExportCookGuest> GetCookGuestThemeList(int theme_id)
    {
        // Filters by theme and kind only; whether the guest is collected is not checked.
        return exportCookGuestList.FindAll(a => a.theme == theme_id && (a.kind == ExportCookGuest.GuestKind.Normal || a.kind == ExportCookGuest.GuestKind.Special || a.kind == ExportCookGuest.GuestKind.Event));
    }

    public List<ExportCookGuest> GetUserCookGuestSpecialList()
    {
        // Collected Special and Event guests.
        return (from c in exportCookGuestList 
                where (c.kind == ExportCookGuest.GuestKind.Special || c.kind == ExportCookGuest.GuestKind.Event) && c.IsCollected() 
                select c).ToList();
    }

    public List<ExportCookGuest> GetUserCookGuestNormalList()
    {
        return (from c in exportCookGuestList
                where c.kind == ExportCookGuest.GuestKind.Normal && c.IsCollected()
                select c).ToList();
    }

    public ExportCookGuest GetCookGuestByID(int id)
    {
        return exportCookGuestList.Find(a => a.id == id);
    }
    #endregion

    #region COOK GUEST TALK
    public List<ExportCookGuestTalk> GetCookGuestTalkList()
    {
        return exportCookGuestTalkList;
    }

    public ExportCookGuestTalk GetCookGuestTalkByID(int id)
    {
        return exportCookGuestTalkList.Find(a => a.id == id);
    }

    public ExportCookGuestTalk GetCookGuestTalkByRandom(int theme_id = 0)
    {
        // Picks evenly at random among the theme's talks whose state is not Touch. Random.Range
        // with int arguments excludes the maximum, so the index falls in [0, Count). With no
        // matches, Range(0, 0) returns 0 and indexing the empty list throws
        // ArgumentOutOfRangeException.
        List<ExportCookGuestTalk> talkList = exportCookGuestTalkList.FindAll(a => a.theme == theme_id && a.state != ExportCookGuestTalk.TalkState.Touch);
        int randIndex = UnityEngine.Random.Range(0, talkList.Count);
        return talkList[randIndex];
    }

    public List<ExportCookGuestTalk> GetCookGuestTalkListByState(int theme_id, ExportCookGuestTalk.TalkState state)
    {
        // Returns the theme's talks that are in exactly the given state.
        return exportCookGuestTalkList.FindAll(a => a.theme == theme_id && a.state == state);
    }
    #endregion

    #region COOK REWARD
    public List<ExportCookReward> GetCookRewardList()
    {
        return exportCookRewardList;
    }

    /// <summary>
    /// Returns null when the reward table is missing or empty. Otherwise it returns the rows for
    /// cate and tid, falling back to tid 0. For example, tid 4 with no rows returns the category's
    /// tid 0 rows, which may be an empty list.
    /// </summary>
    public List<ExportCookReward> GetCookRewardByGroup(ExportCookReward.Category cate, int tid)
    {
        if (null == exportCookRewardList || exportCookRewardList.Count == 0)
            return null;

        List<ExportCookReward> retList = exportCookRewardList.FindAll(a => a.cate == cate && a.tid == tid).ToList();
        if (null == retList || retList.Count == 0)
        {
            tid = 0;
            retList = exportCookRewardList.FindAll(a => a.cate == cate && a.tid == tid).ToList();
        }

        return retList;
    }
    #endregion

    #endregion //end COOK DATA

    #region DAILY_REWARD
    /// <summary>
    /// Daily reward rows keyed by id.
    /// </summary>
    private Dictionary<int, ExportDailyReward> exportDailyReward = new Dictionary<int, ExportDailyReward>();
    private List<ExportAttendReward> exportAttendRewardList = new List<ExportAttendReward>();
    /// <summary>
    /// No initializer, so these two stay null when their assets are missing, and
    /// SetLuckySettingData and the lucky getters then throw.
    /// </summary>
    private List<ExportLuckyBonus> exportLuckBonusList;
    private List<ExportLuckyCardRate> exportLuckCardRateList;

    // 출석 보상 데이터를 로드한다.
    private void LoadDailyReward()
    {
        // Loads four independent tables; each missing asset leaves only its own field unchanged.
        string data_str;

        data_str = ResourceHelper.LoadAssetText("JsonData/ExportDailyReward");
        if (!string.IsNullOrEmpty(data_str))
        {
            List<ExportDailyReward> py_data = JsonHelper.DeserializeObject<List<ExportDailyReward>>(data_str);
            exportDailyReward = py_data.ToDictionary(i => i.id);
        }

        data_str = ResourceHelper.LoadAssetText("JsonData/ExportAttendReward");
        if (!string.IsNullOrEmpty(data_str))
        {
            exportAttendRewardList = JsonHelper.DeserializeObject<List<ExportAttendReward>>(data_str);
        }
        
        data_str = ResourceHelper.LoadAssetText("JsonData/ExportLuckyBonus");
        if (!string.IsNullOrEmpty(data_str))
            exportLuckBonusList = JsonHelper.DeserializeObject<List<ExportLuckyBonus>>(data_str);

        data_str = ResourceHelper.LoadAssetText("JsonData/ExportLuckyCardRate");
        if (!string.IsNullOrEmpty(data_str))
            exportLuckCardRateList = JsonHelper.DeserializeObject<List<ExportLuckyCardRate>>(data_str);
    }
    
    public ExportDailyReward GetDailyRewardData(int _id)
    {
        // Throws KeyNotFoundException for an unknown id.
        return exportDailyReward[_id];
    }
    
    public List<ExportDailyReward> GetAllDailyRewardDataToList()
    {
        return exportDailyReward.Values.ToList();
    }

    public int DailyRewardCount
    {
        get { return exportDailyReward.Count; }
    }

    // 출석보상 
    public List<ExportAttendReward> GetAttendRewardList()
    {
        return exportAttendRewardList;
    }

    public ExportAttendReward GetAttendReward(int id)
    {
        return exportAttendRewardList.Find(a => a.id == id);
    }

    public ExportAttendReward GetAttendRewardByDay(int gid, int day)
    {
        // Returns the first row matching both group and day, or null.
        return exportAttendRewardList.Find(a => a.gid == gid && a.day == day);
    }

    /// <summary>
    /// Returns a new list of the group's rows in ascending day order. List.Sort does not keep the
    /// original order of rows that share a day.
    /// </summary>
    public List<ExportAttendReward> GetAttendRewardGroupList(int gid)
    {
        List<ExportAttendReward> retList = exportAttendRewardList.FindAll(a => a.gid == gid);
        retList.Sort((a,b) => a.day.CompareTo(b.day));
        return retList;
    }

    // 럭키 설정 데이터
    public void SetLuckySettingData(DBLuckySetting setting)
    {
        // Overwrites count and rate on bonus rows, and card_rate and win_rate on card-rate rows,
        // wherever the setting's id matches a loaded row. Unknown ids are ignored and null
        // sublists are skipped. Rows change in place, so lists handed out earlier see the new
        // values.
        if (null == setting)
            return;

        if (null != setting.BonusList)
        {
            for (int i = 0; i < setting.BonusList.Count; ++i)
            {
                var setting_data = setting.BonusList[i];
                var export = exportLuckBonusList.Find(a => a.id == setting_data.id);
                if (null != export)
                {
                    export.count = setting_data.count;
                    export.rate = setting_data.rate;
                }
            }
        }

        if (null != setting.CardRateList)
        {
            for (int i = 0; i < setting.CardRateList.Count; ++i)
            {
                var setting_data = setting.CardRateList[i];
                var export = exportLuckCardRateList.Find(a => a.id == setting_data.id);
                if (null != export)
                {
                    export.card_rate = setting_data.card_rate;
                    export.win_rate = setting_data.win_rate;
                }
            }
        }
    }

    public List<ExportLuckyBonus> GetLuckyBonusList()
    {
        return exportLuckBonusList;
    }

    public ExportLuckyBonus GetLuckyBonusByID(int id)
    {
        // Returns the first bonus with this id, or null.
        return exportLuckBonusList.Find(a => a.id == id);
    }

    public ExportLuckyBonus GetLuckyBonusByCount(int count)
    {
        // Returns the first bonus whose count matches, or null.
        return exportLuckBonusList.Find(a => a.count == count);
    }

    public List<ExportLuckyCardRate> GetLuckyCardRateList()
    {
        return exportLuckCardRateList;
    }

    public ExportLuckyCardRate GetLuckyCardRateByID(int id)
    {
        return exportLuckCardRateList.Find(a => a.id == id);
    }

    #endregion  //end DAILY_REWARD

    #region IAB
    /// <summary>
    /// IAB rows keyed by id.
    /// </summary>
    private Dictionary<int, ExportIAB> exportIABItemDic = new Dictionary<int, ExportIAB>();
    /// <summary>
    /// IAB info rows keyed by iabid, not by id.
    /// </summary>
    private Dictionary<int, ExportIABInfo> exportIABTextDic = new Dictionary<int, ExportIABInfo>();
    private List<ExportIABEvent> exportIABEventList = new List<ExportIABEvent>();
    private List<ExportIABEventItem> exportIABEventItemList = new List<ExportIABEventItem>();
    
    // iab 데이터를 로드한다.
    private void LoadIABData()
    {
        // Loads four tables and then gives each event its item list. The event list has an
        // initializer, so linking still runs when that asset is missing.
        string data_str;

        data_str = ResourceHelper.LoadAssetText("JsonData/ExportIAB");
        if (!string.IsNullOrEmpty(data_str))
        {
            List<ExportIAB> py_data = JsonHelper.DeserializeObject<List<ExportIAB>>(data_str);
            exportIABItemDic = py_data.ToDictionary(i => i.id);
        }

        data_str = ResourceHelper.LoadAssetText("JsonData/ExportIABInfo");
        if (!string.IsNullOrEmpty(data_str))
        {
            List<ExportIABInfo> py_data = JsonHelper.DeserializeObject<List<ExportIABInfo>>(data_str);
            exportIABTextDic = py_data.ToDictionary(i => i.iabid);
        }

        data_str = ResourceHelper.LoadAssetText("JsonData/ExportIABEvent");
        if (!string.IsNullOrEmpty(data_str))
        {
            exportIABEventList = JsonHelper.DeserializeObject<List<ExportIABEvent>>(data_str);
        }

        data_str = ResourceHelper.LoadAssetText("JsonData/ExportIABEventItem");
        if (!string.IsNullOrEmpty(data_str))
        {
            exportIABEventItemList = JsonHelper.DeserializeObject<List<ExportIABEventItem>>(data_str);
        }

        // 연결작업.
        for (int i = 0; i < exportIABEventList.Count; ++i)
        {
            // Each event gets every item that shares its eid, or an empty list.
            ExportIABEvent info = exportIABEventList[i];
            info.itemList = GetIabEventItemList(info.eid);
        }

    }

    // iab 데이터를 반환한다.
    public ExportIAB GetIabData(int id)
    {
        // Throws KeyNotFoundException for an unknown id, which also affects GetPriceString and
        // GetPriceHatch.
        return exportIABItemDic[id];
    }

    // iab 데이터 리스트를 반환한다.
    public List<ExportIAB> GetAllIabDataToList()
    {
        return exportIABItemDic.Values.ToList();
    }
    
    // 총 개수
    public int IABCount
    {
        get { return exportIABItemDic.Count; }
    }

    public ExportIABInfo GetIabInfoData(int iabid)
    {
        // Throws KeyNotFoundException for an unknown iabid.
        return exportIABTextDic[iabid];
    }

    // 슈퍼 세일
    public ExportIABEvent GetIabEvent(EVENT_PACKAGE_ID id)
    {
        // Returns the first event with this eid, or null.
        return exportIABEventList.Find(a => a.eid == id);
    }

    public ExportIABEvent GetIabEventByIabId(PURCHASE_KIND iab_id)
    {
        return exportIABEventList.Find(a => a.iab_id == iab_id);
    }

    public List<ExportIABEvent> GetIabEventAll()
    {
        return exportIABEventList;
    }


    // 이벤트 아이템 정보
    public ExportIABEventItem GetIabEventItem(int id)
    {
        return exportIABEventItemList.Find(a => a.id == id);
    }

    public List<ExportIABEventItem> GetIabEventItemList(EVENT_PACKAGE_ID eid)
    {
        return exportIABEventItemList.FindAll(a => a.eid == eid);
    }

    // 가격을 구한다.
    public string GetPriceString(PURCHASE_KIND kind)
    {
        // Converts the enum to its int id, looks up the row and formats its price with a dollar
        // sign, a thousands separator and two decimals: 1234.5 becomes "$1,234.50", and 0.99
        // becomes "$0.99". The separators follow the current culture.
        return string.Format("${0:#,##0.00}", GetIabData(FastEnumConvert.ToInt32<PURCHASE_KIND>(kind)).price);
    }

    // 해치 가격 
    public int GetPriceHatch(PURCHASE_KIND kind)
    {
        // Uses the same enum-to-id lookup as GetPriceString, and returns price_hatch unformatted.
        return GetIabData(FastEnumConvert.ToInt32<PURCHASE_KIND>(kind)).price_hatch;
    }

    // 이벤트 패키지 상품 가격
    public string GetSuperSalePriceString(ExportIABEvent data)
    {
        // Applies the same format to the event's own price rather than to an IAB row.
        return string.Format("${0:#,##0.00}", data.price);
    }
    #endregion

    #region MISSION
    /// <summary>
    /// Main missions grouped into lists by category index.
    /// </summary>
    private Dictionary<int, List<ExportMainMission>> exportMainMission = new Dictionary<int, List<ExportMainMission>>();
    private List<ExportMainMissionTextData> exportMainMissionText = new List<ExportMainMissionTextData>();
	private List<ExportDailyMission> exportDailyMission = new List<ExportDailyMission>();

    private void LoadMainMissionData()
    {
        string data_str;
        data_str = ResourceHelper.LoadAssetText("JsonData/ExportMainMission");
        if (!string.IsNullOrEmpty(data_str))
        {
            var py_data = JsonHelper.DeserializeObject<List<ExportMainMission>>(data_str);
            // Cleared first, because Dictionary.Add throws on a key that already exists when the
            // method runs again.
            exportMainMission.Clear();
            int categoryIndex = 0;
            List<ExportMainMission> newList = new List<ExportMainMission>();
            // Expects rows ordered by category, from 0 up in steps of one. Any row whose category
            // differs from the current index closes that group and starts the next index. So
            // categories [0,0,1,1,3] give key 0 with 2 rows, key 1 with 2 rows and key 2 with the
            // category 3 row.
            for (int i = 0; i < py_data.Count; ++i)
            {
                if (py_data[i].category.Equals(categoryIndex))
                {
                    newList.Add(py_data[i]);
                }
                else
                {
                    exportMainMission.Add(categoryIndex, newList);
                    categoryIndex++;
                    newList = new List<ExportMainMission>();
                    newList.Add(py_data[i]);
                }
            }
            // Adds the last open group. An empty JSON array still adds key 0 with an empty list.
            exportMainMission.Add(categoryIndex, newList);
        }

        data_str = ResourceHelper.LoadAssetText("JsonData/ExportMainMissionTextData");
        if (!string.IsNullOrEmpty(data_str))
        {
            exportMainMissionText = JsonHelper.DeserializeObject<List<ExportMainMissionTextData>>(data_str);
        }
		
		data_str = ResourceHelper.LoadAssetText("JsonData/ExportDailyMission");
		if(!string.IsNullOrEmpty(data_str))
		{
			exportDailyMission = JsonHelper.DeserializeObject<List<ExportDailyMission>>(data_str);
		}
    }

	/// <summary>
	/// The live list, whose level values RefreshDailyMissionDescValue overwrites in place.
	/// </summary>
	public List<ExportDailyMission> ExportDailyMission
	{
		get { return exportDailyMission; }
	}

    public List<ExportMainMission> GetCategoryData(int category)
    {
        // Returns null for an unknown category.
        if (exportMainMission.ContainsKey(category))
            return exportMainMission[category];
        return null;
    }

	public int CategoryCount
	{
		// Counts category groups, not missions.
		get { return exportMainMission.Count; }
	}
	
	public Dictionary<int, List<ExportMainMission>> MissionData
	{
		// The live dictionary; changes made through it affect every lookup.
		get { return exportMainMission; }
	}
	
    public string GetMissionName(int id)
    {
        // id is a position in the text list, not a field match, so an out-of-range id throws.
        return exportMainMissionText[id].Name;
    }

    /// <summary>
    /// id is a position within the category's list. Returns null when the category is missing or id
    /// is at least the list's count.
    /// </summary>
    public ExportMainMission GetDataToIdInCategory(int category, int id)
    {
        if (exportMainMission.ContainsKey(category))
        {
            if (exportMainMission[category].Count <= id)
                return null;
            return exportMainMission[category][id];
        }
        return null;
    }

    /// <summary>
    /// String i holds comma-separated integers for daily mission i's levels. For example, "5,10,20"
    /// on a mission with four levels sets levels 0–2 and leaves level 3. Extra numbers and extra
    /// strings are ignored. Convert.ToInt32 throws FormatException on a part that is not a number.
    /// </summary>
    public void RefreshDailyMissionDescValue(List<string> descValueList)
    {
        if (null == descValueList)
            return;

        AppManager appManager = UnitySingleton<AppManager>.Instance;
        if (null == appManager)
            return;

		// Once the daily mission reward has been taken, the levels are left unchanged.
		if (appManager.UserDailyMission._isGetRewardDailyMission)
			return;
		
        string[] array = null;
        for (int i = 0; i < descValueList.Count; ++i)
        {
            if (i < exportDailyMission.Count)
            {
                array = descValueList[i].Split(',');
                for (int k = 0; k < exportDailyMission[i].level.Count; ++k)
                {
                    if (k < array.Length)
                    {
                        exportDailyMission[i].level[k] = Convert.ToInt32(array[k]);
                    }
                }
            }
        }

        // Runs after all level updates, and the early returns skip it along with them.
        appManager.UserDailyMission.SetLevelData();
    }
    #endregion

    #region TABLE_DATA
    /// <summary>
    /// Table rows keyed by sid.
    /// </summary>
    private Dictionary<int, ExportTable> exporTableDic = new Dictionary<int, ExportTable>();
    private Dictionary<int, ExportTableProperty> exportTablePropertyDic = new Dictionary<int, ExportTableProperty>();
    private Dictionary<int, ExportTableText> exportTableTextyDic = new Dictionary<int, ExportTableText>();

    /// <summary>
    /// Loads three independent tables keyed by sid; duplicate sids make ToDictionary throw.
    /// </summary>
    private void LoadTableData()
    {
        string data_str = ResourceHelper.LoadAssetText("JsonData/ExportTable");
        if (!string.IsNullOrEmpty(data_str))
        {
            List<ExportTable> py_data = JsonHelper.DeserializeObject<List<ExportTable>>(data_str);
            exporTableDic = py_data.ToDictionary(i => i.sid);
        }

        data_str = ResourceHelper.LoadAssetText("JsonData/ExportTableProperty");
        if (!string.IsNullOrEmpty(data_str))
        {
            var py_data = JsonHelper.DeserializeObject<List<ExportTableProperty>>(data_str);
            exportTablePropertyDic = py_data.ToDictionary(i => i.sid);
        }

        data_str = ResourceHelper.LoadAssetText("JsonData/ExportTableText");
        if (!string.IsNullOrEmpty(data_str))
        {
            var py_data = JsonHelper.DeserializeObject<List<ExportTableText>>(data_str);
            exportTableTextyDic = py_data.ToDictionary(i => i.sid);
        }
    }

    public ExportTable GetTableData(int _id)
    {
        // Returns null for an unknown id.
        if (exporTableDic.ContainsKey(_id))
            return exporTableDic[_id];
        else
            return null;
    }

    public List<ExportTable> GetAllTableDataToList()
    {
        return exporTableDic.Values.ToList();
    }
    
    public List<ExportTable> GetUserTableList()
	{
		// NONE tables are dropped, and IAB tables are listed only if owned. Every remaining table,
		// owned or not, is dropped when limitdate parses to a time before Now. Unlike the card
		// lists, ownership does not skip the date check, so an owned IAB table past its limit is
		// left out.
		UserItemData userItem = UnitySingleton<AppManager>.Instance.UserItem;
        List<ExportTable> list = new List<ExportTable>();
        foreach (KeyValuePair<int, ExportTable> pair in exporTableDic)
        {
            ExportTable data = pair.Value;
				
			if (data.costkind == CARD_COST_KIND.NONE)
				continue;
			
			if (data.costkind == CARD_COST_KIND.IAB)
			{
				if (!userItem.tableOwn.Contains(data.sid))
					continue;
			}
			
			DateTime limitTime;
			if (!string.IsNullOrEmpty(data.limitdate)
				&& DateTime.TryParse(data.limitdate, out limitTime))
			{
				if (limitTime.Ticks < UnitySingleton<AppManager>.Instance.Now.Ticks)
					continue;
			}
			
			list.Add(data);
        }
        return list;
    }

	public int TableCount
	{
		get { return exporTableDic.Count; }
	}
	
    public Color GetTableColor(TABLE_KIND kind, TABLE_COLOR color)
    {
		// Colours depend on AppManager.ThemeID first. Any theme other than the three handled
		// returns white.
		switch(UnitySingleton<AppManager>.Instance.ThemeID)
		{
			case (int)THEME_ID.NORMAL:
				// The enum's int value is the property row's sid. A missing row returns white
				// rather than throwing.
				int id = FastEnumConvert.ToInt32<TABLE_KIND>(kind);
				if (!exportTablePropertyDic.ContainsKey(id))
					return Color.white;
				
				ExportTableProperty property = exportTablePropertyDic[id];
				switch (color)
				{
					case TABLE_COLOR.TABLE:
						// Each 0–255 channel is divided by 255 to get Unity's 0–1 range; for
						// example, tr=51 gives 0.2.
						return new Color(property.tr / 255f, property.tg / 255f, property.tb / 255f, 1f);

					case TABLE_COLOR.DROP:
						return new Color(property.dr / 255f, property.dg / 255f, property.db / 255f, 1f);

					case TABLE_COLOR.BOT:
						return new Color(property.br / 255f, property.bg / 255f, property.bb / 255f, 1f);

					case TABLE_COLOR.ITEM:
						return new Color(property.ir / 255f, property.ig / 255f, property.ib / 255f, 1f);

					case TABLE_COLOR.LOBBYICON:
						return new Color (property.lr / 255f, property.lg / 255f, property.lb / 255f, 1f);
						
					case TABLE_COLOR.LOBBYLABEL:
						return new Color (property.llr / 255f, property.llg / 255f, property.llb / 255f, 1f);
						
					default:
						return Color.white;
				}
			
			case (int)THEME_ID.HALLOWEEN:
				// The theme ignores the table kind and returns fixed RGB constants for each part.
				switch (color)
				{
					case TABLE_COLOR.TABLE:
						return new Color(63f / 255f, 34f / 255f, 62f / 255f, 1f);

					case TABLE_COLOR.DROP:
						return new Color(84f / 255f, 49f / 255f, 83f / 255f, 1f);

					case TABLE_COLOR.BOT:
						return new Color(40f / 255f, 20f / 255f, 39f / 255f, 1f);

					case TABLE_COLOR.ITEM:
						return new Color(1f, 1f, 1f, 1f);

					case TABLE_COLOR.LOBBYICON:
						return new Color(1f, 1f, 1f, 1f);
						
					case TABLE_COLOR.LOBBYLABEL:
						return new Color(1f, 1f, 1f, 1f);
						
					default:
						return Color.white;
				}
			
			case (int)THEME_ID.CHRISTMAS:
				// Like the previous theme, this one uses fixed colours regardless of kind.
				switch (color)
				{
					case TABLE_COLOR.TABLE:
						return new Color(54f / 255f, 90f / 255f, 140f / 255f, 1f);

					case TABLE_COLOR.DROP:
						return new Color(185f / 255f, 210f / 255f, 225f / 255f, 1f);

					case TABLE_COLOR.BOT:
						return new Color(41f / 255f, 67f / 255f, 104f / 255f, 1f);

					case TABLE_COLOR.ITEM:
						return new Color(185f / 255f, 210f / 255f, 225f / 255f, 1f);

					case TABLE_COLOR.LOBBYICON:
						return new Color(185f / 255f, 210f / 255f, 225f / 255f, 1f);
						
					case TABLE_COLOR.LOBBYLABEL:
						return new Color(185f / 255f, 210f / 255f, 225f / 255f, 1f);
						
					default:
						return Color.white;
				}
				
			default:
				return Color.white;
		}
    }

    /// <summary>
    /// index 1–3 selects one of three curtain colours. In the NORMAL theme, a kind with no property
    /// row falls back to the row with sid 1, which throws KeyNotFoundException if that row is also
    /// missing. Any other index, or any unhandled theme, ends in white.
    /// </summary>
    public Color GetCurtainColor(TABLE_KIND kind, int index)
    {
		switch(UnitySingleton<AppManager>.Instance.ThemeID)
		{
			case (int)THEME_ID.NORMAL:
				int id = FastEnumConvert.ToInt32<TABLE_KIND>(kind);
				if (!exportTablePropertyDic.ContainsKey(id))
				{
					ExportTableProperty property0 = exportTablePropertyDic[1];
					switch (index)
					{
						case 1:
							return new Color(property0.cr1 / 255f, property0.cg1 / 255f, property0.cb1 / 255f, 1f);

						case 2:
							return new Color(property0.cr2 / 255f, property0.cg2 / 255f, property0.cb2 / 255f, 1f);

						case 3:
							return new Color(property0.cr3 / 255f, property0.cg3 / 255f, property0.cb3 / 255f, 1f);
					}
				}
				else
				{
					ExportTableProperty property = exportTablePropertyDic[id];
					switch (index)
					{
						case 1:
							return new Color(property.cr1 / 255f, property.cg1 / 255f, property.cb1 / 255f, 1f);

						case 2:
							return new Color(property.cr2 / 255f, property.cg2 / 255f, property.cb2 / 255f, 1f);

						case 3:
							return new Color(property.cr3 / 255f, property.cg3 / 255f, property.cb3 / 255f, 1f);
					}
				}
				// Reached only when index is outside 1–3, leading to the white result at the end.
				break;
				
			case (int)THEME_ID.HALLOWEEN:
				// The theme ignores the table kind and returns fixed colours for indices 1–3.
				switch (index)
				{
					case 1:
						return new Color(93f / 255f, 52f / 255f, 92f / 255f, 1f);

					case 2:
						return new Color(81f / 255f, 42f / 255f, 80f / 255f, 1f);

					case 3:
						return new Color(73f / 255f, 38f / 255f, 72f / 255f, 1f);
				}
				break;
				
			case (int)THEME_ID.CHRISTMAS:
				switch (index)
				{
					case 1:
						return new Color(57f / 255f, 101f / 255f, 151f / 255f, 1f);

					case 2:
						return new Color(47f / 255f, 87f / 255f, 132f / 255f, 1f);

					case 3:
						return new Color(40f / 255f, 74f / 255f, 112f / 255f, 1f);
				}
				break;
		}
		
        return Color.white;
	}

    public string GetTableName(int id)
    {
        // Throws KeyNotFoundException for an unknown id.
        return exportTableTextyDic[id].Name;
    }

    /// <summary>
    /// List position i is applied to table sid i+1. For example, [100] sets sid 1's cost to 100;
    /// sids that are not loaded are skipped.
    /// </summary>
    public void RefreshTablePrice(List<int> priceList)
    {
        int id = 0;
        for (int i = 0; i < priceList.Count; ++i)
        {
            id = i + 1;
            if (this.exporTableDic.ContainsKey(id))
            {
                ExportTable exportTableData = this.exporTableDic[id];

                exportTableData.cost = priceList[i];

                this.exporTableDic[id] = exportTableData;
            }
        }
    }

    /// <summary>
    /// Uses the same position-to-sid mapping as RefreshTablePrice, but writes effect.
    /// </summary>
    public void RefreshTableCoinBonus(List<int> coinBonusList)
    {
        int id = 0;
        for (int i = 0; i < coinBonusList.Count; ++i)
        {
            id = i + 1;
            if (this.exporTableDic.ContainsKey(id))
            {
                ExportTable exportTableData = this.exporTableDic[id];

                exportTableData.effect = coinBonusList[i];

                this.exporTableDic[id] = exportTableData;
            }
        }
    }
    #endregion

    #region TEXT_DATA
    /// <summary>
    /// Game text rows keyed by string id.
    /// </summary>
    private Dictionary<string, ExportGameText> exportGameTextDic = new Dictionary<string, ExportGameText>();
    
    // 게임 텍스트 데이터를 로드한다.
    private void LoadTextData()
    {
        string data_str = ResourceHelper.LoadAssetText("JsonData/ExportGameText");
        if (!string.IsNullOrEmpty(data_str))
        {
            List<ExportGameText> py_data = JsonHelper.DeserializeObject<List<ExportGameText>>(data_str);
            exportGameTextDic = py_data.ToDictionary(i => i.id);
        }
    }

    public string GetGameText(string _id)
    {
        // Uses AppManager.LanguageCode as the index into the text's per-language array.
        return GetGameText(_id, AppManager.LanguageCode);
    }
    
    // 게임 텍스트를 찾는다.
    public string GetGameText(string _id, int _index)
    {
        // Returns null for an unknown id. A known id with an index past the end of its array
        // throws IndexOutOfRangeException.
        if (exportGameTextDic.ContainsKey(_id))
        {
            return exportGameTextDic[_id].text[_index];
        }
        return null;
    }
    #endregion   //end Text

    #region TUTIRIAL / HOWTO DATA
    /// <summary>
    /// The four dictionaries below map a category index to its rows in order, so a row is found by
    /// category and position.
    /// </summary>
    private Dictionary<int, List<ExportTutorial>> exportTutorialDic = new Dictionary<int, List<ExportTutorial>>();
    private Dictionary<int, List<ExportTutorialText>> exportTutorialTextDic = new Dictionary<int, List<ExportTutorialText>>();
    private Dictionary<int, List<ExportHowto>> exportHowtoDic = new Dictionary<int, List<ExportHowto>>();
    private Dictionary<int, List<ExportHowtoText>> exportHowtoTextDic = new Dictionary<int, List<ExportHowtoText>>();
    /// <summary>
    /// Flat lists searched by gid and num, not grouped.
    /// </summary>
    private List<ExportHowBackupText> exportHowBackupTextList = new List<ExportHowBackupText>();
    private List<ExportHowRibbonText> exportHowRibbonTextList = new List<ExportHowRibbonText>();

    /// <summary>
    /// Builds the four grouped dictionaries with the same consecutive-category rule used for main
    /// missions: each row whose category differs from the current index starts the next index. Each
    /// dictionary is cleared first so a reload does not throw on duplicate keys.
    /// </summary>
    private void LoadTutorialData()
    {
        string data_str;
        data_str = ResourceHelper.LoadAssetText("JsonData/ExportTutorial");
        if (!string.IsNullOrEmpty(data_str))
        {
            var py_data = JsonHelper.DeserializeObject<List<ExportTutorial>>(data_str);
            exportTutorialDic.Clear();
            int categoryIndex = 0;
            List<ExportTutorial> newList = new List<ExportTutorial>();
            for (int i = 0; i < py_data.Count; ++i)
            {
                if (py_data[i].category.Equals(categoryIndex))
                {
                    newList.Add(py_data[i]);
                }
                else
                {
                    exportTutorialDic.Add(categoryIndex, newList);
                    categoryIndex++;
                    newList = new List<ExportTutorial>();
                    newList.Add(py_data[i]);
                }
            }
            exportTutorialDic.Add(categoryIndex, newList);
        }

        data_str = ResourceHelper.LoadAssetText("JsonData/ExportTutorialText");
        if (!string.IsNullOrEmpty(data_str))
        {
            var py_data = JsonHelper.DeserializeObject<List<ExportTutorialText>>(data_str);
            exportTutorialTextDic.Clear();
            int categoryIndex = 0;
            List<ExportTutorialText> newList = new List<ExportTutorialText>();
            for (int i = 0; i < py_data.Count; ++i)
            {
                if (py_data[i].category.Equals(categoryIndex))
                {
                    newList.Add(py_data[i]);
                }
                else
                {
                    exportTutorialTextDic.Add(categoryIndex, newList);
                    categoryIndex++;
                    newList = new List<ExportTutorialText>();
                    newList.Add(py_data[i]);
                }
            }
            exportTutorialTextDic.Add(categoryIndex, newList);
        }

        data_str = ResourceHelper.LoadAssetText("JsonData/ExportHowto");
        if (!string.IsNullOrEmpty(data_str))
        {
            var py_data = JsonHelper.DeserializeObject<List<ExportHowto>>(data_str);
            exportHowtoDic.Clear();
            int categoryIndex = 0;
            List<ExportHowto> newList = new List<ExportHowto>();
            for (int i = 0; i < py_data.Count; ++i)
            {
                if (py_data[i].category.Equals(categoryIndex))
                {
                    newList.Add(py_data[i]);
                }
                else
                {
                    exportHowtoDic.Add(categoryIndex, newList);
                    categoryIndex++;
                    newList = new List<ExportHowto>();
                    newList.Add(py_data[i]);
                }
            }
            exportHowtoDic.Add(categoryIndex, newList);
        }

        data_str = ResourceHelper.LoadAssetText("JsonData/ExportHowtoText");
        if (!string.IsNullOrEmpty(data_str))
        {
            var py_data = JsonHelper.DeserializeObject<List<ExportHowtoText>>(data_str);
            exportHowtoTextDic.Clear();
            int categoryIndex = 0;
            List<ExportHowtoText> newList = new List<ExportHowtoText>();
            for (int i = 0; i < py_data.Count; ++i)
            {
                if (py_data[i].category.Equals(categoryIndex))
                {
                    newList.Add(py_data[i]);
                }
                else
                {
                    exportHowtoTextDic.Add(categoryIndex, newList);
                    categoryIndex++;
                    newList = new List<ExportHowtoText>();
                    newList.Add(py_data[i]);
                }
            }
            exportHowtoTextDic.Add(categoryIndex, newList);
        }

		data_str = ResourceHelper.LoadAssetText("JsonData/ExportHowBackupText");
		if (!string.IsNullOrEmpty(data_str))
		{
			exportHowBackupTextList = JsonHelper.DeserializeObject<List<ExportHowBackupText>>(data_str);
		}
		
        data_str = ResourceHelper.LoadAssetText("JsonData/ExportHowRibbonText");
        if (!string.IsNullOrEmpty(data_str))
        {
            exportHowRibbonTextList = JsonHelper.DeserializeObject<List<ExportHowRibbonText>>(data_str);
        }
    }

    /// <summary>
    /// Returns Desc at position id within the category. Returns an empty string for a missing
    /// category; an out-of-range id throws.
    /// </summary>
    public string GetTutorialDesc(int category, int id)
    {
        if (exportTutorialTextDic.ContainsKey(category))
        {
            return exportTutorialTextDic[category][id].Desc;
        }
        return string.Empty;
    }

    public string GetHowtoDesc(int category, int id)
    {
        if (exportHowtoTextDic.ContainsKey(category))
        {
            return exportHowtoTextDic[category][id].Desc;
        }
        return string.Empty;
    }

    /// <summary>
    /// Checks the tutorial text dictionary for the category, then returns the row at position id
    /// from the tutorial dictionary. Returns null when the text dictionary lacks the category.
    /// </summary>
    public ExportTutorial GetTutorialInfo(int category, int id)
    {
        if (exportTutorialTextDic.ContainsKey(category))
        {
            return exportTutorialDic[category][id];
        }
        return null;
    }

    /// <summary>
    /// Returns 0 for a missing category.
    /// </summary>
    public int GetTutorialCategoryIdCount(int category)
    {
        if (exportTutorialDic.ContainsKey(category))
        {
            return exportTutorialDic[category].Count;
        }
        return 0;
    }

    public int GetHowtoCategoryIdCount(int category)
    {
        if (exportHowtoDic.ContainsKey(category))
        {
            return exportHowtoDic[category].Count;
        }
        return 0;
    }

    public int MaxTutorialCategory()
    {
        // Returns the largest key, or 0 when empty. Because grouping numbers keys 0 to n-1, this
        // equals the group count minus one. The non-generic enumerator returns each key as an
        // object, so it is cast back to int.
        IEnumerator e = exportTutorialDic.Keys.GetEnumerator();
        int maxValue = 0;
        while (e.MoveNext())
        {
            int index = (int)e.Current;
            if (maxValue < index)
            {
                maxValue = index;
            }
        }
        return maxValue;
    }

    public string GetTutorialTitle(int category, int id)
    {
        // Reads Title from the howto text rows at position id. Returns an empty string for a
        // missing category.
        if (exportHowtoTextDic.ContainsKey(category))
        {
            return exportHowtoTextDic[category][id].Title;
        }
        return string.Empty;
    }

    public string GetTutorialTexture1(int category, int id)
    {
        if (exportHowtoDic.ContainsKey(category))
        {
            // Reads texture1 from the howto rows. A missing category gives an empty string, and an
            // out-of-range id throws.
            return exportHowtoDic[category][id].texture1;
        }
        return string.Empty;
    }

    public string GetTutorialTexture2(int category, int id)
    {
        if (exportHowtoDic.ContainsKey(category))
        {
            return exportHowtoDic[category][id].texture2;
        }
        return string.Empty;
    }

	public ExportHowBackupText GetHowBackupTextByID(int id)
	{
		// Returns the first backup text with this id, or null.
		return exportHowBackupTextList.Find(a => a.id == id);
	}
	
	public List<ExportHowBackupText> GetHowBackupTextListByGoup(int gid)
	{
		return exportHowBackupTextList.FindAll(a => a.gid == gid);
	}
	
    public ExportHowBackupText GetHowBackupTextDesc(int gid, int num)
    {
        // Returns the first row matching both group and number, or null.
        return exportHowBackupTextList.Find(a => a.gid == gid && a.num == num);
    }

    public List<ExportHowRibbonText> GetHowRibbonTextListByGoup(int gid)
    {
        return exportHowRibbonTextList.FindAll(a => a.gid == gid);
    }

    public ExportHowRibbonText GetHowRibbonTextDesc(int gid, int num)
    {
        // Returns the first ribbon text matching both group and number, or null.
        return exportHowRibbonTextList.Find(a => a.gid == gid && a.num == num);
    }
    #endregion

    /// <summary>
    /// StartCoroutine runs LoadData right away up to its first yield. All of the loading happens
    /// before the yield break, so the data is ready when Init returns.
    /// </summary>
    protected override void Init()
    {
        StartCoroutine(LoadData());
    }

    /// <summary>
    /// Text loads first. The cook and BGM loaders call into AppManager's user data, so AppManager
    /// must exist before this runs. SetUserCardBuffData runs on every call, even when loading is
    /// skipped because the data is already in.
    /// </summary>
    public IEnumerator LoadData()
    {
        if (IsLoadedData == false)
        {
            LoadTextData();
            LoadCookData();
            LoadCardData();
            LoadDailyReward();
            LoadMainMissionData();
            LoadIABData();
            LoadTutorialData();
            LoadTableData();
			LoadBGMListData();
            // Set only after every loader returns. An exception in any loader leaves it false, so
            // the next call reloads everything.
            IsLoadedData = true;
        }

        UnitySingleton<AppManager>.Instance.SetUserCardBuffData();

        yield break;
    }

    /// <summary>
    /// Only resets the flag. The tables stay in memory until the next LoadData replaces them, and
    /// loaders whose assets are missing keep the old tables even then.
    /// </summary>
    public void ClearData()
    {
        IsLoadedData = false;
    }

    /// <summary>
    /// 데이터 로드
    /// </summary>
    public static string GetPrefsDataString(string keyName)
    {
        // Decodes the decrypted bytes as UTF-8. Returns null when neither a pref nor a file exists
        // for the key.
        byte[] keyByte = GetPrefsDataBytes(keyName);
        if (null == keyByte)
            return null;
        return Encoding.UTF8.GetString(keyByte);
    }

    /// <summary>
    /// 데이터 추가
    /// </summary>
    public static void SetPrefsDataString(string keyName, string data)
    {
        // Null or empty data is skipped, so an empty string cannot be stored and any earlier value
        // stays.
        if (string.IsNullOrEmpty(data))
            return;

           SetPrefsDataBytes(keyName, Encoding.UTF8.GetBytes(data));
    }

    public static byte[] GetPrefsDataBytes(string keyName)
    {
        // The hash of keyName is both the PlayerPrefs key and the file name, so both stores share
        // one name.
        string hashNameString = CryptUtil.GetMD5HashString(keyName);
        string bytesPath = string.Format("{0}/{1}", Application.persistentDataPath, hashNameString);

        byte[] returnBytes = null;

        // A pref takes precedence over the file, which is read only when no pref exists. The pref
        // holds Base64 text and the file holds raw encrypted bytes. Convert.FromBase64String
        // throws FormatException on invalid input.
        if (PlayerPrefs.HasKey(hashNameString))
        {
            string encodeStr = PlayerPrefs.GetString(hashNameString);
            byte[] encodeBytes = Convert.FromBase64String(encodeStr);
            returnBytes = CryptUtil.AesDecrypt(encodeBytes, CryptDataKey, 256);
        }
        else if (File.Exists(bytesPath))
        {
            using (FileStream fileStream = new FileStream(bytesPath, FileMode.Open, FileAccess.Read))
            {
                if (fileStream.CanRead)
                {
                    // The buffer is sized to the whole file so the full encrypted payload can be
                    // decrypted in one call.
                    byte[] encodeBytes = new byte[fileStream.Length];
                    fileStream.Read(encodeBytes, 0, encodeBytes.Length);
                    returnBytes = CryptUtil.AesDecrypt(encodeBytes, CryptDataKey, 256);
                }
                fileStream.Close();
            }
        }
        return returnBytes;
    }

    /// <summary>
    /// Writes only to PlayerPrefs, never to the file. After a write, GetPrefsDataBytes reads the
    /// pref and ignores any file with the same hashed name.
    /// </summary>
    public static void SetPrefsDataBytes(string keyName, byte[] bytes)
    {
        string hashNameString = CryptUtil.GetMD5HashString(keyName);
        string bytesPath = string.Format("{0}/{1}", Application.persistentDataPath, hashNameString);

        // Encrypts with the same key and the same 256 size that GetPrefsDataBytes passes when
        // decrypting, so a read returns the stored bytes.
        byte[] encodeBytes = CryptUtil.AesEncrypt(bytes, CryptDataKey, 256);

        string encodeStr = Convert.ToBase64String(encodeBytes);
        PlayerPrefs.SetString(hashNameString, encodeStr);
        // PlayerPrefs.Save writes the prefs to disk right away rather than waiting for the
        // application to quit.
        PlayerPrefs.Save();
    }
}
