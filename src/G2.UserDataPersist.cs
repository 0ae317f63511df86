/*
 * Holds the player's saved data, serialized with Newtonsoft JSON under short property keys. The
 * cook data tracks cleared menus, store clear times, per-store ribbon levels and guest collection
 * state, and it decides guest collection by checking conditions against the DataManager and
 * AppManager singletons. The event data keeps attendance progress and event-package state, and it
 * compares them with AppManager.Now. The lucky card data keeps a timed card bonus and the daily
 * free-spin bookkeeping. The store and guest methods index storeData and collectGuest without null
 * checks, so VersionCheck, which recreates them when loading left them null, has to run before
 * those methods.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using G2;
using UnityEngine;

#region USER
#region USER COOK
[System.Serializable]
public class UserCookData
{
    [JsonProperty("C5")] public int themeID;
    [JsonProperty("C1")] public Dictionary<int, bool> clearMenu = new Dictionary<int, bool>();
    /// <summary>
    /// Unlike the other fields this one has no JsonProperty, so Newtonsoft writes it under its own
    /// field name instead of a short key.
    /// </summary>
    public Dictionary<int, long> clearStoreTime = new Dictionary<int, long>();
    [JsonProperty("C3")] public Dictionary<int, UserGuestCollectData> collectGuest = new Dictionary<int, UserGuestCollectData>();
    [JsonProperty("C4")] public Dictionary<int, UserStoreData> storeData = new Dictionary<int, UserStoreData>();

    #region VERSION UP
    /// <summary>
    /// Returns true only when a dictionary had to be recreated: both null gives a count of 2 and
    /// true, both present gives false. Removing stale guest entries is not counted as a change.
    /// </summary>
    public bool VersionCheck()
    {
        int version_count = 0;

        if (collectGuest == null)
        {
            version_count++;
            collectGuest = new Dictionary<int, UserGuestCollectData>();
        }
        else
        {
            DataManager dm = UnitySingleton<DataManager>.Instance;
            // Ids are gathered first and removed after the loop, because removing from a
            // Dictionary while enumerating its Keys throws InvalidOperationException.
            List<int> not_exist_list = new List<int>();

            foreach (int guest_id in collectGuest.Keys)
            {
                // A guest id that no longer exists in the DataManager guest table is treated as
                // stale and dropped from the saved collection.
                if (dm.GetCookGuestByID(guest_id) == null)
                {
                    not_exist_list.Add(guest_id);
                }
            }

            for (int i = 0; i < not_exist_list.Count; i++)
            {
                collectGuest.Remove(not_exist_list[i]);
            }
        }

        if (storeData == null)
        {
            version_count++;
            storeData = new Dictionary<int, UserStoreData>();
        }


        return version_count > 0;
    }
    #endregion

    #region MENU CLEAR
    /**
     * @brief 메뉴 먹음 클리어
     * @param menu_id : 클리어 한 메뉴
     */
    public void AddMenuClear(int menu_id)
    {
        // If clearMenu loaded as null, the call does nothing and no entry is added.
        if (clearMenu != null)
        {
            clearMenu[menu_id] = true;
        }
    }

    /**
     * @brief 이전에 먹었던 메뉴인지 확인
     * @param menu_id : 확인 할 메뉴
     */
    public bool IsMenuClear(int menu_id)
    {
        if (clearMenu != null && clearMenu.ContainsKey(menu_id))
        {
            // Returns the stored flag rather than true, so an entry holding false still reads as
            // not cleared.
            return clearMenu[menu_id];
        }

        return false;
    }
    #endregion

    #region CLEAR STORE TIME
    /**
     * @brief 클리어매장 로핑 시간
     * @param store_id : 매장id
     * @param utc_time : utc tick값
     */
    public void SetClearStoreTime(int store_id, long utc_time)
    {
        if (clearStoreTime != null)
        {
            clearStoreTime[store_id] = utc_time;
        }
    }

    /// <summary>
    /// Returns the tick value stored by SetClearStoreTime for the store, or the sentinel below.
    /// </summary>
    public long GetClearStoreTime(int store_id)
    {
        if (clearStoreTime != null && clearStoreTime.ContainsKey(store_id))
        {
            return clearStoreTime[store_id];
        }

        // Returns -1 when the store was never recorded, which is outside the non-negative range of
        // DateTime ticks.
        return -1;
    }
    #endregion

    #region STORE DATA
    /// <summary>
    /// Creates a missing entry on first access, so the result is never null and changes the caller
    /// makes to it (such as ribbonLevel) stay in storeData.
    /// </summary>
    public UserStoreData GetUserCookStoreData(int store_id)
    {
        if (!storeData.ContainsKey(store_id))
        {
            UserStoreData add_data = new UserStoreData();
            add_data.storeId = store_id;
            storeData.Add(store_id, add_data);
        }

        return storeData[store_id];
    }
    #endregion

    #region GUEST
    /// <summary>
    /// Returns null for unknown guests; the helpers below treat null as not collected and not read.
    /// </summary>
    public UserGuestCollectData GetGuestCollectedData(int guest_id)
    {
        if (collectGuest.ContainsKey(guest_id))
        {
            return collectGuest[guest_id];
        }

        return null;
    }

    /// <summary>
    /// Creates the entry on demand, overwrites only the collected flag (is_read and param are kept)
    /// and returns the same stored instance so callers can keep changing it.
    /// </summary>
    public UserGuestCollectData SetGuestCollected(int guest_id, bool is_collected)
    {
        if (!collectGuest.ContainsKey(guest_id))
        {
            collectGuest.Add(guest_id, new UserGuestCollectData());
        }

        UserGuestCollectData data = collectGuest[guest_id];
        data.collected = is_collected;
        return data;
    }

    public bool IsGuestCollected(int guest_id)
    {
        UserGuestCollectData data = GetGuestCollectedData(guest_id);
        if (data != null)
        {
            return data.collected;
        }

        return false;
    }

    public int GetGuestCollectedCount()
    {
        int count = 0;

        foreach (UserGuestCollectData collect_data in collectGuest.Values)
        {
            if (collect_data.collected)
            {
                count++;
            }
        }

        return count;
    }

    /// <summary>
    /// Uses the same test as GetGuestNewCollectedCount but stops at the first match.
    /// </summary>
    public bool IsGuestNewCollected()
    {
        foreach (UserGuestCollectData collect_data in collectGuest.Values)
        {
            if (collect_data.collected && !collect_data.is_read)
            {
                return true;
            }
        }

        return false;
    }

    public int GetGuestNewCollectedCount()
    {
        int count = 0;

        foreach (UserGuestCollectData collect_data in collectGuest.Values)
        {
            if (collect_data.collected && !collect_data.is_read)
            {
                count++;
            }
        }

        return count;
    }

    public bool IsReadGuestNewCollected(int guest_id)
    {
        UserGuestCollectData data = GetGuestCollectedData(guest_id);
        if (data != null)
        {
            return data.is_read;
        }

        return false;
    }

    public void ReadGuestNewCollected(int guest_id)
    {
        UserGuestCollectData data = GetGuestCollectedData(guest_id);
        if (data != null)
        {
            data.is_read = true;
        }
    }

    /// <summary>
    /// Adds param to the stored counter of every table guest with the given collect type whose
    /// IsCollected is false. A missing entry is created with collected set to false. Returns how
    /// many guests were updated: with two such DataSaveCount guests and param 1, each counter rises
    /// by 1 and the result is 2.
    /// </summary>
    public int GuestCollectEventParam(GUEST_COLLECT collect_type, int param)
    {
        int collect_count = 0;

        List<ExportCookGuest> guest_list = UnitySingleton<DataManager>.Instance.GetCookGuestList();
        for (int i = 0; i < guest_list.Count; i++)
        {
            ExportCookGuest guest_data = guest_list[i];

            // 수집 이벤트 타입이 다르면 패스
            if (guest_data.collect != collect_type)
            {
                continue;
            }

            // 수집된 씹선이면 패스
            if (guest_data.IsCollected())
            {
                continue;
            }

            // 수집된 씹선 Param 합산
            UserGuestCollectData player_data = SetGuestCollected(guest_data.id, false);
            player_data.param += param;

            collect_count++;
        }


        return collect_count;
    }

    /// <summary>
    /// Runs GuestCollectDataCheck on every table guest not yet collected and marks each one that
    /// passes as collected. Because is_read is left unchanged, a fresh entry counts toward
    /// IsGuestNewCollected. Returns the number of guests newly collected in this pass.
    /// </summary>
    public int GuestCollectAllCheck()
    {
        int new_collect_count = 0;

        List<ExportCookGuest> guest_list = UnitySingleton<DataManager>.Instance.GetCookGuestList();
        for (int i = 0; i < guest_list.Count; i++)
        {
            ExportCookGuest guest_data = guest_list[i];

            // 수집된 씹선이면 패스
            if (guest_data.IsCollected())
            {
                continue;
            }

            if (GuestCollectDataCheck(guest_data))
            {
                new_collect_count++;
                SetGuestCollected(guest_data.id, true);
            }
        }

        return new_collect_count;
    }

    /// <summary>
    /// The meaning of collect_val depends on the type: a store, card, table or theme id, a count
    /// threshold, a number of hours, or an hour of the day. Count thresholds are inclusive.
    /// </summary>
    private bool GuestCollectDataCheck(ExportCookGuest guest_data)
    {
        bool isCollect = false;
        switch (guest_data.collect)
        {
            case GUEST_COLLECT.None: isCollect = false; break;
            case GUEST_COLLECT.Normal: isCollect = true; break;
            case GUEST_COLLECT.StoreOpenID:
                ExportCookStore unlock0 = UnitySingleton<DataManager>.Instance.GetCookStoreById(guest_data.collect_val);
                // A store id that is missing from the table leaves the result false.
                if (unlock0 != null) isCollect = unlock0.IsUnlock;
                break;
            case GUEST_COLLECT.StoreClearID:
                ExportCookStore clear0 = UnitySingleton<DataManager>.Instance.GetCookStoreById(guest_data.collect_val);
                if (clear0 != null) isCollect = clear0.IsClear;
                break;
            case GUEST_COLLECT.CardOwnerID: isCollect = UnitySingleton<AppManager>.Instance.IsOwnCard(guest_data.collect_val); break;
            case GUEST_COLLECT.CardHaveCount:
                {
                    UserItemData user_item = UnitySingleton<AppManager>.Instance.UserItem;
                    if (user_item != null)
                    {
                        // Inclusive threshold: with collect_val 5 and five owned cards the guest
                        // is collected, and with four it is not.
                        if (guest_data.collect_val <= user_item.CardDeckOwnCount()) isCollect = true;
                    }
                }
                break;
            case GUEST_COLLECT.ClerkHaveCount:
                {
                    List<ExportCookGuest> guest_list = UnitySingleton<DataManager>.Instance.GetCookGuestList();
                    // Counts clerk-kind guests in the table whose IsCollected is true.
                    int clerk_count = guest_list.FindAll(a => a.kind == ExportCookGuest.GuestKind.Clerk && a.IsCollected()).Count;
                    if (guest_data.collect_val <= clerk_count) isCollect = true;
                }
                break;
            case GUEST_COLLECT.BestWinningStreak:
                if (guest_data.collect_val <= UnitySingleton<AppManager>.Instance.UserPlay.bestWinningStreak) isCollect = true;
                break;
            case GUEST_COLLECT.GamePlayCount:
                if (guest_data.collect_val <= UnitySingleton<AppManager>.Instance.UserPlay.totalGameCount) isCollect = true;
                break;
            case GUEST_COLLECT.GamePlay3CardCount:
                if (guest_data.collect_val <= UnitySingleton<AppManager>.Instance.UserPlay.total3CardGameCount) isCollect = true;
                break;
            case GUEST_COLLECT.HaveGuestCount:
                {
                    List<ExportCookGuest> guest_list = UnitySingleton<DataManager>.Instance.GetCookGuestList();
                    int have_guest_count = guest_list.FindAll(a => a.IsCollected()).Count;
                    if (guest_data.collect_val <= have_guest_count) isCollect = true;
                }
                break;
            case GUEST_COLLECT.PlayingTimeHour:
                // Elapsed hours since AppManager.AppStartTime, read as ticks. With collect_val 10,
                // 9.5 elapsed hours fail and 10.0 pass.
                TimeSpan playingTime = UnitySingleton<AppManager>.Instance.Now - new System.DateTime(AppManager.AppStartTime);
                if (guest_data.collect_val <= playingTime.TotalHours) isCollect = true;
                break;
            case GUEST_COLLECT.CurrentGameTime:
                // collect_val is an hour of the day. The window runs from that hour until 300
                // seconds later: with 22, a time of 22:03 gives 180 seconds and collects, while
                // 21:59 gives a negative value and does not.
                TimeSpan currTime = UnitySingleton<AppManager>.Instance.Now - System.DateTime.Today.AddHours(guest_data.collect_val);
                if (currTime.TotalSeconds >= 0 && currTime.TotalSeconds <= 300) isCollect = true; // 0초~5분
                break;
            case GUEST_COLLECT.Friday13th:
                System.DateTime currDate = UnitySingleton<AppManager>.Instance.Now;
                // Both checks use AppManager.Now, so the guest can only be collected while that
                // clock reads a Friday the 13th.
                if (currDate.Day == 13 && currDate.DayOfWeek == System.DayOfWeek.Friday) isCollect = true;
                break;
            case GUEST_COLLECT.BuyAdsSkipItem:
                if (UnitySingleton<AppManager>.Instance.UserOption.hasAdsSkip) isCollect = true;
                break;
            case GUEST_COLLECT.DataSaveCount:
            case GUEST_COLLECT.BuyPackageItem:
                // These two types depend on the param counter built up by GuestCollectEventParam.
                // They pass once the counter reaches collect_val, and a missing entry never
                // passes.
                UserGuestCollectData data = GetGuestCollectedData(guest_data.id);
                if (data != null && data.param >= guest_data.collect_val) isCollect = true;
                break;
            case GUEST_COLLECT.TableOwnerID:
                if (UnitySingleton<AppManager>.Instance.UserItem.IsTableOwnID(guest_data.collect_val)) isCollect = true;
                break;
            case GUEST_COLLECT.ThemeOpenID: // 테마는 내가 열려있는 테마 수집을 바로한다.
                // Matches only the currently selected theme, not every theme that has been opened.
                if (UnitySingleton<AppManager>.Instance.ThemeID == guest_data.collect_val) isCollect = true;
                break;
            // Collect types not listed here are never collected.
            default: isCollect = false; break;
        }

        return isCollect;
    }
    #endregion
}

