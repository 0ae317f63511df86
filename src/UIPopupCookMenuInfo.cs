/*
 * Shows one cook store's menus as a horizontal strip of item views plus a detail panel for the
 * selected menu, and lets the player buy (add) a menu, step between menus, or share a capture of a
 * cleared one. SetCookMenuDataList must be called before OnStart, which builds one
 * UIPopupCookMenuItem per menu from cookStoreData and centers SelectIndex. SelectIndex is the
 * shared cursor: swipes and arrow buttons move it through SetScrollCenterItem, which redraws the
 * panel with SetCookMenuInfo. In force-buy mode only the selected item is shown, navigation and
 * the cancel button are hidden, and OK runs AddMenuProc, which deducts coins, marks the menu
 * cleared, saves, then plays the item's chef animation before restoring the cancel button.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ApiProtocol;
using UnityEngine;

/// <summary>
/// UI Popup Cook menu info
/// </summary>
public class UIPopupCookMenuInfo : UIPopupBase
{
    /// <summary>
    /// Seconds between frames of both "preparing" dot animations; LoadMenuList copies it into every
    /// item, so it must be set before OnStart.
    /// </summary>
    public float preparing_time = 0.5f;

    private Transform trans_cache;
    private UILabel ui_count;
    private UILabel ui_name;
    private UILabel ui_price;
    private UILabel ui_sale;

    private UILabel ui_text_menu;
    private UILabel ui_text_info;

    private UISprite btn_left;
    private UISprite btn_right;
    private UISprite btn_ok;
    private UISprite btn_cancel;

    private GameObject ui_share_group;

    private UIScrollView ui_scroll;
    private UIGrid ui_grid;
    private GameObject prefab_item;
    /// <summary>
    /// Filled in menuDataList order, so an index means the same menu in both lists.
    /// </summary>
    private List<UIPopupCookMenuItem> scrollItemList = new List<UIPopupCookMenuItem>();

    /// <summary>
    /// Null until SetCookMenuDataList; most methods below index it without a null check.
    /// </summary>
    [SerializeField]
    private ExportCookStore cookStoreData;

    private AppManager appManager;
    private DataManager dataManager;

    private UICookMenuCapture cookMenuCapture;
    /// <summary>
    /// Holds the chosen share target between ScreenShotShare and its capture callback; ShareResult
    /// resets it to NONE.
    /// </summary>
    private SHARE_KIND shareKind;

    /// <summary>
    /// Set only by SetCookMenuDataList. When true, navigation is locked and OK buys at once; when
    /// false, OK does nothing.
    /// </summary>
    private bool ForceMenuBuy { get; set; }
    /// <summary>
    /// Every setter clamps it into 0..Count-1 of the menu list.
    /// </summary>
    public int SelectIndex { get; private set; }

    private ExportCookMenu SelectMenu
    {
        get
        {
            if (cookStoreData == null)
            {
                return null;
            }

            return cookStoreData.menuDataList[SelectIndex];
        }
    }

    /// <summary>
    /// Incremented once per completed AddMenuProc and never reset here, so it counts purchases made
    /// while this popup lives.
    /// </summary>
    public int MenuBuyCount { get; set; }

    public Action<ExportCookMenu> onAddCookMenu;

    /// <summary>
    /// Widgets are found by fixed child paths; a renamed child makes Find return null and the
    /// following GetComponent throw.
    /// </summary>
    protected override void OnAwake()
    {
        appManager = UnitySingleton<AppManager>.Instance;
        dataManager = UnitySingleton<DataManager>.Instance;

        trans_cache = transform;

        popupTitle = trans_cache.Find("ui_title").GetComponent<UILabel>();

        ui_text_menu = trans_cache.Find("ui_text_menu").GetComponent<UILabel>();
        ui_text_info = trans_cache.Find("ui_text_info").GetComponent<UILabel>();

        ui_count = trans_cache.Find("ui_count").GetComponent<UILabel>();
        ui_name = trans_cache.Find("ui_name").GetComponent<UILabel>();
        ui_price = trans_cache.Find("btn_ok/ui_price").GetComponent<UILabel>();
        ui_sale = trans_cache.Find("btn_ok/ui_sale").GetComponent<UILabel>();

        ui_scroll = trans_cache.Find("ui_content/ui_scroll").GetComponent<UIScrollView>();
        ui_grid = trans_cache.Find("ui_content/ui_scroll/ui_grid").GetComponent<UIGrid>();
        GameObject ui_touch = trans_cache.Find("ui_content/ui_touch").gameObject;
        // Swipes come from a separate touch area over the content, not from the scroll view
        // itself.
        UIButtonEvent.Get(ui_touch).onPress = OnPressScrollView;

        prefab_item = trans_cache.Find("ui_content/ui_item").gameObject;
        // Kept inactive as a template; LoadMenuList clones it once per menu.
        prefab_item.SetActive(false);

        btn_left = trans_cache.Find("ui_content/btn_left").GetComponent<UISprite>();
        btn_right = trans_cache.Find("ui_content/btn_right").GetComponent<UISprite>();
        btn_cancel = trans_cache.Find("btn_cancel").GetComponent<UISprite>();
        btn_ok = trans_cache.Find("btn_ok").GetComponent<UISprite>();

        UIButtonEvent.Get(btn_left.gameObject).onClick = OnClickBtnLeft;
        UIButtonEvent.Get(btn_right.gameObject).onClick = OnClickBtnRight;
        UIButtonEvent.Get(btn_ok.gameObject).onClick = OnClickOk;
        UIButtonEvent.Get(btn_cancel.gameObject).onClick = OnClickCancel;

        Transform ui_share_group_trans = trans_cache.Find("ui_share_group");
        ui_share_group = ui_share_group_trans.gameObject;
        UIButtonEvent.Get(ui_share_group_trans.Find("btn_sns1").gameObject).onClick = OnClickBtnShare01;
        UIButtonEvent.Get(ui_share_group_trans.Find("btn_sns2").gameObject).onClick = OnClickBtnShare02;
        UIButtonEvent.Get(ui_share_group_trans.Find("btn_sns3").gameObject).onClick = OnClickBtnShare03;
    }

    /// <summary>
    /// LoadMenuList must run before SetScrollCenterItem, which indexes scrollItemList; passing true
    /// snaps to the item instead of springing.
    /// </summary>
    protected override void OnStart()
    {
        AttachTopUI(true);
        ForceMenuBuyCheck();
        LoadMenuList();
        SetTitleText();
        SetScrollCenterItem(SelectIndex, true);
    }

    /// <summary>
    /// Hands the coin panel back once the popup has finished closing.
    /// </summary>
    public override void OnCloseComplete()
    {
        AttachTopUI(false);
    }

    /// <summary>
    /// Removes the capture object if a share was started and never completed.
    /// </summary>
    protected override void OnDestoryPopup()
    {
        if (cookMenuCapture != null)
        {
            Destroy(cookMenuCapture.gameObject);
        }
    }

    #region Private Methods

    // 상단 UI 붙이기
    private void AttachTopUI(bool is_attach)
    {
        // Scene-wide search; with no TopUI present, nothing changes.
        TopUI topUI = FindObjectOfType<TopUI>();
        if (topUI == null)
        {
            return;
        }

        if (is_attach)
        {
            // Passing the popup root gives the coin panel to this popup; passing null on close
            // releases it.
            topUI.SwitchCoinPanel(popupRoot.transform);
        }
        else
        {
            topUI.SwitchCoinPanel(null);
        }
    }

    private void ForceMenuBuyCheck()
    {
        // AddMenuProc's completion later restores the back key and cancel button, but the arrow
        // buttons stay hidden.
        if (ForceMenuBuy)
        {
            IsKeyBackUsed = false;

            btn_left.gameObject.SetActive(false);
            btn_right.gameObject.SetActive(false);
            btn_cancel.gameObject.SetActive(false);
        }
    }

    #endregion

    /// <summary>
    /// 쿡메뉴 정보 셋팅
    /// </summary>
    /// <param name="cookstore"></param>
    /// <param name="index"></param>
    /// <param name="force_buy"></param>
    public void SetCookMenuDataList(ExportCookStore cookstore, int index, bool force_buy = false)
    {
        // Example: index 5 with three menus becomes 2. A null cookstore throws here.
        cookStoreData = cookstore;
        ForceMenuBuy = force_buy;
        SelectIndex = Mathf.Clamp(index, 0, cookStoreData.menuDataList.Count - 1);
    }

    /// <summary>
    /// 쿡메뉴 리스트 구성
    /// </summary>
    private void LoadMenuList()
    {
        // In force mode every menu still gets an item, but only the selected one is active, so
        // list indices stay aligned with menuDataList.
        for (int i = 0; i < cookStoreData.menuDataList.Count; i++)
        {
            ExportCookMenu menuData = cookStoreData.menuDataList[i];
            GameObject item = NGUITools.AddChild(ui_grid.gameObject, prefab_item);

            if (ForceMenuBuy)
            {
                if (SelectIndex == i)
                {
                    item.SetActive(true);
                }
                else
                {
                    item.SetActive(false);
                }
            }
            else
            {
                item.SetActive(true);
            }

            // Unity defers Awake for a component added to an inactive object until it is
            // activated; RefreshUI returns early while ui_menu is still null for that reason.
            UIPopupCookMenuItem popItem = item.AddComponent<UIPopupCookMenuItem>();
            popItem.SetMenuState(menuData);
            // Copied after SetMenuState; the item's Start later runs RefreshUI with this value.
            popItem.preparing_time = preparing_time;

            scrollItemList.Add(popItem);
        }

        ui_grid.Reposition();
    }

    /// <summary>
    /// 쿡메뉴 타이틀 텍스트 셋팅
    /// </summary>
    private void SetTitleText()
    {
        // With no store data the title is set to null.
        string title = null;

        if (cookStoreData != null)
        {
            title = cookStoreData.Name;
        }

        PopupTitle = title;
    }

    /// <summary>
    /// 쿡메뉴 정보 셋팅
    /// </summary>
    /// <param name="index"></param>
    /// <param name="refresh_menu"></param>
    private void SetCookMenuInfo(int index, bool refresh_menu = false)
    {
        // Chooses one of three states from IsClear and IsUnlock, then dims the arrows. Example:
        // index 2 of five menus shows "3/5", each number wrapped in its own color tag.
        ExportCookMenu menuData = cookStoreData.menuDataList[index];

        ui_name.text = menuData.Name;
        // N0 groups thousands without decimals, e.g. 12500 becomes "12,500" under an English
        // culture.
        ui_price.text = string.Format("{0:N0}", menuData.FinalCost);
        ui_count.text = string.Format("[24AC7E]{0}[-][5F5852]/{1}[-]", index + 1, cookStoreData.menuDataList.Count);

        // 할인 퍼센트 표시
        if (dataManager.IsCookMenuSale())
        {
            ui_sale.gameObject.SetActive(true);
            ui_sale.text = string.Format("{0}% OFF", dataManager.GetCookMenuSale());
        }
        else
        {
            ui_sale.gameObject.SetActive(false);
        }

        // Stops the previous menu's preparing routine before a new state is drawn; otherwise two
        // routines would keep writing ui_text_menu.
        StopAllCoroutines();

        if (menuData.IsClear)
        {
            // 추가된 상태
            SwitchShareBtns(true);
            btn_ok.gameObject.SetActive(false);

            ui_text_menu.enabled = false;
            ui_text_info.enabled = true;
            ui_text_info.text = menuData.Description;
        }
        else if (menuData.IsUnlock)
        {
            // 추가 할 수 있는 상태
            SwitchShareBtns(false);
            btn_ok.gameObject.SetActive(true);

            ui_text_menu.enabled = true;
            ui_text_info.enabled = false;

            // Only force mode with enough coins shows the ready state with a pulsing OK button;
            // outside force mode an unlocked menu always falls to the waiting state.
            if (ForceMenuBuy && appManager.GetCoinTheme() >= menuData.FinalCost)
            {
                // 메뉴 잠금 해제
                ui_name.text = dataManager.GetGameText("menu_chef");
                ui_text_menu.text = dataManager.GetGameText("menu_add_complete");
                ui_text_menu.color = Color.white;
                btn_ok.color = new Color(0.99607843f, 0.8901961f, 0f);
                ui_price.color = new Color(0.95686275f, 0.4745098f, 0.011764706f);

                EnableTweenScale(btn_ok.gameObject, true);
            }
            else
            {
                // 메뉴 구입 대기
                ui_name.text = "? ? ?";
                ui_text_menu.color = new Color(0.33333334f, 0.827451f, 0.65882355f);
                btn_ok.color = new Color(0.33333334f, 0.827451f, 0.65882355f);
                ui_price.color = new Color(0.14117648f, 0.6745098f, 0.49411765f);

                EnableTweenScale(btn_ok.gameObject, false);
                StartCoroutine(MenuPreparingRoutine());
            }
        }
        else
        {
            // 추가 하지 못하는 상태
            SwitchShareBtns(false);
            btn_ok.gameObject.SetActive(false);

            ui_name.text = "? ? ?";
            ui_text_menu.enabled = false;
            ui_text_info.enabled = true;
            ui_text_info.text = dataManager.GetGameText("can_not_add_menu");
        }

        // 좌우 버튼 활성화 표시
        btn_left.alpha = (index <= 0) ? 0.4f : 1.0f;
        btn_right.alpha = (index >= cookStoreData.menuDataList.Count - 1) ? 0.4f : 1.0f;

        // When set, the strip item for this index is redrawn too.
        if (refresh_menu)
        {
            scrollItemList[index].RefreshUI();
        }
    }

    // 쿡메뉴 공유 버튼 셋팅
    private void SwitchShareBtns(bool value)
    {
        ui_share_group.SetActive(value);
    }

    /// <summary>
    /// Enabling starts a ping-pong scale on the OK button from 1.0 to (1.05, 1.02) over 0.2
    /// seconds; disabling turns off any existing TweenScale on go.
    /// </summary>
    private void EnableTweenScale(GameObject go, bool is_enable)
    {
        if (is_enable == true)
        {
            var scale = TweenScale.Begin(btn_ok.gameObject, 0.2f, new Vector3(1.05f, 1.02f));
            scale.from = Vector3.one;
            scale.style = UITweener.Style.PingPong;
        }
        else
        {
            TweenScale scale = go.GetComponent<TweenScale>();
            if (scale != null)
            {
                scale.enabled = false;
            }
        }
    }

    /// <summary>
    /// Cycles the preparing text with 0, 1, 2, 3 dots, one step per preparing_time, and then starts
    /// over; it runs until StopAllCoroutines in SetCookMenuInfo stops it.
    /// </summary>
    private IEnumerator MenuPreparingRoutine()
    {
        int index = 0;
        WaitForSeconds wait = new WaitForSeconds(preparing_time);
        System.Text.StringBuilder sb = new System.Text.StringBuilder();

        while (true)
        {
            if (index > 3)
            {
                index = 0;
            }

            // Clears the reused builder so each frame starts from the bare text.
            sb.Length = 0;
            sb.Append(dataManager.GetGameText("menu_preparing"));
            for (int i = 0; i < index; i++)
            {
                sb.Append(".");
            }

            ui_text_menu.text = sb.ToString();
            yield return wait;
            index++;
        }
    }

    #region Events

    // UI 터치 이벤트
    private void OnPressScrollView(bool is_press)
    {
        // Swipes are ignored in force mode so the selection cannot move.
        if (ForceMenuBuy == true)
        {
            return;
        }

        if (is_press == false)
        {
            UICamera.MouseOrTouch touch = UICamera.currentTouch;

            // Threshold 100 on the squared drag is a 10-unit drag. Example: a delta of (-30, 5)
            // gives 925, and its negative x moves to the next menu.
            if (touch.totalDelta.sqrMagnitude > 100f)
            {
                PlaySoundBtnClick();
                if (touch.totalDelta.x < 0f)
                {
                    SetScrollCenterItem(SelectIndex + 1, false);
                }
                else
                {
                    SetScrollCenterItem(SelectIndex - 1, false);
                }
            }
        }
    }

    private void SetScrollCenterItem(int index, bool immediate)
    {
        // Clamps against the item count, redraws the panel, then centers the item, snapping when
        // immediate and springing otherwise.
        SelectIndex = Mathf.Clamp(index, 0, scrollItemList.Count - 1);
        SetCookMenuInfo(SelectIndex);

        if (immediate)
        {
            UtilityTools.ScrollOnCenter(ui_scroll, scrollItemList[SelectIndex].transform);
        }
        else
        {
            UtilityTools.ScrollOnCenterSpring(ui_scroll, scrollItemList[SelectIndex].transform);
        }
    }

    // 좌측 메뉴 버튼
    private void OnClickBtnLeft()
    {
        PlaySoundBtnClick();
        SetScrollCenterItem(SelectIndex - 1, false);
    }

    // 우측 메뉴 버튼
    private void OnClickBtnRight()
    {
        PlaySoundBtnClick();
        SetScrollCenterItem(SelectIndex + 1, false);
    }

    // Ok 버튼
    private void OnClickOk()
    {
        // The click sound plays even when the handler then does nothing.
        PlaySoundBtnClick();

        if (ForceMenuBuy == false)
        {
            return;
        }

        // 메뉴 구입
        ExportCookMenu selectMenu = cookStoreData.menuDataList[SelectIndex];

        // Only unlocked, not yet cleared menus can be bought; too few coins shows a notice popup
        // instead.
        if (selectMenu.IsUnlock && !selectMenu.IsClear)
        {
            if (appManager.GetCoinTheme() < selectMenu.FinalCost)
            {
                var msgPopup = UIPopupBase.Push(UIPopupPrefab.Ok);
                msgPopup.PopupTitle = null;
                msgPopup.PopupText = dataManager.GetGameText("enough_coin");
                msgPopup.onPopupMessage = (popupBase) => {
                    UIPopupBase.Pop(popupBase);
                };
                return;
            }

            if (ForceMenuBuy)
            {
                AddMenuProc(selectMenu);
            }
            else
            {
                var popup = UIPopupBase.Push(UIPopupPrefab.OkCancel);
                popup.PopupTitle = null;
                popup.PopupText = dataManager.GetGameText("add_menu_check");
                popup.onPopupMessage = (popupBase) =>
                {
                    UIPopupBase.Pop(popupBase);

                    if (popupBase.popupParam.msg == UIPopupBase.OK)
                    {
                        AddMenuProc(selectMenu);
                    }
                };
            }
        }
    }

    // 닫기 버튼
    private void OnClickCancel()
    {
        PlaySoundBtnClick();
        // Closes through the base popup's cancel path.
        OnPopupCancel();
    }

    // 트위터 공유하기
    private void OnClickBtnShare01()
    {
        PlaySoundBtnClick();
        // Each share button passes its own SHARE_KIND to the same capture path.
        ScreenShotShare(SHARE_KIND.TWITTER);
    }

    // 페이스북 공유하기
    private void OnClickBtnShare02()
    {
        PlaySoundBtnClick();
        ScreenShotShare(SHARE_KIND.FACEBOOK);
    }

    // 인스타그램 공유하기
    private void OnClickBtnShare03()
    {
        PlaySoundBtnClick();
        ScreenShotShare(SHARE_KIND.INSTA);
    }

    /// <summary>
    /// 스크린 캡쳐 공유하기
    /// </summary>
    /// <param name="kind"></param>
    private void ScreenShotShare(SHARE_KIND kind)
    {
        // Stored on the instance so the capture callback uses the kind chosen at click time.
        this.shareKind = kind;

        // The capture prefab is created once and reused until ShareResult destroys it.
        if (cookMenuCapture == null)
        {
            GameObject camResource = ResourceHelper.LoadAssetPrefab("Prefab/CookingTown/ui_cookmenu_capture");

            cookMenuCapture = NGUITools.AddChild(gameObject, camResource).GetComponent<UICookMenuCapture>();
            cookMenuCapture.name = camResource.name;

            // 캡쳐시 화면에 보이지 않게 처리
            cookMenuCapture.transform.localPosition = new Vector3(-1920f, 0f);
        }

        cookMenuCapture.gameObject.SetActive(true);

        // The capture shows the menu selected when the button was clicked.
        cookMenuCapture.SetMenuInfo(cookStoreData.menuDataList[SelectIndex]);

        // 스크린샷 만들기
        cookMenuCapture.ScreenCapture(() =>
        {
            // ShareResult is the completion handler that tears the capture down.
            appManager.ShareScreenshot(this.shareKind, cookMenuCapture.capture, SHARE_CALL.MENU, ShareResult);
        });
    }

    /// <summary>
    /// 스크린 캡쳐한이미지 제거, 포인터 제거
    /// </summary>
    /// <param name="success"></param>
    private void ShareResult(bool success)
    {
        // The capture is destroyed whatever the outcome, so the next share rebuilds it.
        Destroy(cookMenuCapture.gameObject);
        cookMenuCapture = null;

        this.shareKind = SHARE_KIND.NONE;
    }

    /// <summary>
    /// 쿡메뉴 추가하기
    /// </summary>
    /// <param name="select_menu"></param>
    private void AddMenuProc(ExportCookMenu select_menu)
    {
        // Repeats the caller's coin check, so a direct call cannot push coins below the cost.
        if (select_menu == null)
        {
            return;
        }

        if (appManager.GetCoinTheme() < select_menu.FinalCost)
        {
            return;
        }

        MenuBuyCount++;

        // Turns IsAppMessage off on the tower during the coin change and save, then restores it;
        // true is used as the fallback value when no tower exists.
        bool prevAppMessage = true;
        UICookingTower cookingTower = UICookingTower.Instance;
        if (cookingTower != null)
        {
            prevAppMessage = cookingTower.IsAppMessage;
            cookingTower.IsAppMessage = false;
        }

        int currCoin = appManager.GetCoinTheme();
        // Example: 5000 coins and cost 1200 animate from 5000 to 3800, then SetCoinAdd(-1200,
        // false) applies the change.
        int finalCoin = currCoin - select_menu.FinalCost;

        UnitySingleton<TopUI>.Instance.RefreshCoinLerp(currCoin, finalCoin);
        appManager.SetCoinAdd(-select_menu.FinalCost, false);

        // The strip item holds this same menu object, so setting IsClear here is what its later
        // RefreshUI and the panel see.
        appManager.UserCook.AddMenuClear(select_menu.mid);
        select_menu.IsClear = true;
        appManager.UserInfoSave();

        // The menu's mid is cast directly to an APPSFLYER_EVENT value.
        UnitySingleton<AppsFlyerManager>.Instance.SendEvent((APPSFLYER_EVENT)select_menu.mid);

        if (cookingTower != null)
        {
            cookingTower.IsAppMessage = prevAppMessage;
        }

        // Items after the bought one are redrawn so they reflect this purchase; the bought item is
        // updated by its chef animation instead.
        for (int i = SelectIndex + 1; i < scrollItemList.Count; i++)
        {
            scrollItemList[i].RefreshUI();
        }

        // The store's IsClear picks the sound, so buying the last missing menu plays the
        // restaurant sound.
        if (cookStoreData.IsClear)
        {
            UnitySingleton<SoundManager>.Instance.PlayEFT(SoundClip.RESTAURANT_OPEN);
        }
        else
        {
            UnitySingleton<SoundManager>.Instance.PlayEFT(SoundClip.MENU_OPEN);
        }

        // After the animation the back key and cancel button come back, and the panel is redrawn
        // in its cleared state with share buttons.
        BuyCompleteAnimation(() =>
        {
            IsKeyBackUsed = true;
            btn_cancel.gameObject.SetActive(true);

            SetCookMenuInfo(SelectIndex);
        });
    }

    #endregion


    /// <summary>
    /// 쿡메뉴 구입 완료 애니메이션 실행
    /// </summary>
    /// <param name="onComplete"></param>
    public void BuyCompleteAnimation(Action onComplete)
    {
        // Stops the OK pulse, hides OK, then runs the chef animation on the selected strip item.
        EnableTweenScale(btn_ok.gameObject, false);
        btn_ok.gameObject.SetActive(false);

        scrollItemList[SelectIndex].DoBuyChefAniamtion(onComplete);
    }

    /// <summary>
    /// One strip entry. It shares its ExportCookMenu with the popup and shows the menu texture,
    /// lock, new badge and dots for that menu's state.
    /// </summary>
    public class UIPopupCookMenuItem : MonoBehaviour
    {
        public float preparing_time = 0.5f;

        public Transform trans_cache;
        private UITexture ui_menu;
        private UISprite ui_new;
        private UISprite ui_lock;
        private GameObject ui_effect;

        private GameObject ui_chef;
        private UISprite[] ui_dot_list;

        private Animator menu_animator;
        private Animator chef_animator;

        /// <summary>
        /// IsClear as it was at SetMenuState; the new badge shows only for menus cleared after
        /// that, such as one bought in this popup.
        /// </summary>
        private bool is_clear_prev;

        private ExportCookMenu cookMenuData;

        /// <summary>
        /// Handles are kept so RefreshUI and a repeat purchase can stop running routines.
        /// </summary>
        private Coroutine dotRoutine;
        private Coroutine doChefRoutine;

        private void Awake()
        {
            trans_cache = transform;

            ui_menu = trans_cache.Find("ui_menu").GetComponent<UITexture>();
            ui_new = trans_cache.Find("ui_new").GetComponent<UISprite>();
            ui_lock = trans_cache.Find("ui_lock").GetComponent<UISprite>();
            ui_effect = trans_cache.Find("ui_menu/ui_effect").gameObject;

            ui_chef = trans_cache.Find("ui_chef").gameObject;
            ui_dot_list = trans_cache.Find("dot").GetComponentsInChildren<UISprite>();

            menu_animator = ui_menu.GetComponent<Animator>();
            chef_animator = ui_chef.GetComponent<Animator>();

            // The effect stays hidden until the buy animation turns it on.
            ui_effect.SetActive(false);

            // 쉐프 하하 캐릭터들 깊이 보정
            SetChefDepth();
        }

        private void Start()
        {
            RefreshUI();
        }

        /// <summary>
        /// 쿡메뉴 정보 셋팅
        /// </summary>
        /// <param name="menuData"></param>
        public void SetMenuState(ExportCookMenu menuData)
        {
            cookMenuData = menuData;
            is_clear_prev = cookMenuData.IsClear;
        }

        // 쉐프 하하캐릭터들 모두 한단계 올리기, 메뉴들 보다는 항상 위에 나오게 처리
        private void SetChefDepth()
        {
            UI2DSprite[] sprites = ui_chef.GetComponentsInChildren<UI2DSprite>();
            for (int i = 0; i < sprites.Length; i++)
            {
                // Adds 10 to every chef sprite's depth.
                sprites[i].depth += 10;
            }
        }

        /// <summary>
        /// 화면 갱신
        /// </summary>
        public void RefreshUI()
        {
            // Returns early until both the menu data and Awake's lookups are present.
            if (cookMenuData == null || ui_menu == null)
            {
                return;
            }

            // 이미지 갱신
            ui_menu.mainTexture = ResourceHelper.LoadAssetTexture(string.Format("Tower/Menu/{0}", cookMenuData.res_detail));
            ui_menu.MakePixelPerfect();

            // 애니 메이터 리셋
            menu_animator.enabled = false;
            chef_animator.enabled = false;

            // 코루틴 정지
            if (dotRoutine != null)
            {
                StopCoroutine(dotRoutine);
            }
            if (doChefRoutine != null)
            {
                StopCoroutine(doChefRoutine);
            }

            if (ui_dot_list != null)
            {
                // 닷 비활성화
                for (int i = 0; i < ui_dot_list.Length; i++)
                {
                    ui_dot_list[i].enabled = false;
                }
            }

            if (cookMenuData.IsClear)
            {
                // 추가된 상태
                ui_new.enabled = !is_clear_prev;
                ui_lock.gameObject.SetActive(false);

                ui_menu.enabled = true;
                ui_chef.SetActive(false);

                // 이펙트 없음
                ui_menu.alpha = 1f;
            }
            else if (cookMenuData.IsUnlock)
            {
                // 추가 할 수 있는 상태
                ui_new.enabled = false;
                ui_menu.enabled = false;
                ui_lock.gameObject.SetActive(true);

                ui_chef.SetActive(false);

                // The lock dots animate only while the player cannot afford the menu.
                if (UnitySingleton<AppManager>.Instance.GetCoinTheme() < cookMenuData.FinalCost)
                {
                    dotRoutine = StartCoroutine(DotCountRoutine());
                }
            }
            else
            {
                // 추가 하지 못하는 상태
                ui_new.enabled = false;
                ui_menu.enabled = false;
                ui_lock.gameObject.SetActive(true);

                ui_chef.SetActive(false);
            }
        }

        /// <summary>
        /// 쿡메뉴 구입완료 에니메이션 실행
        /// </summary>
        /// <param name="onComplete"></param>
        public void DoBuyChefAniamtion(Action onComplete)
        {
            // 코루틴 정지
            if (doChefRoutine != null)
            {
                StopCoroutine(doChefRoutine);
            }

            // Any running chef animation is stopped first, so only one sequence drives the
            // animators.
            doChefRoutine = StartCoroutine(DoChefAnimationRoutine(onComplete));
        }

        /// <summary>
        /// Chef enters, holds for 1 second, then exits; after the exit finishes, the food appears
        /// with its badge, effect and sound, and onComplete runs last.
        /// </summary>
        private IEnumerator DoChefAnimationRoutine(Action onComplete)
        {
            ui_chef.SetActive(true);
            ui_lock.gameObject.SetActive(false);

            chef_animator.enabled = true;
            chef_animator.Play("Haha_in");

            // 쉐프가 쿡메뉴를 들어올렸을 때
            yield return new WaitForSeconds(1f);

            chef_animator.Play("Haha_Out");

            // Waits one frame so the Animator reports the Haha_Out state before its length is
            // read.
            yield return null;
            AnimatorStateInfo ani_info = chef_animator.GetCurrentAnimatorStateInfo(0);
            yield return new WaitForSeconds(ani_info.length);

            ui_chef.SetActive(false);

            // 메뉴 나타나는 애니메이션 작동
            menu_animator.enabled = true;
            // Rebind resets the animator so Food_in plays from its start each time.
            menu_animator.Rebind();
            menu_animator.Play("Food_in");

            ui_new.enabled = true;
            ui_menu.enabled = true;
            ui_menu.alpha = 1f;

            // 이펙트 활성화
            ui_effect.SetActive(true);
            UnitySingleton<SoundManager>.Instance.PlayEFT(SoundClip.STAR_INSERT);

            if (onComplete != null)
            {
                onComplete();
            }
        }

        // 쿡메뉴 잠금 닷 움직이는 루틴
        private IEnumerator DotCountRoutine()
        {
            // Lights 0 up to Length dots in turn, then starts over; with three dots that is 0, 1,
            // 2, 3, 0.
            if (ui_dot_list == null)
            {
                yield break;
            }

            int index = 0;
            WaitForSeconds wait = new WaitForSeconds(preparing_time);

            while (true)
            {
                if (index > ui_dot_list.Length)
                {
                    index = 0;
                }

                for (int i = 0; i < index; i++)
                {
                    ui_dot_list[i].enabled = true;
                }

                for (int i = index; i < ui_dot_list.Length; i++)
                {
                    ui_dot_list[i].enabled = false;
                }

                yield return wait;
                index++;
            }
        }
    }
}
