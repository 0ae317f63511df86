using System;

/// <summary>
/// A menu of a store, bought with theme coins. It opens once its store is open and the menu
/// unlock_id is eaten (0 = none). Its texts are the cook texts "menu_name_{mid}" and
/// "menu_desc_{mid}".
/// </summary>
[Serializable]
public class ExportCookMenu
{
    public int mid;
    public int sid;
    public int unlock_id;
    public int cost;
    public string res_icon;
    public string res_detail;

    // DataManager에서 연결
    [Newtonsoft.Json.JsonIgnore]
    public ExportCookMenu unlockTarget;
    [Newtonsoft.Json.JsonIgnore]
    public ExportCookStore menuStore;
    // 유저 데이터에서 설정
    [Newtonsoft.Json.JsonIgnore]
    public bool IsClear;

    [Newtonsoft.Json.JsonIgnore]
    public string Name { get { return UnitySingleton<DataManager>.Instance.GetCookText(string.Format("menu_name_{0}", mid)); } }

    [Newtonsoft.Json.JsonIgnore]
    public string Description { get { return UnitySingleton<DataManager>.Instance.GetCookText(string.Format("menu_desc_{0}", mid)); } }

    /// <summary>
    /// The cost less the current menu sale: cost 1000 with 10% sale gives 900.
    /// </summary>
    [Newtonsoft.Json.JsonIgnore]
    public int FinalCost { get { return cost * (100 - DataManager.CookMenuSalePercent) / 100; } }

    [Newtonsoft.Json.JsonIgnore]
    public bool IsUnlock
    {
        get
        {
            if (menuStore != null && menuStore.IsUnlock == false)
                return false;
            if (unlockTarget == null)
                return true;
            return unlockTarget.IsClear;
        }
    }

    // 이 메뉴로 열리는 다음 메뉴
    [Newtonsoft.Json.JsonIgnore]
    public ExportCookMenu Next { get { return UnitySingleton<DataManager>.Instance.GetCookMenuByUnlockId(mid); } }
}
