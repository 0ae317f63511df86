/*
 * Shows one guest at a time in a horizontally scrolling strip, with name and description labels
 * for whichever row is centered. Init looks up child objects once and wires the centering callback
 * and the buttons. SetGuestDataList binds the owning guest book and builds or refreshes a
 * CUIListView whose callbacks read guestDataListAll and GetCookGuestListCount from that book.
 * Focus moves only when the scroll view centers on a row, so the arrow buttons and SetFocusIndex
 * ask the list view to center an index and let OnScrollCenter do the rest. Share buttons fill an
 * off-screen capture panel with the focused guest, take a screenshot and pass it to AppManager.
 */
using UnityEngine;
using System;


[RequireComponent(typeof(UIPanel))]
public class UIPopupGuestBookDetail : MonoBehaviour
{
    /// <summary>
    /// Set on the first Init call and used as the "already initialized" flag, so Awake and
    /// SetGuestDataList can both call Init without repeating lookups or adding a second component
    /// to the prefab.
    /// </summary>
    private Transform transCache = null;
    /// <summary>
    /// Row template from the hierarchy; GuestBookDetailItem is added to it so every row cloned from
    /// it carries one.
    /// </summary>
    private UnityEngine.GameObject prefab;

    private UILabel ui_name;
    private UILabel ui_desc;
    private UISprite btn_left;
    private UISprite btn_right;

    
    private UIScrollView ui_scrollview;
    private CUIListView ui_listview;
    private UICenterOnChild ui_center_child;

    /// <summary>
    /// -1 means nothing is focused; otherwise it is the focused guest's position in the guest
    /// book's guestDataListAll.
    /// </summary>
    private int _focuseIndex = -1;
    public int FocusIndex
    {
        get { return _focuseIndex; }
        private set { _focuseIndex = value; }
    }
    public GuestBookDetailItem FocusItem { get; private set; } 

    /// <summary>
    /// Also acts as a busy flag: any value other than NONE means a capture is running, and further
    /// share clicks are ignored until the capture callback resets it.
    /// </summary>
    private SHARE_KIND share_kind = SHARE_KIND.NONE;        // SNS공유 종류

    private UIPopupGuestBook ui_guest_book;

    /// <summary>
    /// Created on the first share and reused afterwards.
    /// </summary>
    private UIGuestCapture ui_guest_capture = null;         // 캡쳐만들기위한 정보판

    // Use this for initialization
    void Awake()
    {
        Init();
    }


    public void SetGuestDataList(UIPopupGuestBook guest_book)
    {
        // Covers the case where this is called before Awake has run.
        Init();

        // Cleared so the first centering after a rebind always refreshes the labels, even if the
        // same row object is centered again.
        FocusItem = null;
        FocusIndex = -1;

        ui_guest_book = guest_book;

        // The list view is built once; later calls only refresh it so rows are redrawn from the
        // current data.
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
        prefab = transCache.Find("ui_scroll/ui_item").gameObject;
        prefab.AddComponent<GuestBookDetailItem>();
        ui_scrollview = transCache.Find("ui_scroll/ui_scrollview").GetComponent<UIScrollView>();
        ui_center_child = ui_scrollview.GetComponent<UICenterOnChild>();
        // Centering is the single route into SetFocusInfo.
        ui_center_child.onCenter = this.OnScrollCenter;

        ui_name = transCache.Find("ui_name").GetComponent<UILabel>();
        ui_desc = transCache.Find("ui_desc").GetComponent<UILabel>();
        btn_left = transCache.Find("ui_buttons/btn_left").GetComponent<UISprite>();
        btn_right = transCache.Find("ui_buttons/btn_right").GetComponent<UISprite>();
        UIButtonEvent.Get(btn_left.gameObject).onClick = OnClickLeft;
        UIButtonEvent.Get(btn_right.gameObject).onClick = OnClickRight;

        // sns
        UIButtonEvent.Get(transCache.Find("ui_share_group/btn_sns1").gameObject).onClick = OnClickSNS01;
        UIButtonEvent.Get(transCache.Find("ui_share_group/btn_sns2").gameObject).onClick = OnClickSNS02;
        UIButtonEvent.Get(transCache.Find("ui_share_group/btn_sns3").gameObject).onClick = OnClickSNS03;
    }

