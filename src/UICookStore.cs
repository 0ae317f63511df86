/*
 * Builds one cook store panel from ExportCookStore data and runs the guests that visit it. Awake
 * or Init finds child widgets by path, and SetCookStoreData fills the title, ribbon, timer and
 * menu slots and places the clerk. LoadCookGuest adds walking guests, at most two at a time and
 * only once a menu is cleared. When a guest reports Exit through OnGuestStateEvent, it is
 * destroyed and replaced. A static CookStoreGuestHelper, shared by every store, counts live
 * special and event guests per guest id in StoreGuestLife records and stamps their enter and exit
 * times, so those guests are capped and kept from returning too soon.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UICookStore : MonoBehaviour
{
    /// <summary>
    /// Static, so its counts and cooldowns span every UICookStore instance at once, not just this
    /// store.
    /// </summary>
    public static CookStoreGuestHelper storeGuestHelper = new CookStoreGuestHelper();

    /// <summary>
    /// Guest OrderDepth values start here, and the clerk is given depth 1 in LoadStoreClerk;
    /// OnGuestStateEvent renumbers guests from this base after one leaves.
    /// </summary>
    public const int GuestStartDepth = 2;

    [SerializeField]
    public bool RoofWorksVisible = true;

    /// <summary>
    /// Guests spawned by this store; a guest's index here decides its OrderDepth, and LoadCookGuest
    /// never lets the count exceed two.
    /// </summary>
    private List<CookGuest> cookGuestList = new List<CookGuest>();

    private UIWidget ui_store_bg;
    private UILabel ui_title;
    private Transform trans_enter;
    private Transform trans_wait;
    private Transform trans_wait_r;
    private Transform trans_exit;
    private CookGuest ui_cook_clerk;
    [SerializeField]
    private int rooftopOffset;
    [SerializeField]
    private int roofBgOffset;
    [SerializeField]
    private int height;
    [SerializeField]
    public ExportCookStore cookStoreData;
    /// <summary>
    /// Filled by GetComponentsInChildren in hierarchy order, so slot i is paired with
    /// menuDataList[i] in LoadMenuList.
    /// </summary>
    private UICookMenu[] cookMenuList;
    public UICookRibbon ui_ribbon;

    private AppManager appManager;
    private DataManager dataManager;

    private bool visibleRender = true;

    /// <summary>
    /// 캐쉬된 transform
    /// </summary>
    public Transform trans_cache { get; private set; }

    /// <summary>
    /// 지붕 작업 y축 오프셋
    /// </summary>
    public int RooftopOffset
    {
        get
        {
            return rooftopOffset;
        }
    }

    /// <summary>
    /// 지붕 배경 작업 y축 오프셋
    /// </summary>
    public int RoofBgOffset
    {
        get
        {
            return roofBgOffset;
        }
    }


    /// <summary>
    /// 높이
    /// </summary>
    public int Height
    {
        get
        {
            return height;
        }
    }

    /// <summary>
    /// 스테이지 넓이를 640으로 수정(물리 충돌용)
    /// </summary>
    public int Width => 640;

    /// <summary>
    /// 강제 재료 구매
    /// </summary>
    public bool IsForceMenuBuy { get; set; }


    /// <summary>
    /// 전체 화면에서 게스트 나갔는지
    /// </summary>
    public bool isGuestScreenOut { get; set; }

    /// <summary>
    /// World position raised by half of Height, e.g. Height 400 lifts y by 200; needs trans_cache,
    /// so read it only after Awake or Init.
    /// </summary>
    public UnityEngine.Vector3 PositionCenter
    {
        get
        {
            UnityEngine.Vector3 vTemp = trans_cache.position;

            vTemp.y += Height * 0.5f;

            return vTemp;
        }
    }

    public UICookStoreTime ui_store_time
    {
        get;
        private set;
    }

    /// <summary>
    /// 마지막 구매 가능 메뉴
    /// </summary>
    public UICookMenu CurrentCookMenu
    {
        // Scans from the last slot backward and returns the highest-index slot whose data is
        // unlocked; slots with no data are skipped, and null means none qualify.
        get
        {
            if (cookMenuList != null)
            {
                for (int index = cookMenuList.Length - 1; index >= 0; index--)
                {
                    UICookMenu uiTemp = cookMenuList[index];

                    if (uiTemp.cookMenuData != null && uiTemp.cookMenuData.IsUnlock)
                    {
                        return uiTemp;
                    }
                }
            }

            return null;
        }
    }

    /// <summary>
    /// 첫번째 메뉴
    /// </summary>
    public UICookMenu FirstCookMenu
    {
        // Only a null array is guarded; slot 0 is returned whether or not it holds menu data.
        get
        {
            if (cookMenuList != null)
            {
                return cookMenuList[0];
            }

            return null;
        }
    }

    /// <summary>
    /// 마지막 메뉴
    /// </summary>
    public UICookMenu LastCookMenu
    {
        get
        {
            if (cookMenuList != null)
            {
                for (int index = cookMenuList.Length - 1; index >= 0; index--)
                {
                    UICookMenu uiTemp = cookMenuList[index];

                    // A mid above zero marks a slot bound to a real menu, so this finds the last
                    // populated slot even if it is still locked.
                    if (uiTemp.cookMenuData != null && uiTemp.cookMenuData.mid > 0)
                    {
                        return uiTemp;
                    }
                }
            }

            return null;
        }
    }

    /// <summary>
    /// 마지막 클리어 메뉴
    /// </summary>
    public UICookMenu LastClearCookMenu
    {
        // Highest-index cleared slot; OnClickMenu uses it to choose which slot plays the purchase
        // animation.
        get
        {
            if (cookMenuList != null)
            {
                for (int index = cookMenuList.Length - 1; index >= 0; index--)
                {
                    UICookMenu uiTemp = cookMenuList[index];

                    if (uiTemp.IsClear)
                    {
                        return uiTemp;
                    }
                }
            }

            return null;
        }
    }

    /// <summary>
    /// 현재 구매 가능한 메뉴 인덱스
    /// </summary>
    public int CurrentCookMenuIndex
    {
        // Same backward scan as CurrentCookMenu but yields the slot index, or -1 when no slot is
        // unlocked.
        get
        {
            if (cookMenuList != null)
            {
                for (int index = cookMenuList.Length - 1; index >= 0; index--)
                {
                    UICookMenu uiTemp = cookMenuList[index];

                    if (uiTemp.cookMenuData != null && uiTemp.cookMenuData.IsUnlock)
                    {
                        return index;
                    }
                }
            }

            return -1;
        }
    }

    /// <summary>
    /// 메뉴 인덱스
    /// </summary>
    public int GetMenuIndex(UICookMenu ui_menu)
    {
        // Compares by reference; -1 comes back both when the list is null and when the widget is
        // not one of this store's slots.
        if (cookMenuList != null)
        {
            int length = cookMenuList.Length;

            for (int index = length - 1; index >= 0; index--)
            {
                if (cookMenuList[index] == ui_menu)
                {
                    return index;
                }
            }
        }

        return -1;
    }

    /// <summary>
    /// 그림 렌더 표시 여부
    /// </summary>
    public bool VisibleRender
    {
        get
        {
            return visibleRender;
        }
        set
        {
            // Unchanged values return early, so repeated sets cost no SetActive calls.
            if (visibleRender == value)
            {
                return;
            }

            visibleRender = value;

            bool isActive = visibleRender;

            ui_store_bg.gameObject.SetActive(isActive);
            ui_title.gameObject.SetActive(isActive);

            for (int index = 0; index < cookMenuList.Length; index++)
            {
                cookMenuList[index].gameObject.SetActive(isActive);
            }

            if (ui_cook_clerk != null)
            {
                ui_cook_clerk.VisibleRender = isActive;
            }

            // Guests spawned later copy this value in LoadCookGuest, so a hidden store also spawns
            // hidden guests.
            for (int index = 0; index < cookGuestList.Count; index++)
            {
                cookGuestList[index].VisibleRender = isActive;
            }
        }
    }

    /// <summary>
    /// Caches child widgets by fixed hierarchy paths; Init repeats the same lookups for calls that
    /// arrive before Awake.
    /// </summary>
    private void Awake()
    {
        appManager = UnitySingleton<AppManager>.Instance;
        dataManager = UnitySingleton<DataManager>.Instance;

        trans_cache = transform;
        ui_store_bg = trans_cache.Find("ui_bg").GetComponent<UIWidget>();
        UIButtonEvent.Get(ui_store_bg.gameObject).onClick = OnClickBackground;

        Transform trans_title = trans_cache.Find("ui_title");

        if (trans_title != null)
        {
            ui_title = trans_cache.Find("ui_title").GetComponent<UILabel>();
        }

        ui_store_time = trans_cache.Find("ui_store_time").GetComponent<UICookStoreTime>();

        // The timer object is forced active here, so it is shown whatever state the prefab saved
        // it in.
        if (!ui_store_time.gameObject.activeSelf)
            ui_store_time.gameObject.SetActive(true);

        // Without includeInactive, slots on inactive children are not collected and get no menu
        // data.
        cookMenuList = trans_cache.GetComponentsInChildren<UICookMenu>();

        Transform ui_ribbon_tr = trans_cache.Find("ui_ribbon");
        if (ui_ribbon_tr != null)
        {
            ui_ribbon = ui_ribbon_tr.GetComponent<UICookRibbon>();
            ui_ribbon.Init();
        }


        trans_enter = trans_cache.Find("ui_guest/enter");
        trans_wait = trans_cache.Find("ui_guest/wait");
        trans_wait_r = trans_cache.Find("ui_guest/wait_r");
        trans_exit = trans_cache.Find("ui_guest/exit");
    }

    /// <summary>
    /// A non-null trans_cache means Awake or an earlier Init already ran, so the lookups are
    /// skipped; otherwise SetCookStoreData can still work on an object whose Awake has not run.
    /// </summary>
    private void Init()
    {
        if (trans_cache != null)
        {
            return;
        }

        appManager = UnitySingleton<AppManager>.Instance;
        dataManager = UnitySingleton<DataManager>.Instance;

        trans_cache = transform;
        ui_store_bg = trans_cache.Find("ui_bg").GetComponent<UIWidget>();
        UIButtonEvent.Get(ui_store_bg.gameObject).onClick = OnClickBackground;

        Transform trans_title = trans_cache.Find("ui_title");

        if (trans_title != null)
        {
            ui_title = trans_cache.Find("ui_title").GetComponent<UILabel>();
        }

        ui_store_time = trans_cache.Find("ui_store_time").GetComponent<UICookStoreTime>();

        if (!ui_store_time.gameObject.activeSelf)
            ui_store_time.gameObject.SetActive(true);

        cookMenuList = trans_cache.GetComponentsInChildren<UICookMenu>();


        Transform ui_ribbon_tr = trans_cache.Find("ui_ribbon");
        if (ui_ribbon_tr != null)
        {
            ui_ribbon = ui_ribbon_tr.GetComponent<UICookRibbon>();
            ui_ribbon.Init();
        }


        trans_enter = trans_cache.Find("ui_guest/enter");
        trans_wait = trans_cache.Find("ui_guest/wait");
        trans_wait_r = trans_cache.Find("ui_guest/wait_r");
        trans_exit = trans_cache.Find("ui_guest/exit");
    }

    private void Start()
    {
        // Adds 2 to 4 seconds to the first guest's delay, but spawns nothing unless data with a
        // cleared menu was already set.
        LoadCookGuest(UnityEngine.Random.Range(2.0f, 4.0f));
    }

    public void SetCookStoreData(ExportCookStore data)
    {
        // Init must come first so the widget references below exist.
        Init();

        cookStoreData = data;

        ui_store_time.SetCookStoreData(data);
        ui_ribbon.SetCookStoreData(data);


        // Title text and position follow the ribbon setup, because SetStoreTitlePosition reads the
        // ribbon's width and plate state.
        SetStoreTitle();
        SetStoreTitlePosition();

        LoadMenuList();
        LoadStoreClerk();
    }

    private void LoadStoreClerk()
    {
        // An existing CookGuest under ui_clerk is reused, so calling SetCookStoreData again does
        // not stack clerks; only when none is found is the prefab named by cookStoreData.clerk
        // loaded.
        Transform trans_clerk = trans_cache.Find("ui_clerk");

        if(!trans_clerk.gameObject.activeSelf)
            trans_clerk.gameObject.SetActive(true);

        ui_cook_clerk = trans_clerk.GetComponentInChildren<CookGuest>();

        if (ui_cook_clerk == null)
        {
            GameObject resGuestObject = ResourceHelper.LoadAssetPrefab(string.Format("Prefab/Guest/{0}", cookStoreData.clerk));

            if (resGuestObject != null)
            {
                GameObject ui_clerk = NGUITools.AddChild(trans_clerk.gameObject, resGuestObject);
                ui_cook_clerk = ui_clerk.GetComponent<CookGuest>();
            }
        }

        if (ui_cook_clerk != null)
        {
            ui_cook_clerk.SetGuestState(CookGuest.GuestState.None);
            // Depth 1 keeps the clerk out of the guest depth range, which starts at
            // GuestStartDepth.
            ui_cook_clerk.OrderDepth = 1;
            ui_cook_clerk.DirectionRight = false;
        }
    }

    private void LoadCookGuest(float add_delay = 1.0f)
    {
        // 재료 미구매시 
        // 손님이 2명 이상일 때
        if (cookStoreData == null || cookStoreData.MenuClearCount == 0 || cookGuestList.Count > 1)
        {
            return;
        }

        List<ExportCookGuest> guestList = null;

        // 테마별 손님
        int theme_id = cookStoreData.theme;

        // Theme stores draw only from their theme list; the special and normal lists are used when
        // the store is NORMAL or its theme list is empty.
        if(theme_id != (int)THEME_ID.NORMAL)
        {
            guestList = dataManager.GetCookGuestThemeList(theme_id);
        }

        bool isThemeList = guestList != null && guestList.Count > 0;
            
        if (guestList == null || guestList.Count == 0)
        {
            // 30% 희귀 손님
            bool isSpecial = UnityEngine.Random.Range(0, 100) < UICookingTower.SpecialGuestRandomPercent;

            // 스페셜
            if (isSpecial)
            {
                guestList = dataManager.GetUserCookGuestSpecialList();
            }

            // 스페셜 0일 경우 일반
            if (guestList == null || guestList.Count == 0)
            {
                guestList = dataManager.GetUserCookGuestNormalList();
            }
        }

        if (guestList != null && guestList.Count > 0)
        {
            // Integer Range excludes its upper bound, so every index in the list can be picked
            // with equal odds.
            ExportCookGuest dataTemp = guestList[UnityEngine.Random.Range(0, guestList.Count)];

            // 입장 조건
            if (!storeGuestHelper.IsEnterStoreGuest(dataTemp, theme_id))
            {
                // Each rejected pick recurses to pick again; a theme list in which no candidate
                // can enter right now spawns nothing instead.
                if (isThemeList && !guestList.Exists(a => storeGuestHelper.IsEnterStoreGuest(a, theme_id)))
                {
                    return;
                }

                LoadCookGuest(add_delay);
                return;
            }

            // 입장
            storeGuestHelper.EnterStoreGuest(dataTemp);

            GameObject resGuestObject = ResourceHelper.LoadAssetPrefab(string.Format("Prefab/Guest/{0}", dataTemp.res));
            if (resGuestObject == null)
            {
                LoadCookGuest(add_delay);
                return;
            }

            // Parented under the store, then local position, rotation and scale are reset so the
            // prefab's own transform does not carry over.
            GameObject objTemp = UnityEngine.Object.Instantiate(resGuestObject, UnityEngine.Vector3.zero, UnityEngine.Quaternion.identity, trans_cache) as GameObject;
            objTemp.name = resGuestObject.name;

            Transform trans_temp = objTemp.transform;

            trans_temp.localPosition = UnityEngine.Vector3.zero;
            trans_temp.localRotation = UnityEngine.Quaternion.identity;
            trans_temp.localScale = UnityEngine.Vector3.one;



            CookGuest cookGuestTemp = objTemp.GetComponent<CookGuest>();

            // Prefabs lacking a CookGuest get one added, so the setup below always has a component
            // to configure.
            if (cookGuestTemp == null)
            {
                cookGuestTemp = objTemp.AddComponent<CookGuest>();

            }

            cookGuestTemp.Init();

            // 이벤트 전체화면에서는 화면 밖 스폰 처리
            if (isGuestScreenOut)
            {
                UICookingTower uiCookingTower = UICookingTower.Instance;

                if (uiCookingTower != null)
                {
                    if (uiCookingTower.camera_cache)
                    {
                        Vector3 cameraPoint_left = uiCookingTower.camera_cache.ViewportToWorldPoint(new Vector3(-0.05f, 0, 0));
                        Vector3 cameraPoint_right = uiCookingTower.camera_cache.ViewportToWorldPoint(new Vector3(1.05f, 0, 0));

                        trans_enter.SetPositionX(cameraPoint_left.x);
                        trans_exit.SetPositionX(cameraPoint_right.x);
                    }
                }
            }

            cookGuestTemp.cookGuestData = dataTemp;
            // A random 0 to 3 seconds plus add_delay; from Start, with add_delay between 2 and 4,
            // the total falls between 2 and 7 seconds.
            cookGuestTemp.delay = UnityEngine.Random.Range(0.0f, 3.0f) + add_delay;

            int random_direction = UnityEngine.Random.Range(0, 2);

            // Direction 0 walks from enter to exit and waits at wait; direction 1 reverses the
            // path and waits at wait_r.
            if (random_direction == 0)
            {
                cookGuestTemp.DirectionRight = true;

                cookGuestTemp.EnterPosition = trans_enter.position;
                cookGuestTemp.WaitPosition = trans_wait.position;
                cookGuestTemp.ExitPosition = trans_exit.position;
            }
            else
            {
                cookGuestTemp.DirectionRight = false;

                cookGuestTemp.EnterPosition = trans_exit.position;
                cookGuestTemp.WaitPosition = trans_wait_r.position;
                cookGuestTemp.ExitPosition = trans_enter.position;
            }
            // Count before adding plus 2, so the first guest gets depth 2 and the second gets
            // depth 3.
            cookGuestTemp.OrderDepth = cookGuestList.Count + GuestStartDepth;
            cookGuestTemp.SetGuestState(CookGuest.GuestState.Delay);
            cookGuestTemp.onGuestStateEvent = OnGuestStateEvent;
            cookGuestTemp.VisibleRender = VisibleRender;

            cookGuestList.Add(cookGuestTemp);
        }
    }

    /// <summary>
    /// 점장 반응 처리
    /// </summary>
    /// <param name="is_play"></param>
    public void ShowGeustCeremony(bool is_play)
    {
        if (ui_cook_clerk == null)
        {
            return;
        }

        // While playing, the clerk and every guest jump; on stop, each one returns to its own
        // previous state through SetGuestStatePrev.
        if (is_play)
        {
            ui_cook_clerk.SetGuestState(CookGuest.GuestState.JumpEvent);

            for (int i = 0; i < cookGuestList.Count; i++)
            {
                cookGuestList[i].SetGuestState(CookGuest.GuestState.JumpEvent);
            }
        }
        else
        {
            ui_cook_clerk.SetGuestStatePrev();

            for (int i = 0; i < cookGuestList.Count; i++)
            {
                cookGuestList[i].SetGuestStatePrev();
            }
        }
    }

    /// <summary>
    /// 점원 반가움 표시 이벤트
    /// </summary>
    /// <param name="is_play"></param>
    public void ShowClerkGreeting(bool is_play)
    {
        if (ui_cook_clerk == null)
        {
            return;
        }

        // Unlike ShowGeustCeremony, stopping sets the clerk to None instead of restoring its
        // previous state.
        if (is_play)
        {
            ui_cook_clerk.SetGuestState(CookGuest.GuestState.GreetingEvent);
        }
        else
        {
            ui_cook_clerk.SetGuestState(CookGuest.GuestState.None);
        }
    }

    /// <summary>
    /// 재료 리스트 로딩
    /// </summary>
    private void LoadMenuList()
    {
        // Slot i takes menuDataList[i] and extra slots are hidden; e.g. 5 slots and 3 menus hide
        // slots 3 and 4. With no data at all, every slot is hidden.
        if (cookMenuList != null)
        {
            if (cookStoreData != null && cookStoreData.menuDataList != null)
            {
                for (int i = 0; i < cookMenuList.Length; i++)
                {
                    UICookMenu uiTemp = cookMenuList[i];

                    if (i < cookStoreData.menuDataList.Count)
                    {
                        uiTemp.SetCookStoreData(cookStoreData.menuDataList[i]);
                        uiTemp.onClickMenu = OnClickMenu;
                    }
                    else
                    {
                        uiTemp.gameObject.SetActive(false);
                    }
                }
            }
            else
            {
                for (int i = 0; i < cookMenuList.Length; i++)
                {
                    cookMenuList[i].gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// 스토어 타이틀 설정
    /// </summary>
    private void SetStoreTitle()
    {
        ui_title.text = cookStoreData.Name;
    }


    /// <summary>
    /// 스토어 타이틀 위치 조정
    /// </summary>
    private void SetStoreTitlePosition()
    {
        Vector3 vTemp = ui_ribbon.transCache.localPosition;

        float half_width = ui_ribbon.Width * 0.5f;
        // When the plate is open, the title moves right by half the ribbon width, otherwise left
        // by half minus 20; e.g. width 200 at x 0 gives 100 open and -80 closed.
        vTemp.x += (ui_ribbon.IsUIPlateOpen) ? half_width : -half_width + 20;

        ui_title.transform.SetLocalPositionX(vTemp.x);
    }

    #region public

    /// <summary>
    /// 데이터 갱신 UI 처리
    /// </summary>
    /// <param name="is_ani"></param>
    public void RefreshUIData(bool is_ani = false)
    {
        // Every slot refreshes, but the store timer is refreshed only once the store is cleared.
        for (int i = 0; i < cookMenuList.Length; i++)
        {
            cookMenuList[i].RefreshUI(is_ani);
        }

        // 클리어 타이머 갱신
        if (cookStoreData.IsClear)
        {
            ui_store_time.RefreshUI();
        }

        SetStoreTitle();
    }

    /// <summary>
    /// 리본 갱신 UI 처리
    /// </summary>
    /// <param name="is_ani"></param>
    public void RefreshRibbon(bool is_ani = false)
    {
        // The title is placed again because its x depends on the ribbon's width and open state.
        ui_ribbon.RefreshUI(is_ani);
        SetStoreTitlePosition();
    }
    #endregion public

    #region event

    public Action<UICookStore> onAddStoreMenu;

    public Action<UICookStore> onClearStoreMenu;

    #endregion event

    #region event_function
    /// <summary>
    /// click background
    /// </summary>
    public void OnClickBackground()
    {

        // Background taps are ignored while the tower has touch disabled; otherwise they are
        // forwarded to the ribbon box.
        if (!UICookingTower.Instance.IsEnableTouch)
        {
            return;
        }

        ui_ribbon.OnClickRibbonBox();
    }

    

    /// <summary>
    /// click menu
    /// </summary>
    /// <param name="ui_menu"></param>
    public void OnClickMenu(UICookMenu ui_menu)
    {
        // Matches by mid, so the index refers to menuDataList, which LoadMenuList pairs with slots
        // by position.
        int menu_index = cookStoreData.menuDataList.FindIndex(a => { return a.mid == ui_menu.cookMenuData.mid; });

        bool isForceBuy = false;

        // In forced-buy mode a click opens the popup only if the menu is affordable with theme
        // coins, unlocked and not yet cleared; any other click is ignored.
        if (IsForceMenuBuy)
        {
            // 메뉴 구매 조건
            if (appManager.GetCoinTheme() >= ui_menu.cookMenuData.FinalCost && ui_menu.cookMenuData.IsUnlock && !ui_menu.cookMenuData.IsClear)
            {
                isForceBuy = true;
            }
            else
            {
                return;
            }
        }

        UIPopupCookMenuInfo popup = (UIPopupCookMenuInfo)UIPopupBase.Push("ui_popup_cookmenuinfo", true);

        popup.SetCookMenuDataList(cookStoreData, menu_index, isForceBuy);

        popup.onAddCookMenu = OnAddCookMenu;

        // On close, the popup is popped. If anything was bought, onClearStoreMenu fires at once,
        // and the refresh, a new guest and onAddStoreMenu follow only after the last cleared slot
        // finishes its buy animation.
        popup.onPopupMessage = (popupBase) =>
        {
            UIPopupBase.Pop(popupBase);

            // 잔 추가
            if (popup.MenuBuyCount > 0)
            {
                UICookMenu uiTemp = LastClearCookMenu;

                if (uiTemp != null)
                {
                    // 스토어 클리어
                    if (onClearStoreMenu != null)
                    {
                        onClearStoreMenu(this);
                    }

                    Action onEvent = () =>
                    {
                        RefreshUIData(is_ani: true);

                        // 게스트 노출
                        LoadCookGuest();

                        // 스토어 클리어 처리
                        if (onAddStoreMenu != null)
                        {
                            onAddStoreMenu(this);
                        }
                    };

                    StartCoroutine(uiTemp.MenuBuyCompleteAniamtion(onEvent));

                }
            }
        };
    }

    /// <summary>
    /// 재료 추가
    /// </summary>
    /// <param name="add_menu"></param>
    private void OnAddCookMenu(ExportCookMenu add_menu)
    {
    }

    /// <summary>
    /// 게스트 상태 변경 처리
    /// </summary>
    /// <param name="guest"></param>
    private void OnGuestStateEvent(CookGuest guest)
    {
        // On exit, the helper entry is released, the guest is removed and destroyed, the survivors
        // are renumbered from GuestStartDepth so depths stay dense, and a replacement is
        // requested.
        if (guest.state == CookGuest.GuestState.Exit)
        {
            storeGuestHelper.ExitStoreGuest(guest.cookGuestData);

            cookGuestList.Remove(guest);

            Destroy(guest.gameObject);

            for (int index = 0; index < cookGuestList.Count; index++)
            {
                cookGuestList[index].OrderDepth = index + GuestStartDepth;
            }
            LoadCookGuest();
        }
        else if (guest.state == CookGuest.GuestState.Wait)
        {
            // 점장 없으면 반가움 처리 X
            if (ui_cook_clerk == null)
            {
                return;
            }

            // The clerk's facing is set to the opposite of the guest's before both play the
            // greeting animation; without a clerk, the waiting guest plays nothing either.
            ui_cook_clerk.DirectionRight = !guest.DirectionRight;

            guest.SetAniState(CookGuest.AnimationState.GreetingEvent);
            ui_cook_clerk.SetAniState(CookGuest.AnimationState.GreetingEvent);
        }
    }
    #endregion event_function
}


/// <summary>
/// 스토어 손님 등장 조건 관리
/// </summary>
public class CookStoreGuestHelper
{
    // 등장중인 손님 목록
    private List<ExportCookGuest> activeGuestList = new List<ExportCookGuest>();

    // 손님별 라이프 관리 저장
    private Dictionary<int, StoreGuestLife> guestLifeInfoDic = new Dictionary<int, StoreGuestLife>();

    /// <summary>
    /// Resets every count and exit time, so cooldowns and caps start fresh for all stores.
    /// </summary>
    public void ClearData()
    {
        activeGuestList.Clear();
        guestLifeInfoDic.Clear();
    }

    /// <summary>
    /// 방문 조건 체크
    /// </summary>
    /// <param name="cook_guest"></param>
    /// <returns></returns>
    public bool IsEnterStoreGuest(ExportCookGuest cook_guest, int theme_id = 0)
    {
        // Only Special and Event guests are restricted; every other kind always returns true.
        if(cook_guest.kind == ExportCookGuest.GuestKind.Special || cook_guest.kind == ExportCookGuest.GuestKind.Event)
        {
            StoreGuestLife guestLifeData = GetGuestLife(cook_guest.id);

            // 중복 제한
            if (guestLifeData.active_count > 0)
            {
                return false;
            }

            // 테마 스토어 제한 패스
            if(theme_id == (int)THEME_ID.NORMAL)
            {
                long tick_now = System.DateTime.UtcNow.Ticks;

                // 일정 시간이 경과하기 전에는 재방문 금지
                if (new TimeSpan(tick_now - guestLifeData.exit_time).TotalSeconds < UICookingTower.SpecialGuestReActiveTime)
                {
                    return false;
                }
            }

            // 특별, 이벤트 손님은 2명까지 등장
            int count = activeGuestList.FindAll(a => { return a.kind == ExportCookGuest.GuestKind.Special || a.kind == ExportCookGuest.GuestKind.Event; }).Count;

            if (count >= UICookingTower.SpecialGuestActiveCountMax)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Raises the per-id count, stamps the enter time and appends to the active list; the same id
    /// can appear in the list more than once.
    /// </summary>
    public void EnterStoreGuest(ExportCookGuest cook_guest)
    {
        long tick_now = System.DateTime.UtcNow.Ticks;

        StoreGuestLife guestLifeInfo = GetGuestLife(cook_guest.id);

        guestLifeInfo.active_count += 1;
        guestLifeInfo.enter_time = tick_now;
        activeGuestList.Add(cook_guest);
    }

    /// <summary>
    /// Lowers the count and stamps exit_time, which IsEnterStoreGuest measures the cooldown from;
    /// Remove drops the first matching entry.
    /// </summary>
    public void ExitStoreGuest(ExportCookGuest cook_guest)
    {
        long tick_now = System.DateTime.UtcNow.Ticks;

        StoreGuestLife guestLifeInfo = GetGuestLife(cook_guest.id);

        guestLifeInfo.active_count -= 1;
        guestLifeInfo.exit_time = tick_now;

        activeGuestList.Remove(cook_guest);
    }

    /// <summary>
    /// Creates a zeroed record on first use, so an unseen id reads active_count 0 and exit_time 0.
    /// </summary>
    private StoreGuestLife GetGuestLife(int guest_id)
    {
        if (!guestLifeInfoDic.ContainsKey(guest_id))
        {
            StoreGuestLife info = new StoreGuestLife();
            info.guest_id = guest_id;

            guestLifeInfoDic.Add(info.guest_id, info);
        }

        return guestLifeInfoDic[guest_id];
    }
}

/// <summary>
/// Mutable per-guest-id record; as a class it is shared by reference, so edits made through
/// GetGuestLife persist in the dictionary.
/// </summary>
public class StoreGuestLife
{
    public int guest_id;
    /// <summary>
    /// Number of live instances of this guest id; IsEnterStoreGuest refuses special and event
    /// guests while it is above zero.
    /// </summary>
    public int active_count;
    public long enter_time;
    /// <summary>
    /// UTC ticks of the last exit; zero until the first ExitStoreGuest call.
    /// </summary>
    public long exit_time;
}
