/*
 * Guest collection popup that switches between a list panel and a detail panel, both attached as
 * components at runtime and filled by reading back from this popup. OnAwake runs AppManager's
 * collection checks, then loads all guests and counts the collected ones. Guest display objects
 * are instantiated once per id and kept in a pool. SetNewGuestFocus queues new guests. Returning
 * to the list or closing calls SetNewGuestOwner on each queued guest and saves user info, while
 * entering detail discards the queue.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIPopupGuestBook : UIPopupBase
{
    public enum ViewState
    {
        None,
        GuestList,
        GuestDetail
    }

    private UILabel ui_title;
    private UILabel ui_count;
    private UISprite ui_dot_line;

    private GameObject btn_close;
    private GameObject btn_back;

    private UIPopupGuestBookList uiGuestBookList;
    private UIPopupGuestBookDetail uiGuestBookDetail;
    /// <summary>
    /// None means no panel has been chosen yet. OnStart opens the list only from this state, so a
    /// detail view requested before Start is kept.
    /// </summary>
    private ViewState viewState = ViewState.None;

    /// <summary>
    /// Computed once in OnAwake as the count of entries whose IsCollected is true.
    /// </summary>
    private int hasGuestCount = 0;

    /// <summary>
    /// Keyed by guest id so each guest is queued at most once until the queue is flushed or
    /// cleared.
    /// </summary>
    private Dictionary<int, ExportCookGuest> newGuestFocusDic = new Dictionary<int, ExportCookGuest>(); 
    // 도감 체크용
    public List<ExportCookGuest> guestDataListAll { get; private set; }

    // 손님 오브젝트 캐싱 풀
    private Dictionary<int, GuestBase> guestUnitPoolDic = new Dictionary<int, GuestBase>();
    /// <summary>
    /// Parent of every pooled guest instance. ReleaseGuestObject moves instances back under it.
    /// </summary>
    private Transform transGuestParent;

    protected override void OnAwake()
    {
        var trans = transform;
        transGuestParent = trans.Find("guest_parent");

        ui_title = trans.Find("ui_bg/ui_title").GetComponent<UILabel>();
        ui_count = trans.Find("ui_bg/ui_count").GetComponent<UILabel>();
        ui_dot_line = trans.Find("ui_bg/ui_dot_line").GetComponent<UISprite>();

        btn_close = trans.Find("btn_close").gameObject;
        btn_back = trans.Find("btn_back").gameObject;

        UIButtonEvent.Get(btn_close).onClick = OnClickBtnClose;
        UIButtonEvent.Get(btn_back).onClick = OnClickBtnBack;

        // Each panel gets a fresh controller here and later pulls its data from this popup through
        // SetGuestDataList.
        uiGuestBookList = trans.Find("ui_book_list").gameObject.AddComponent<UIPopupGuestBookList>();
        uiGuestBookDetail = trans.Find("ui_book_detail").gameObject.AddComponent<UIPopupGuestBookDetail>();

        uiGuestBookList.onClickItem = OnClickGuestListItem;

        UnitySingleton<AppManager>.Instance.GuestCollectAllCheck();
        UnitySingleton<AppManager>.Instance.ResetGuestCollectAddCount();

        guestDataListAll = UnitySingleton<DataManager>.Instance.GetCookGuesBooktList();

        // For example, 40 guests with 12 collected gives 12, shown later as 12/40.
        hasGuestCount = guestDataListAll.FindAll((a) => { return a.IsCollected(); }).Count;
    }

    protected override void OnStart()
    {
        base.OnStart();

        if (viewState == ViewState.None)
        {
            SetViewState(ViewState.GuestList);
        }
    }

    public override void OnCloseComplete()
    {
        var botUI = UnitySingleton<BotUI>.Instance;
        if (botUI != null)
        {
            botUI.CheckAlmanacNoti();
        }
    }

    public override bool OnKeyBack()
    {
        // In detail, back goes to the list and returns false instead of the base result.
        if (viewState == ViewState.GuestDetail)
        {
            SetViewState(ViewState.GuestList);
            return false;
        }
        return base.OnKeyBack();
    }

    public GuestBase GetGuestObjectByID(int _id)
    {
        return GetGuestObject(UnitySingleton<DataManager>.Instance.GetCookGuestByID(_id));
    }

    public GuestBase GetGuestObject(ExportCookGuest _data)
    {
        // A repeated id returns the cached instance instead of loading the prefab again.
        if (guestUnitPoolDic.ContainsKey(_data.id))
        {
            return guestUnitPoolDic[_data.id];
        }

        var obj = ResourceHelper.LoadAssetPrefab(string.Format("Prefab/Guest/{0}", _data.res));
        // A missing prefab returns null and caches nothing, so the next request tries to load
        // again.
        if (obj == null)
            return null;

        var unit = Instantiate(obj, Vector3.zero, Quaternion.identity, transGuestParent);
        unit.name = obj.name;

        var guestUnit = unit.GetComponent<GuestBase>();
        if (guestUnit == null)
        {
            guestUnit = unit.AddComponent<GuestBase>();
        }

        // Only the first BoxCollider2D found in the instance or its children is disabled.
        var coll = unit.GetComponentInChildren<BoxCollider2D>();
        if (coll != null)
            coll.enabled = false;

        guestUnit.Init();
        // Init runs before cookGuestData is assigned.
        guestUnit.cookGuestData = _data;
        guestUnitPoolDic.Add(_data.id, guestUnit);

        return guestUnit;
    }

    public void ReleaseGuestObject(GuestBase guest)
    {
        // This only reparents. The instance stays in the pool with its active state unchanged.
        if(guest != null)
            guest.transCache.SetParent(transGuestParent);
    }

    void ClearNewGuestFocus()
    {
        newGuestFocusDic.Clear();
    }

    public bool HasNewGuestFocus(int _id)
    {
        return newGuestFocusDic.ContainsKey(_id);
    }

    public void SetNewGuestFocus(ExportCookGuest _data)
    {
        // Guests not reporting IsNewGuestOwner are ignored, as is an id already queued.
        if (_data.IsNewGuestOwner() && !newGuestFocusDic.ContainsKey(_data.id))
        {
            newGuestFocusDic.Add(_data.id, _data);
        }
    }

    void SaveNewGuestFocusData()
    {
        // An empty queue skips the save entirely.
        if (newGuestFocusDic.Count == 0)
            return;

        foreach (KeyValuePair<int, ExportCookGuest> item in newGuestFocusDic)
        {
            item.Value.SetNewGuestOwner();
        }

        // Clearing after marking means a second call finds nothing and does not save again.
        ClearNewGuestFocus();
        UnitySingleton<AppManager>.Instance.UserInfoSave();
    }

    private void SetTitleCount()
    {
        if (viewState == ViewState.GuestList)
        {
            ui_title.color = Color.white;
            // NGUI color tags color the collected count and the "/total" part separately, e.g.
            // 12/40.
            ui_count.text = string.Format("[FCFF00]{0}[-][21569D]/{1}[-]", hasGuestCount, guestDataListAll.Count);
            ui_dot_line.color = new Color(44 / 255.0f, 124 / 255.0f, 231 / 255.0f);
        }
        else
        {
            ui_title.color = new Color(75 / 255.0f, 137 / 255.0f, 220 / 255.0f);
            ui_count.text = string.Format("[4B89DC]{0}[-][21569D]/{1}[-]", hasGuestCount, guestDataListAll.Count);
            ui_dot_line.color = Color.white;
        }
    }

    void SetViewState(ViewState state)
    {
        viewState = state;

        if (viewState == ViewState.GuestList)
        {
            // Entering the list commits queued guests before the list is rebuilt.
            SaveNewGuestFocusData();

            btn_back.SetActive(false);
            uiGuestBookDetail.SetActive(false);
            uiGuestBookList.SetActive(true);
            uiGuestBookList.SetGuestDataList(this);
        }
        else
        {
            // Entering detail drops the queue without marking or saving it.
            ClearNewGuestFocus();

            btn_back.SetActive(true);
            uiGuestBookList.SetActive(false);
            uiGuestBookDetail.SetActive(true);
            uiGuestBookDetail.SetGuestDataList(this);
        }

        // Runs last so the title, count and line colors match the state just set.
        SetTitleCount();
    }

    public void SetViewDetailItem(ExportCookGuest item)
    {
        SetViewState(ViewState.GuestDetail);
        // The state change comes first so the detail panel is active and filled before the focus
        // is set.
        uiGuestBookDetail.SetFocusItem(item);
    }

    public void SetViewDetailIndex(int index)
    {
        SetViewState(ViewState.GuestDetail);
        uiGuestBookDetail.SetFocusIndex(index);
    }

    void OnClickGuestListItem(UIPopupGuestBookList.GuestBookListItem item)
    {
        // List clicks are ignored unless the list panel is current.
        if (viewState == ViewState.GuestList)
        {
            SetViewDetailItem(item.cookGuestData);
        }
    }

    void OnClickBtnClose()
    {
        UnitySingleton<SoundManager>.Instance.PlayButtonClick();

        SaveNewGuestFocusData();

        OnPopupCancel();
    }

    void OnClickBtnBack()
    {
        UnitySingleton<SoundManager>.Instance.PlayButtonClick();

        if (viewState == ViewState.GuestDetail)
        {
            SetViewState(ViewState.GuestList);
        }
    }

    public int GetCookGuestListCount()
    {
        // Null only before OnAwake has loaded the list.
        if (guestDataListAll != null)
            return guestDataListAll.Count;

        return 0;
    }
}
