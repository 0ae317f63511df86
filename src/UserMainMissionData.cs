using System;
using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// Main missions (achievements). Each category of ExportMainMission is a chain of steps; missionData
/// holds the current step of every category, at the index equal to its category. The progress count
/// of a category is kept across its steps, so "win 10" then "win 50" counts the same wins.
/// </summary>
[Serializable]
public class UserMainMissionData
{
    [JsonProperty("M1")] public List<MainMissionData> missionData = new List<MainMissionData>();
    [JsonProperty("M2")] public Dictionary<int, int> currentCount = new Dictionary<int, int>(); // 카테고리별 진행도
    [JsonProperty("M3")] public long _appRunningDayTime; // 연속 접속 체크용 다음날 0시 ticks
    [JsonProperty("M4")] public long _appRunningTime;    // 마지막 실행 기록 ticks

    /// <summary>
    /// Builds or refreshes the current step of every category from the table. A category
    /// missing from the save starts at its first step.
    /// </summary>
    public void SyncMainMission()
    {
        if (missionData == null) missionData = new List<MainMissionData>();
        if (currentCount == null) currentCount = new Dictionary<int, int>();

        DataManager dataManager = UnitySingleton<DataManager>.Instance;
        int category_count = dataManager.CategoryCount;
        List<MainMissionData> newList = new List<MainMissionData>(category_count);
        for (int category = 0; category < category_count; category++)
        {
            List<ExportMainMission> steps = dataManager.GetCategoryData(category);
            if (steps == null || steps.Count == 0)
                continue;

            MainMissionData data;
            int index = missionData.FindIndex(a => a.category == category);
            if (index >= 0)
            {
                data = missionData[index];
                if (data.id >= steps.Count)
                {
                    // 테이블이 줄어든 경우 마지막 단계로
                    data.id = steps.Count - 1;
                }
            }
            else
            {
                data = new MainMissionData(category, 0, steps[0].count);
            }

            data.category = category;
            data.descCount = steps[data.id].count;
            newList.Add(data);
        }

        missionData = newList;
        RefreshComplete();
    }

    public MainMissionData GetCurrentAppearData(int index)
    {
        // The owned totals change elsewhere, so completion is refreshed on each read.
        RefreshComplete();
        return missionData[index];
    }

    /// <summary>
    /// The missions about a total the player owns read it from the saved data (5 open restaurants,
    /// 6 collected guests, 7 owned decks, 14 open dishes, 15 cleared restaurants); the others read
    /// the count kept here.
    /// </summary>
    public int GetCurrentCount(int category)
    {
        AppManager appManager = UnitySingleton<AppManager>.Instance;
        List<ExportCookStore> stores = UnitySingleton<DataManager>.Instance.GetCookStoreList();
        switch (category)
        {
            case 5: return stores.FindAll(a => a.IsUnlock).Count;
            case 6: return appManager.UserCook.GetGuestCollectedCount();
            case 7: return appManager.UserItem.CardDeckOwnCount();
            case 14: return appManager.UserCook.clearMenu.Count;
            case 15: return stores.FindAll(a => a.IsClear).Count;
        }

        int count;
        if (currentCount != null && currentCount.TryGetValue(category, out count))
        {
            return count;
        }
        return 0;
    }

    // 카테고리의 단계 수
    public int GetMissionCount(int category)
    {
        List<ExportMainMission> steps = UnitySingleton<DataManager>.Instance.GetCategoryData(category);
        return steps == null ? 0 : steps.Count;
    }

    public void UpdateCount(int category, int count)
    {
        currentCount[category] = GetCurrentCount(category) + count;
        RefreshComplete();
    }

    /// <summary>
    /// Restarts the count of a category; a step already completed stays completed.
    /// </summary>
    public void InitCount(int category)
    {
        currentCount[category] = 0;
    }

    /// <summary>
    /// Takes the reward of a completed step and returns its stars (0 when nothing can be taken).
    /// The category moves on to its next step; the last step stays, marked rewarded.
    /// </summary>
    public int GetReward(int category, int id)
    {
        int index = missionData.FindIndex(a => a.category == category && a.id == id);
        if (index < 0)
            return 0;

        MainMissionData data = missionData[index];
        if (!data.isComplete || data.isReward)
            return 0;

        List<ExportMainMission> steps = UnitySingleton<DataManager>.Instance.GetCategoryData(category);
        if (steps == null || id >= steps.Count)
            return 0;

        int reward = steps[id].reward;
        if (id + 1 < steps.Count)
        {
            data = new MainMissionData(category, id + 1, steps[id + 1].count);
        }
        else
        {
            data.isReward = true;
        }
        missionData[index] = data;
        RefreshComplete();

        return reward;
    }

    public void SetAppRunningDayTime(long ticks)
    {
        _appRunningDayTime = ticks;
    }

    public void SetAppRunningTime()
    {
        _appRunningTime = UnitySingleton<AppManager>.Instance.Now.Ticks;
    }

    private void RefreshComplete()
    {
        for (int i = 0; i < missionData.Count; i++)
        {
            MainMissionData data = missionData[i];
            if (!data.isComplete && !data.isReward && GetCurrentCount(data.category) >= data.descCount)
            {
                data.isComplete = true;
                missionData[i] = data;
            }
        }
    }
}
