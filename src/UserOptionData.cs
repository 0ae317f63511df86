/*
 * User option flags serialized under short JSON keys, plus bgmList, the set of selected BGM ids.
 * bgmList is created lazily: when it is null, CheckBgmList fills it with every id from
 * DataManager's BGM list, so all tracks start selected. AddBgm, SubtractionBgm and
 * CheckBgmSelected run that check before touching the list. AddBgm skips ids already present,
 * which keeps the ids unique.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using UnityEngine.Purchasing;

[Serializable]
public class UserOptionData
{
    /// <summary>
    /// The JsonProperty key is the stored name, so a field can be renamed freely, but changing a
    /// key makes saved data under the old key be skipped on load.
    /// </summary>
    [Newtonsoft.Json.JsonProperty("O1")] public bool bgm = true;
    [Newtonsoft.Json.JsonProperty("O2")] public bool effect = true;
    [Newtonsoft.Json.JsonProperty("O3")] public AppLanguage language;
    [Newtonsoft.Json.JsonProperty("O4")] public CardPos card_pos;
    [Newtonsoft.Json.JsonProperty("O5")] public GameMode game_mode;
    [Newtonsoft.Json.JsonProperty("O6")] public bool hasNoAdsItem;
    [Newtonsoft.Json.JsonProperty("O7")] public bool isLocalNotiOn;
    [Newtonsoft.Json.JsonProperty("O8")] public bool hasAdsSkip;
    [Newtonsoft.Json.JsonProperty("O9")] public bool confirmPolicy;
    [Newtonsoft.Json.JsonProperty("10")] public bool hasEvent03;
    [Newtonsoft.Json.JsonProperty("11")] public bool hasEvent04;
    [Newtonsoft.Json.JsonProperty("12")] public bool voice = true;
    [Newtonsoft.Json.JsonProperty("13")] public List<int> bgmList;
    [Newtonsoft.Json.JsonProperty("14")] public bool hasChristmas01;
    [Newtonsoft.Json.JsonProperty("15")] public bool hasChristmas02;
    [Newtonsoft.Json.JsonProperty("O99")] public bool autoSync;

    /// <summary>
    /// Fills only when the list is null; an existing list, even an empty one left by
    /// AllClearBgmList, stays as it is.
    /// </summary>
    public void CheckBgmList()
    {
        if (bgmList == null)
        {
            bgmList = new List<int>();
            var list = UnitySingleton<DataManager>.Instance.GetBgmList();
            for (int i = 0; i < list.Count; i++)
            {
                bgmList.Add(list[i].id);
            }
        }
    }

    public bool IsBgmSelectedAll()
    {
        // Compares counts only. For example, 5 selected ids against 5 listed tracks gives true
        // without checking which ids they are, so the result depends on the ids staying unique.
        return bgmList.Count == UnitySingleton<DataManager>.Instance.GetBgmList().Count;
    }

    public void AddBgm(int id)
    {
        if (bgmList == null)
        {
            CheckBgmList();
        }

        if (bgmList.Contains(id) == false)
        {
            bgmList.Add(id);
        }
    }

    public void SubtractionBgm(int id)
    {
        if (bgmList == null)
        {
            CheckBgmList();
        }

        // -1 means not found. Only the first match is removed, which clears the id from any list
        // built through AddBgm.
        int remve_id = -1;
        for (int i = 0; i < bgmList.Count; i++)
        {
            if (bgmList[i] == id)
            {
                remve_id = i;
                break;
            }
        }

        if (remve_id >= 0)
        {
            bgmList.RemoveAt(remve_id);
        }
    }

    public void AllClearBgmList()
    {
        bgmList.Clear();
    }

    public bool CheckBgmSelected(int id)
    {
        if (bgmList == null)
        {
            CheckBgmList();
        }

        return bgmList.Contains(id);
    }
}