[System.Serializable]
public class UserGuestCollectData
{
    [JsonProperty("GC1")] public bool collected;
    [JsonProperty("GC2")] public bool is_read;
    [JsonProperty("GC3")] public int param; // 수집 타입 관련 파라미터 조건이 있을 경우 적용
}

[System.Serializable]
public class UserStoreData
{
    [JsonProperty("CS0")] public int storeId;
    /// <summary>
    /// Starts at 0 both for new entries made by GetUserCookStoreData and for saved data that lacks
    /// the CS2 key.
    /// </summary>
    [JsonProperty("CS2")] public int ribbonLevel = 0;
}
#endregion

#region USER EVENT
[System.Serializable]
public class UserEventData
{
    public const int ATTEND_COUNT_MAX = 15; // 출석 최대 횟수

    [JsonProperty("E1")] public int attendGroupID; // 출석 그룹 ID
    [JsonProperty("E2")] public int attendCount; // 출석 횟수
    [JsonProperty("E3")] public int attendLastDay; // 출석 마지막 날짜
    [JsonProperty("E4")] public EVENT_PACKAGE_ID eventPackage_MaxId; // 이벤트 패키지 최대값
    [JsonProperty("E5")] public EVENT_PACKAGE_ID eventPackage_CurrentId; // 현재 열린 이벤트 패키지
    [JsonProperty("E6")] public long eventPackage_ExpireTime; // 이벤트 패키지 만료 시간

