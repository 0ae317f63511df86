using System;

/// <summary>
/// A guest of the tower. collect and collect_val are its collection rule (see
/// UserCookData.GuestCollectDataCheck). Its texts are the cook texts "guest_name_{id}" and
/// "guest_desc_{id}".
/// </summary>
[Serializable]
public class ExportCookGuest
{
    public enum GuestKind
    {
        Normal,
        Special,
        Event,
        Clerk,
        Balloon,
        Worker,
    }

    public enum GenderType
    {
        Male,
        Female,
    }

    public enum BuffKind
    {
        None,
        TouchCoin,
    }

    public int id;
    public int sort;
    public GuestKind kind;
    public int theme;
    public GUEST_COLLECT collect;
    public int collect_val;
    public string res;
    public GenderType gender;
    public BuffKind buff;
    public int buff_val;

    [Newtonsoft.Json.JsonIgnore]
    public string Name { get { return UnitySingleton<DataManager>.Instance.GetCookText(string.Format("guest_name_{0}", id)); } }

    [Newtonsoft.Json.JsonIgnore]
    public string Description { get { return UnitySingleton<DataManager>.Instance.GetCookText(string.Format("guest_desc_{0}", id)); } }

    public bool IsCollected()
    {
        return UnitySingleton<AppManager>.Instance.UserCook.IsGuestCollected(id);
    }

    // 수집 후 아직 도감에서 확인하지 않은 손님
    public bool IsNewGuestOwner()
    {
        return IsCollected() && !UnitySingleton<AppManager>.Instance.UserCook.IsReadGuestNewCollected(id);
    }

    public void SetNewGuestOwner()
    {
        UnitySingleton<AppManager>.Instance.UserCook.ReadGuestNewCollected(id);
    }
}
