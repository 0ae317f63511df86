/*
 * Shows a store's ribbon level and the bonus at the current and next level, and lets the player
 * pay stars to raise it. Init looks up children by fixed paths and runs once; Awake and
 * SetCookStoreData both call it. OnStart fills the view through RefreshUI. Play checks and deducts
 * stars, saves, and animates the cost, then sends a Custom message. OnCloseComplete reacts to that
 * Custom message by starting the match card game with the stored store data. OK and Close only
 * close, and the TopUI combo panel is pointed at this popup on open and cleared on close.
 */
using UnityEngine;
using DG.Tweening;

public class UIPopupRibbon : UIPopupBase {
    /// <summary>
    /// Init treats a non-null value as already initialized and skips all lookups.
    /// </summary>
    public Transform transCache;
    private Transform transContent;
    private UISprite[] ribbonSpriteList;
    private UILabel ui_subject;
    private UITable ui_table;
    private UILabel ui_text01;
    private UILabel ui_text02;
    private UILabel ui_text03;
    private UIGrid btn_grid;
    private UILabel ui_play_cost;
    private UISprite ui_play_icon;
    private UILabel ui_star_count;
    private GameObject btn_play;
    private GameObject btn_ok;
    private GameObject btn_close;
    private UISprite ui_block_out;

    /// <summary>
    /// Set through SetCookStoreData; RefreshUI, Play and OnCloseComplete do nothing without it.
    /// </summary>
    private ExportCookStore cookStoreData;
    /// <summary>
    /// Assigned in RefreshUI; null means the ribbon is at its highest level, and Play does nothing
    /// then.
    /// </summary>
    private ExportCookRibbon nextRibbonData;

    private AppManager appManager;

    #region Property
    /// <summary>
    /// True while the payment animation runs; all three button handlers return early during that
    /// time.
    /// </summary>
    public bool IsPlayStart { get; private set; }
    public GameObject ButtonPlay { get { return btn_play; } }
    #endregion

    #region Mono
    protected override void OnAwake() {
        Init();
    }

    protected override void OnStart() {
        RefreshUI();
    }
    #endregion //Mono

    #region Private
    /// <summary>
    /// Hides the star count label and the block-out overlay, then wires the three button handlers.
    /// </summary>
    public void Init() {
        if (transCache != null) {
            return;
        }

        appManager = UnitySingleton<AppManager>.Instance;
        transCache = transform;
        transContent = transCache.Find("ui_content");
        popupTitle = transContent.Find("ui_title").GetComponent<UILabel>();
        popupText = transContent.Find("ui_desc").GetComponent<UILabel>();
        ui_subject = transContent.Find("ui_subject").GetComponent<UILabel>();
        ribbonSpriteList = transContent.Find("ui_ribbon").GetComponentsInChildren<UISprite>();
        Transform group = transContent.Find("ui_group");
        ui_table = group.GetComponent<UITable>();
        ui_text01 = group.Find("ui_text01").GetComponent<UILabel>();
        ui_text02 = group.Find("ui_text02").GetComponent<UILabel>();
        ui_text03 = group.Find("ui_text03").GetComponent<UILabel>();
        btn_grid = transCache.Find("btn_group").GetComponent<UIGrid>();
        ui_play_cost = transCache.Find("btn_group/btn_play/cost").GetComponent<UILabel>();
        ui_play_icon = transCache.Find("btn_group/btn_play/icon").GetComponent<UISprite>();
        ui_star_count = transCache.Find("btn_group/btn_play/icon/count").GetComponent<UILabel>();
        ui_star_count.enabled = false;
        btn_play = transCache.Find("btn_group/btn_play").gameObject;
        btn_ok = transCache.Find("btn_group/btn_ok").gameObject;
        btn_close = transCache.Find("btn_group/btn_close").gameObject;
        ui_block_out = transCache.Find("ui_block_out").GetComponent<UISprite>();
        ui_block_out.enabled = false;
        UIButtonEvent.Get(btn_play).onClick = OnClickBtnPlay;
        UIButtonEvent.Get(btn_ok).onClick = OnClickBtnOK;
        UIButtonEvent.Get(btn_close).onClick = OnClickBtnClose;
    }