    void SetFocusInfo(GuestBookDetailItem item)
    {
        if (FocusItem == item || item == null)
        {
            return;
        }


        // The index comes from the row's data, not from the row. With 10 guests, focus on index 0
        // dims the left arrow to 0.35, and index 9 dims the right one.
        FocusIndex = ui_guest_book.guestDataListAll.IndexOf(item.cookGuestData);

        btn_left.alpha = FocusIndex <= 0 ? 0.35f : 1f;
        btn_right.alpha = FocusIndex >= GetListItemCount() - 1 ? 0.35f : 1f;


        // The previous row goes back to its idle animation before the new one starts greeting.
        if (FocusItem != null)
        {
            FocusItem.SetFocus(false);
        }

        FocusItem = item;
        FocusItem.SetFocus(true);

        ExportCookGuest guest = FocusItem.cookGuestData;
        if (guest != null)
        {
            bool collected = guest.IsCollected();
            // Uncollected guests show a placeholder name but keep their description, and the
            // new-guest handling below is skipped.
            if (!collected)
            {
                ui_name.text = "???";
                ui_desc.text = guest.Description;
                return;
            }

            ui_name.text = guest.Name
                ;
            ui_desc.text = guest.Description;

            // The first time a newly acquired guest is focused it is recorded through the guest
            // book; HasNewGuestFocus keeps it from being recorded twice.
            if (guest.IsNewGuestOwner() && !ui_guest_book.HasNewGuestFocus(guest.id))
            {
                ui_guest_book.SetNewGuestFocus(guest);
            }
        }
    }

    public void SetActive(bool is_active)
    {
        this.gameObject.SetActive(is_active);
    }

    public void SetFocusIndex(int index)
    {
        // Clamped to 0..count, so an IndexOf result of -1 becomes 0.
        index = Mathf.Clamp(index, 0, GetListItemCount());
        ui_listview.SetFocusOnCenter(index, OnScrollCenter, false);
    }

    public void SetFocusItem(ExportCookGuest item)
    {
        // If the guest is not in guestDataListAll, IndexOf gives -1 and SetFocusIndex turns that
        // into the first entry.
        SetFocusIndex(ui_guest_book.guestDataListAll.IndexOf(item));
    }

    private int GetListItemCount()
    {
        return ui_guest_book.GetCookGuestListCount();
    }

    private void OnListUpdateItem(int index, GameObject go)
    {
        // Called by the list view for each row it shows; the index reads guestDataListAll
        // directly, so it must agree with GetCookGuestListCount.
        ExportCookGuest guest = ui_guest_book.guestDataListAll[index];

        GuestBookDetailItem item = go.GetComponent<GuestBookDetailItem>();
        item.SetCookGuestData(index, guest, ui_guest_book);
    }

    private void OnScrollCenter(GameObject go)
    {
        GuestBookDetailItem item = go.GetComponent<GuestBookDetailItem>();

        if (FocusItem == item)
        {
            return;
        }

        SetFocusInfo(item);
    }

    private void OnClickLeft()
    {
        SoundManager.Instance.PlayButtonClick();
        // At the first entry nothing happens; with no focus yet (FocusIndex -1) index is -2 and
        // the click is ignored too.
        int index = FocusIndex - 1;
        if (index < 0)
        {
            return;
        }

        ui_listview.SetFocusOnCenter(index, OnScrollCenter, true);
    }

    private void OnClickRight()
    {
        SoundManager.Instance.PlayButtonClick();
        int index = FocusIndex + 1;
        // With 5 guests and focus on 4, index 5 equals the count and the click is ignored.
        if (index >= GetListItemCount())
        {
            return;
        }

        ui_listview.SetFocusOnCenter(index, OnScrollCenter, true);
    }

    // sns 
    void OnClickSNS01()
    {
        SoundManager.Instance.PlayButtonClick();
        ShareScreenShot(SHARE_KIND.TWITTER);
    }

    void OnClickSNS02()
    {
        SoundManager.Instance.PlayButtonClick();
        ShareScreenShot(SHARE_KIND.FACEBOOK);
    }

    void OnClickSNS03()
    {
        SoundManager.Instance.PlayButtonClick();
        ShareScreenShot(SHARE_KIND.INSTA);
    }

    private void ShareScreenShot(SHARE_KIND kind)
    {
        if (SHARE_KIND.NONE != share_kind)
        {
            return;
        }

        share_kind = kind;

        if (ui_guest_capture == null)
        {
            // The capture panel is loaded on first use and placed at a fixed offset to the side of
            // this popup.
            var capture_obj = ResourceHelper.LoadAssetPrefab("Prefab/Common/ui_guest_capture");
            ui_guest_capture = NGUITools.AddChild(transCache.gameObject, capture_obj).GetComponent<UIGuestCapture>();
            ui_guest_capture.name = capture_obj.name;
            ui_guest_capture.transform.localPosition = new Vector3(-1920f, 0f);
        }

        ui_guest_capture.gameObject.SetActive(true);
        // The panel is filled with the focused guest before the capture starts.
        ui_guest_capture.SetGuestInfo(FocusItem.cookGuestData);
        ui_guest_capture.ScreenCapture(
            () =>
            {
                // Runs once the capture is done: shares the captured image with the chosen kind,
                // then clears share_kind so the next share click is accepted, and hides the panel.
                AppManager.Instance.ShareScreenshot(
                    share_kind, ui_guest_capture.capture, SHARE_CALL.GUEST, OnShareResult
                    );

                share_kind = SHARE_KIND.NONE;
                ui_guest_capture.gameObject.SetActive(false);
            }
        );
    }