    #region ATTEND
    /// <summary>
    /// Raises attendGroupID to at least 1. Once all ATTEND_COUNT_MAX days are used and the saved
    /// day-of-year differs from today, it moves to the next group only if that group has a day-1
    /// reward, and then resets the count. If there is no next group the count stays at the maximum,
    /// so IsAttendReward keeps returning false.
    /// </summary>
    public void InitAttend()
    {
        if (attendGroupID < 1) attendGroupID = 1;

        // 로컬에 저장된 회차가 15일 이상일 경우 다음 회차 찾기
        if (attendCount >= ATTEND_COUNT_MAX)
        {
            // 하루 지났을 때 적용
            if (attendLastDay != UnitySingleton<AppManager>.Instance.Now.DayOfYear)
            {
                int nextId = attendGroupID + 1;
                ExportAttendReward nextAttendData = UnitySingleton<DataManager>.Instance.GetAttendRewardByDay(nextId, 1);
                if(nextAttendData != null)
                {
                    attendGroupID = nextId;
                    attendCount = 0;                    
                }
            }
        }
    }

    public bool CheckAttendAllComplete()
    {
        return true;
    }
    #endregion

    #region EVENT_PACKAGE
    public void SetEventPackage_MaxId(EVENT_PACKAGE_ID id)
    {
        eventPackage_MaxId = id;
    }