    public override void OnOpenComplete() {
        UnitySingleton<TopUI>.Instance.SwitchComboPanel(transCache);
    }

    /// <summary>
    /// 키 백..
    /// </summary>
    public override bool OnKeyBack() {
        bool used = base.OnKeyBack();
        // The combo panel is cleared only when the base class consumed the key.
        if (used) {
            OnPopupClose();
        }
        return used;
    }

    private void OnPopupClose() {
        UnitySingleton<TopUI>.Instance.SwitchComboPanel(null);
    }

    // NGUI팝업이 사라지고 모든 일이 끝났을 때 호출
    public override void OnCloseComplete() {
        // Only the Custom message sent when the Play animation finishes starts the game; OK and
        // Close do not.
        if (popupParam.msg == UIPopupMsg.Custom) {
            if (cookStoreData != null) {
                UnitySingleton<CardManager>.Instance.SetMatchGameStoreData(cookStoreData);
                UnitySingleton<CardManager>.Instance._stageManager.StartMatchCardGame();
            }
        }
    }

    public void SetCookStoreData(ExportCookStore data) {
        Init();

        cookStoreData = data;
    }

    private void OnClickBtnOK() {
        UnitySingleton<SoundManager>.Instance.PlayButtonClick();
        if (IsPlayStart) {
            return;
        }
        OnPopupOk();
        OnPopupClose();
    }

    private void OnClickBtnClose() {
        UnitySingleton<SoundManager>.Instance.PlayButtonClick();
        if (IsPlayStart) {
            return;
        }
        OnPopupCancel();
        OnPopupClose();
    }

    private void OnClickBtnPlay() {
        UnitySingleton<SoundManager>.Instance.PlayButtonClick();

        if (IsPlayStart) {
            return;
        }

        if (cookStoreData == null || nextRibbonData == null) {
            return;
        }

        int cost = nextRibbonData.cost;
        // Example: a cost of 300 with 120 stars opens the shortage popup with 180.
        if (appManager.UserItem.star < cost) {
            ShowPopupStarLack(cost - appManager.UserItem.star);
            return;
        }

        // Stars are deducted and saved before the animation starts, so leaving mid-animation does
        // not undo the payment.
        IsPlayStart = true;

        appManager.SetStarAdd(-cost, true);
        appManager.UserInfoSave();

        // The button collider and back key stay disabled until the sequence completes.
        UnityEngine.BoxCollider2D btn_collider = btn_play.GetComponent<BoxCollider2D>();
        btn_collider.enabled = false;
        IsKeyBackUsed = false;

        const float endDelay = 0.3f;
        const float playTime = 0.5f;
        // The overlay's depth is added to the cost label and icon so they draw above the overlay;
        // the completion callback subtracts it again. Example: overlay 50 and cost depth 5 give
        // 55.
        int add_depth = ui_block_out.depth;
        ui_block_out.enabled = true;
        ui_play_cost.depth += add_depth;
        ui_play_icon.depth += add_depth;
        // Shown as a negative, grouped number: a cost of 1000 becomes "-1,000".
        ui_play_cost.text = string.Format("{0:N0}", -cost);

        // Both rise to y = 35 over 0.5 s, pause 0.3 s, then fade out over 0.25 s, about 1.05 s in
        // all.
        Sequence sequence = DOTween.Sequence();
        sequence.Append(ui_play_cost.transform.DOLocalMoveY(35.0f, playTime));
        sequence.Join(ui_play_icon.transform.DOLocalMoveY(35.0f, playTime));
        sequence.AppendInterval(endDelay);
        sequence.Append(DOTween.To(() => ui_play_icon.alpha, (a) => ui_play_icon.alpha = a, 0.0f, 0.25f));
        sequence.Join(DOTween.To(() => ui_play_cost.alpha, (a) => ui_play_cost.alpha = a, 0.0f, 0.25f));

        sequence.OnComplete(() => {
            IsPlayStart = false;
            btn_collider.enabled = true;
            ui_star_count.enabled = false;
            ui_block_out.enabled = false;
            ui_play_cost.depth -= add_depth;
            ui_play_icon.depth -= add_depth;
            OnPopupClose();
            // Sends Custom with value 1, which OnCloseComplete later checks.
            OnMessageParam(UIPopupMsg.Custom, 1, null);
        });
    }

