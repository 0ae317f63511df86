/*
 * Lists every guest of the same guest book as rows in a scroll view and reports which row was
 * clicked. Init finds the row template and scroll view once; SetGuestDataList builds or refreshes
 * a CUIListView whose callbacks draw each row from guestDataListAll. Each row shows a name, a new
 * marker or a hidden placeholder, and borrows a character object from the guest book while it is
 * collected.
 */
using UnityEngine;
using System;


[RequireComponent(typeof(UIPanel))]
public class UIPopupGuestBookList : MonoBehaviour
{
    private Transform transCache = null;
    private UnityEngine.GameObject prefab;

    private UIScrollView ui_scrollview;
    private CUIListView ui_listview;
    private UIPopupGuestBook ui_guest_book;

    /// <summary>
    /// Rows take the current value each time they are redrawn, so changes reach visible rows only
    /// after a refresh.
    /// </summary>
    public System.Action<GuestBookListItem> onClickItem;

    // Use this for initialization
    void Awake()
    {
        Init();
    }


    public void SetGuestDataList(UIPopupGuestBook guest_book)
    {
        Init();

        ui_guest_book = guest_book;

        if (ui_listview == null)
        {
            ui_listview = new CUIListView();
            ui_listview.m_scItemList = ui_scrollview.gameObject;
            ui_listview.m_pfItem = prefab;
            ui_listview.OnUpdateItem = OnListUpdateItem;
            ui_listview.OnGetItemCount = GetListItemCount;
            ui_listview.Init();
        }
        else
        {
            ui_listview.Refresh();
        }
    }

    public void Init()
    {
        if (transCache != null)
        {
            return;
        }

        transCache = transform;
        prefab = transCache.Find("ui_item").gameObject;
        // Every row cloned from the template carries a GuestBookListItem.
        prefab.AddComponent<GuestBookListItem>();
        ui_scrollview = transCache.Find("ui_scrollview").GetComponent<UIScrollView>();
    }

    public void SetActive(bool is_active)
    {
        this.gameObject.SetActive(is_active);
    }

    private int GetListItemCount()
    {
        return ui_guest_book.GetCookGuestListCount();
    }

    private void OnListUpdateItem(int index, GameObject go)
    {
        ExportCookGuest guest = ui_guest_book.guestDataListAll[index];

        GuestBookListItem item = go.GetComponent<GuestBookListItem>();
        item.SetCookGuestData(index, guest, ui_guest_book);
        // Reassigned on every redraw because row objects are reused.
        item.onClick = this.onClickItem;
    }

    public class GuestBookListItem : MonoBehaviour
    {
        Transform transCache = null;

        UISprite ui_new;
        UISprite ui_hidden;
        UILabel ui_name;

        public ExportCookGuest cookGuestData { get; private set; }

        private GuestBase cook_guest = null;
        private int item_index = -1;

        public System.Action<GuestBookListItem> onClick;

        private void Init()
        {
            if (transCache == null)
            {
                transCache = transform;
                ui_new = transCache.Find("ui_new").GetComponent<UISprite>();
                ui_hidden = transCache.Find("ui_hidden").GetComponent<UISprite>();
                ui_name = transCache.Find("ui_name").GetComponent<UILabel>();
            }
        }

        public void SetCookGuestData(int index, ExportCookGuest _data, UIPopupGuestBook _guest_book)
        {
            Init();

            item_index = index;
            cookGuestData = _data;

            // A null entry leaves the row as it was, including any character it already holds.
            if (cookGuestData == null)
            {
                return;
            }

            if (cook_guest != null)
            {
                // The previous character goes back to the guest book before the row shows
                // different data.
                _guest_book.ReleaseGuestObject(cook_guest);
                cook_guest = null;
            }

            bool collected = cookGuestData.IsCollected();
            if (!collected)
            {
                ui_name.text = "???";
                ui_new.enabled = false;
                ui_hidden.enabled = true;
                return;
            }

            ui_name.text = cookGuestData.Name
                ;
            ui_new.enabled = cookGuestData.IsNewGuestOwner();
            ui_hidden.enabled = false;

            cook_guest = _guest_book.GetGuestObject(cookGuestData);
            if (cook_guest != null)
            {
                cook_guest.Init();
                cook_guest.SetSpeed(1f);
                cook_guest.SetAniState(CookUnitAnimator.AniState.Idle);
                // Sort depth rises by 50 per guest kind from 200; kind 2 gives 300.
                cook_guest.OrderDepth = 200 + 50 * (int)cookGuestData.kind;

                cook_guest.cookGuestData = cookGuestData;
                cook_guest.transCache.SetParent(transCache);
                cook_guest.transCache.localPosition = new Vector3(0f, -40f);
                cook_guest.transCache.localScale = new Vector3(1.2f, 1.2f);
            }
        }

        /// <summary>
        /// NGUI sends OnClick to the clicked row; it plays the click sound and passes the row to
        /// the handler if one is set.
        /// </summary>
        private void OnClick()
        {
            SoundManager.Instance.PlayButtonClick();

            if (onClick != null)
            {
                onClick(this);
            }
        }
    }
}
