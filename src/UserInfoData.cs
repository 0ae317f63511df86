using System;
using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// Everything saved for the player under PrefsDefine.UserInfo, and the copy sent to the cloud. The
/// short keys keep the JSON small; the device-only sync settings live in UserSystemData.
/// </summary>
[Serializable]
public class UserInfoData
{
    [JsonProperty("U0")] public string uid;
    [JsonProperty("U1")] public UserItemData item;
    [JsonProperty("U2")] public UserPlayData play;
    [JsonProperty("U3")] public UserOptionData option;
    [JsonProperty("U4")] public UserCookData cookData;
    [JsonProperty("U5")] public UserMainMissionData mainMission;
    [JsonProperty("U6")] public UserDailyMissionData dailyMission;
    [JsonProperty("U7")] public UserEventData eventData;
    [JsonProperty("U8")] public UserLuckyCardData luckyCard;

    #region VERSION UP
    /// <summary>
    /// Recreates every part an older save lacks. Stale guest ids are pruned only once the tables
    /// are loaded.
    /// </summary>
    public void VersionCheck()
    {
        if (string.IsNullOrEmpty(uid)) uid = Guid.NewGuid().ToString("N");
        if (item == null) item = new UserItemData();
        if (play == null) play = new UserPlayData();
        if (option == null) option = new UserOptionData();
        if (cookData == null) cookData = new UserCookData();
        if (mainMission == null) mainMission = new UserMainMissionData();
        if (dailyMission == null) dailyMission = new UserDailyMissionData();
        if (eventData == null) eventData = new UserEventData();
        if (luckyCard == null) luckyCard = new UserLuckyCardData();

        item.VersionCheck();
        if (cookData.clearMenu == null) cookData.clearMenu = new Dictionary<int, bool>();
        if (cookData.clearStoreTime == null) cookData.clearStoreTime = new Dictionary<int, long>();

        // 테이블 로드 전에는 손님 목록을 확인할 수 없다
        DataManager dataManager = UnityEngine.Object.FindObjectOfType<DataManager>();
        if (dataManager != null && dataManager.IsLoadedData)
        {
            cookData.VersionCheck();
        }
        else
        {
            if (cookData.collectGuest == null) cookData.collectGuest = new Dictionary<int, UserGuestCollectData>();
            if (cookData.storeData == null) cookData.storeData = new Dictionary<int, UserStoreData>();
        }
    }
    #endregion
}