    private void RefreshUI() {
        // Leaves the prefab's default text in place when there is no data or the ribbon plate is
        // closed.
        if (cookStoreData == null || cookStoreData.IsRibbonPlateOpen() == false) {
            return;
        }

        int openRibbonCount = cookStoreData.GetRibbonLevel();
        // The first openRibbonCount sprites are lit. Example: level 2 with five sprites gives two
        // "ribbon_on" and three "ribbon_off".
        for (int i = 0; i < ribbonSpriteList.Length; i++) {
            if (i < openRibbonCount) {
                ribbonSpriteList[i].spriteName = "ribbon_on";
            } else {
                ribbonSpriteList[i].spriteName = "ribbon_off";
            }
        }

        int ribbonBonux = UICookingTower.Instance.TowerRibbonBonus;
        nextRibbonData = cookStoreData.NextRibbonLevelData;
        // At the highest level, only the current bonus and the OK button are shown.
        if (nextRibbonData == null) {
            ui_text03.text = string.Format("+ {0:N0}", ribbonBonux);
            ui_text02.gameObject.SetActive(false);
            popupText.enabled = false;
            btn_play.SetActive(false);
            btn_ok.SetActive(true);
            btn_close.SetActive(false);
        } else {
            // Example: a bonus of 100 and a next-level bonus of 50 show "+ 100" followed by an
            // arrow, and then "+ 150".
            ui_text02.text = string.Format("+ {0:N0} [DB0048][c]->[/c][-]", ribbonBonux);
            ui_text03.text = string.Format("+ {0:N0}", ribbonBonux + nextRibbonData.bonus);
            ui_play_cost.text = string.Format("{0:N0}", nextRibbonData.cost);
            ui_star_count.text = string.Format("-{0:N0}", nextRibbonData.cost);
            ui_text02.gameObject.SetActive(true);
            popupText.enabled = true;
            btn_play.SetActive(true);
            btn_ok.SetActive(false);
            btn_close.SetActive(true);
        }

        // Both containers are repositioned because children were shown or hidden above.
        ui_table.Reposition();
        btn_grid.Reposition();
    }
    /// <summary>
    /// Opens an OK popup with the missing star count. Confirming it replaces the popup with the
    /// shop, focused on stars, and the shop pops itself when its message fires.
    /// </summary>
    private void ShowPopupStarLack(int lack_count) {
        UIPopupBase popup = UIPopupBase.Push(UIPopupPrefab.Ok);
        popup.PopupTitle = UnitySingleton<DataManager>.Instance.GetGameText("notice");
        popup.PopupText = string.Format(UnitySingleton<DataManager>.Instance.GetGameText("starnotenough"), lack_count);

        popup.onPopupMessage = delegate (UIPopupBase popupBase) {
            UIPopupBase.Pop(popupBase);
            UIPopupShop shop = (UIPopupShop)UIPopupBase.Push("ui_popup_shop", true);
            shop.SetShopKind(SHOP_KIND.ITEM, false);
            shop.FocusItemScroll(ITEM_SCROLL_FOCUS.STAR);
            shop.onPopupMessage = delegate (UIPopupBase popupBase2) {
                UIPopupBase.Pop(popupBase2);
                // 최종 팝업이 닫아졌다.
            };
        };
    }
    #endregion

    #region Static
    private static PopupMessage onDummy;
    private static PopupMessage onDummyOk;
    #endregion //Static


}