    private void OnShareResult(bool is_success)
    {

    }

    // 디테일정보 아이템.
    public class GuestBookDetailItem : MonoBehaviour
    {
        /// <summary>
        /// Character scale is GuestScaleMax while the row sits at the clip center and shrinks
        /// toward GuestScaleMin as it moves one collider width away.
        /// </summary>
        const float GuestScaleMin = 1.5f;
        const float GuestScaleMax = 2f;

        Transform transCache = null;

        UISprite ui_new;
        UISprite ui_hidden;

        UIPanel ui_panel;
        BoxCollider2D boxCollider;

        public int item_index { get; private set; }

        public ExportCookGuest cookGuestData { get; private set; }

        /// <summary>
        /// Borrowed from the guest book with GetGuestObject and handed back with ReleaseGuestObject
        /// before the row is rebound, since the list view reuses row objects.
        /// </summary>
        private GuestBase cook_guest = null;

        private void Init()
        {
            if (transCache != null)
            {
                return;
            }

            transCache = transform;
            ui_new = transCache.Find("ui_new").GetComponent<UISprite>();
            ui_hidden = transCache.Find("ui_hidden").GetComponent<UISprite>();

            // The clipping panel that Update measures each row's distance against.
            ui_panel = GetComponentInParent<UIPanel>();
            boxCollider = GetComponent<BoxCollider2D>();
        }

        public void SetCookGuestData(int index, ExportCookGuest _data, UIPopupGuestBook _guest_book)
        {
            Init();

            item_index = index;
            cookGuestData = _data;

            if (cook_guest != null)
            {
                _guest_book.ReleaseGuestObject(cook_guest);
                cook_guest = null;
            }

            // Uncollected guests get the hidden sprite and no character.
            bool collected = cookGuestData.IsCollected();
            if (!collected)
            {
                ui_new.enabled = false;
                ui_hidden.enabled = true;
                return;
            }

            ui_new.enabled = cookGuestData.IsNewGuestOwner();
            ui_hidden.enabled = false;

            cook_guest = _guest_book.GetGuestObject(cookGuestData);
            if (cook_guest != null)
            {
                cook_guest.Init();
                cook_guest.SetSpeed(1f);
                cook_guest.cookGuestData = cookGuestData;
                cook_guest.OrderDepth = 200 + 50 * index;
                cook_guest.OrderDepth = 200 + 50 * (int)cookGuestData.kind;
                cook_guest.transCache.SetParent(transCache);
                cook_guest.transCache.localPosition = new Vector3(0f, -120f);
                cook_guest.transCache.localScale = new Vector3(GuestScaleMax, GuestScaleMax);
            }
        }

        public void SetFocus(bool is_focus)
        {
            // Rows without a character (uncollected guests) show no focus change.
            if (cook_guest == null)
            {
                return;
            }

            if (is_focus)
            {
                cook_guest.SetAniState(CookUnitAnimator.AniState.Greeting);
            }
            else
            {
                cook_guest.SetAniState(CookUnitAnimator.AniState.Idle);
            }
        }

        private void Update()
        {
            if (ui_panel != null)
            {
                // Example: collider width 400, row 100 units from the clip center gives ratio 0.25
                // and input 0.75, so the character scale is Lerp(1.5, 2, 0.75) = 1.875; 400 or
                // more away gives 1.5. Rows without a character scale their hidden sprite between
                // 0.75 and 1 the same way.
                float offsetX = this.transCache.localPosition.x - ui_panel.clipOffset.x;
                float distanceRatio = Mathf.Abs(offsetX) / boxCollider.size.x;
                distanceRatio = Mathf.Clamp(distanceRatio, 0f, 1f);

                float scale = 1f - distanceRatio;
                if (cook_guest != null)
                {
                    scale = Mathf.Lerp(GuestScaleMin, GuestScaleMax, scale);
                    cook_guest.transCache.localScale = new Vector3(scale, scale);
                }
                else
                {
                    scale = Mathf.Lerp(0.75f, 1f, scale);
                    ui_hidden.transform.localScale = new Vector3(scale, scale);
                }
            }
        }
    }
}