    public void SetEventPackage_CurrentId(EVENT_PACKAGE_ID id)
    {
        eventPackage_CurrentId = id;
    }

    public void SetEventPackage_CurrentExpireTime(long expireTime)
    {
        eventPackage_ExpireTime = expireTime;
    }
    /// <summary>
    /// Clears the current package and its expiry but keeps eventPackage_MaxId. The expiry of 0
    /// means GetNewOpenEventPackageIdCheck is no longer held back by the time check.
    /// </summary>
    public void InitEventPackageEditor()
    {
        eventPackage_CurrentId = EVENT_PACKAGE_ID.NONE;
        eventPackage_ExpireTime = 0;
    }

    /**
    * @brief 새로 열 수 있는 이벤트 패키지 찾기
    * @detail 이벤트패키지에서는 보상을 구매한 후 닫았을 때에 아이템을 구매 하지 않은 패키지가 현재가 아니라는 뜻으로
    * NONE이 전달 된다
    */
    public EVENT_PACKAGE_ID GetNewOpenEventPackageIdCheck()
    {
        // 만료시간을 아직 지나지 않았으면 새로 얻을 이벤트 없음
        if (UnitySingleton<AppManager>.Instance.Now.Ticks <= eventPackage_ExpireTime)
        {
            return EVENT_PACKAGE_ID.NONE;
        }

        // 이벤트 패키지 순서대로 검사
        List<ExportIABEvent> eventPackgeList = UnitySingleton<DataManager>.Instance.GetIabEventAll();
        // The first package in table order that passes every check wins. Only eids above
        // eventPackage_MaxId are considered, compared by enum value: with a max of 2 and eids 1, 2
        // and 3, only 3 is examined.
        for (int i = 0; i < eventPackgeList.Count; i++)
        {
            // 내 최대 이벤트 ID 보다 높은 이벤트만 체크
            if (eventPackgeList[i].eid <= eventPackage_MaxId)
            {
                continue;
            }

            // 클리어 매장 조건일 때 클리어 매장이 최대 해금 이상일 경우 패스
            ExportIABEvent.TermsKind termsKind = eventPackgeList[i].terms;
            if (termsKind == ExportIABEvent.TermsKind.ClearStore)
            {
                // A ClearStore package is skipped when its terms_id is at or above the highest
                // unlocked store id from DataManager.
                if (eventPackgeList[i].terms_id >= UnitySingleton<DataManager>.Instance.GetCookStoreUnlockMaxID())
                {
                    continue;
                }
            }

            // 빌드 타입에 맞는 타입 찾기
            switch (eventPackgeList[i].iab_status)
            {
                // None suits every player. NoPlayer needs hasNoAdsItem to be false, Payer needs it
                // true, and NoCardPlayer needs it true and the iab_terms_id card not owned. A
                // failed condition, or a status not listed, moves on to the next package.
                case ExportIABEvent.IabStatus.None: return eventPackgeList[i].eid;
                case ExportIABEvent.IabStatus.NoPlayer:
                    if (UnitySingleton<AppManager>.Instance.UserOption.hasNoAdsItem == false) return eventPackgeList[i].eid;
                    break;
                case ExportIABEvent.IabStatus.Payer:
                    if (UnitySingleton<AppManager>.Instance.UserOption.hasNoAdsItem == true) return eventPackgeList[i].eid;
                    break;
                case ExportIABEvent.IabStatus.NoCardPlayer:
                    if (UnitySingleton<AppManager>.Instance.UserOption.hasNoAdsItem == true && UnitySingleton<AppManager>.Instance.IsOwnCard(eventPackgeList[i].iab_terms_id) == false)
                        return eventPackgeList[i].eid;
                    break;
            }
        }

        return EVENT_PACKAGE_ID.NONE;
    }

