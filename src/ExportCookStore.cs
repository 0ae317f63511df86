using System;
using System.Collections.Generic;

/// <summary>
/// A restaurant of the tower, in tower order. It opens once the store unlock_id is cleared (0 =
/// open from the start); a store of an event theme opens only while that theme is shown. It is
/// cleared once all its menus are eaten. Its name is the cook text "store_name_{sid}".
/// </summary>
[Serializable]
public class ExportCookStore
{
    public int sid;
    public int theme;
    public int unlock_id;
    public string res;
    public string clerk;
    public int restar;
    public int retime;

    // DataManager에서 연결
    [Newtonsoft.Json.JsonIgnore]
    public ExportCookStore unlockTarget;
    [Newtonsoft.Json.JsonIgnore]
    public List<ExportCookRibbon> ribbonDataList;
    [Newtonsoft.Json.JsonIgnore]
    public List<ExportCookMenu> menuDataList;

    [Newtonsoft.Json.JsonIgnore]
    public string Name { get { return UnitySingleton<DataManager>.Instance.GetCookText(string.Format("store_name_{0}", sid)); } }

    [Newtonsoft.Json.JsonIgnore]
    public bool IsUnlock
    {
        get
        {
            if (theme != (int)THEME_ID.NORMAL && theme != UnitySingleton<AppManager>.Instance.ThemeID)
                return false;
            if (unlockTarget == null)
                return true;
            return unlockTarget.IsClear;
        }
    }

    [Newtonsoft.Json.JsonIgnore]
    public bool IsClear { get { return MenuCount > 0 && MenuClearCount == MenuCount; } }

    [Newtonsoft.Json.JsonIgnore]
    public int MenuCount { get { return menuDataList == null ? 0 : menuDataList.Count; } }

    [Newtonsoft.Json.JsonIgnore]
    public int MenuClearCount { get { return menuDataList == null ? 0 : menuDataList.FindAll(a => a.IsClear).Count; } }

    #region RIBBON
    // 리본판은 매장 클리어 후 열린다
    public bool IsRibbonPlateOpen()
    {
        return IsClear;
    }

    public int GetRibbonLevel()
    {
        return UnitySingleton<AppManager>.Instance.UserCook.GetUserCookStoreData(sid).ribbonLevel;
    }

    public void SetRibbonLevel(int level)
    {
        UnitySingleton<AppManager>.Instance.UserCook.GetUserCookStoreData(sid).ribbonLevel = level;
    }

    /// <summary>
    /// Null at the top level.
    /// </summary>
    [Newtonsoft.Json.JsonIgnore]
    public ExportCookRibbon NextRibbonLevelData
    {
        get
        {
            if (ribbonDataList == null)
                return null;
            int next_level = GetRibbonLevel() + 1;
            return ribbonDataList.Find(a => a.level == next_level);
        }
    }

    /// <summary>
    /// The bonuses of every level reached so far, added up.
    /// </summary>
    [Newtonsoft.Json.JsonIgnore]
    public int CurrentRibbonBonus
    {
        get
        {
            int bonus = 0;
            if (ribbonDataList != null)
            {
                int level = GetRibbonLevel();
                for (int i = 0; i < ribbonDataList.Count; i++)
                {
                    if (ribbonDataList[i].level <= level)
                        bonus += ribbonDataList[i].bonus;
                }
            }
            return bonus;
        }
    }
    #endregion
}