    // 현재 패키지 시간이 끝났으면 true
    public bool IsEventPackageExpire()
    {
        // 현재 패키지가 아직 있고 만료시간을 아직 지나지 않았으면 아직 갱신하지 않음
        if (eventPackage_CurrentId != EVENT_PACKAGE_ID.NONE)
        {
            if (UnitySingleton<AppManager>.Instance.Now.Ticks <= eventPackage_ExpireTime)
            {
                return false;
            }
        }

        // Reached both when no package is current and when the current package's expiry tick has
        // passed.
        return true;
    }
    #endregion

    #region GET
    public int GetAttendGroupID()
    {
        // Calling InitAttend here means reading the id can move the player to the next group and
        // reset attendCount.
        InitAttend();

        return attendGroupID;
    }

    /// <summary>
    /// Does not call InitAttend, so it reports the stored count even if the group would advance
    /// today.
    /// </summary>
    public bool IsFinishAttendRewardAll()
    {
        // 출석횟수가 최대 출석 갯수에 못 미침
        if (attendCount < ATTEND_COUNT_MAX)
        {
            return false;
        }

        return true;
    }

    /**
     * @brief 출석 보상 가능 여부
     */
    public bool IsAttendReward()
    {
        InitAttend();

        // 출석횟수가 최대 출석 갯수에 못 미침
        if (attendCount < ATTEND_COUNT_MAX)
        {
            // Allows one reward per day, by comparing day-of-year with the day stamped in
            // SetAttendCount.
            return attendLastDay != UnitySingleton<AppManager>.Instance.Now.DayOfYear;
        }

        return false;
    }

    /// <summary>
    /// The caller supplies the new count. Stamping today's day-of-year blocks IsAttendReward until
    /// the date changes.
    /// </summary>
    public void SetAttendCount(int attend_count)
    {
        attendCount = attend_count;
        attendLastDay = UnitySingleton<AppManager>.Instance.Now.DayOfYear; // 보상 획득 날짜 갱신
    }
    #endregion
}
#endregion

#region USER LUCKY CARD
[System.Serializable]
public class UserLuckyCardData
{
    /// <summary>
    /// Counted in minutes and added to the current time in SetLuckyCardItem.
    /// </summary>
    public const int LUCKY_DURATION_TIME = 60; // 1시간 유지
    /// <summary>
    /// Static and not const, so it can change at runtime, and Newtonsoft does not serialize static
    /// fields.
    /// </summary>
    public static int LUCKY_STAR_COST = 50;

    [JsonProperty("LC1")] public int freeLastDay; // 마지막 무료 돌린 날
    [JsonProperty("LC2")] public long finishTime; // 마지막 돌린 시간 ticks
    [JsonProperty("LC3")] public int cardID; // UserCard.ID
    [JsonProperty("LC4")] public LUCKY_CARD_ITEM luckyItem;
    [JsonProperty("LC5")] public int itemCount;
    [JsonProperty("LC6")] public int daySpinCount;

    public void InitLuckyCard()
    {
    }

    /// <summary>
    /// When a free spin is available, it records today as the free day and resets daySpinCount
    /// before the increment, so the first spin of a new day leaves the count at 1. It then starts a
    /// fresh bonus window of LUCKY_DURATION_TIME minutes from now.
    /// </summary>
    public void SetLuckyCardItem(int card_id, LUCKY_CARD_ITEM item, int item_count)
    {
        System.DateTime currTime = UnitySingleton<AppManager>.Instance.Now;

        if(IsLuckySpinFree())
        {
            freeLastDay = currTime.DayOfYear;
            daySpinCount = 0;
        }

        finishTime = currTime.AddMinutes(LUCKY_DURATION_TIME).Ticks;
        cardID = card_id;
        luckyItem = item;
        itemCount = item_count;

        daySpinCount++;
    }

    /// <summary>
    /// Free only when the last bonus window has ended and no free spin is recorded for today's
    /// day-of-year. After a free spin at 10:00, the window ends at 11:00, but the spin stays
    /// non-free until the date changes.
    /// </summary>
    public bool IsLuckySpinFree()
    {
        System.DateTime currTime = UnitySingleton<AppManager>.Instance.Now;

        if (finishTime < currTime.Ticks && freeLastDay != currTime.DayOfYear)
        {
            return true;
        }

        return false;
    }

    public bool IsLuckySpinCharge()
    {
        // True only when exactly one spin is recorded since the last free reset. A spin writes its
        // result twice (start and stop), so a free spin leaves the count at 2 and a paid one at 4.
        if (!IsLuckySpinFree() && daySpinCount == 2) return true;

        return false;
    }

    /**
     * @brief 지원 보상(카드) 아이템인가
     */
    public bool IsLuckyRewardItem(int user_card_id)
    {
        System.DateTime currTime = UnitySingleton<AppManager>.Instance.Now;

        // 시간 유지중이고 걸려있는 카드와 같으면
        if (currTime.Ticks < finishTime && cardID == user_card_id)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// The same window test as IsLuckyRewardItem without the card match. A finishTime of 0 never
    /// counts as applying.
    /// </summary>
    public bool IsLuckyCardApplying()
    {
        System.DateTime currTime = UnitySingleton<AppManager>.Instance.Now;

        if (currTime.Ticks < finishTime)
        {
            return true;
        }

        return false;
    }
}

#endregion
#endregion
