/*
 * Shows a reward popup for up to four item kinds (star, shuffle, hint, undo), lays out their
 * icons, and places random guest characters for a theme. Callers set the counts with
 * SetRewardItem, and theme_id must be set before Start because OnStart reads it to load guests.
 * The reward button or the back key credits the counts to AppManager once, guarded by is_rewarded,
 * and then closes the popup. The top UI purchase particle starts on awake and stops when the close
 * completes.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

public class UIPopupRewardItem : UIPopupBase {
    #region [SerializeField]
    [SerializeField]
    private Transform transGuestRoot;
    [SerializeField]
    private UIGrid ui_item_grid;
    [SerializeField]
    private Transform transStar;
    [SerializeField]
    private Transform transShuffle;
    [SerializeField]
    private Transform transHint;
    [SerializeField]
    private Transform transUndo;
    #endregion //[SerializeField]

    #region Value 참조
    private Transform transRoot;

    /// <summary>
    /// Read only in OnStart, so it must be assigned before Start runs. A nonzero theme with no
    /// matching guests falls back to theme 0.
    /// </summary>
    public int theme_id; // 우편함 타입에서 지정하는 테마 ID 값. -1값이면 안봐도 됨.
    private int card_id; // 우편함 타입에서 지정하는 카드 ID 값. -1값이면 안봐도 됨.

    /// <summary>
    /// Filled by SetRewardItem; a count of zero or less hides that item's icon and is not credited.
    /// </summary>
    private int count_star;
    private int count_shuffle;
    private int count_hint;
    private int count_undo;
    /// <summary>
    /// Keeps the reward from being credited twice; SetRewardItem resets it to false.
    /// </summary>
    private bool is_rewarded;

    /// <summary>
    /// Holds the spawned guests so a reload can destroy them and SetGuestStatus can reach each one.
    /// </summary>
    private List<CookGuest> guestList = new List<CookGuest>();
    #endregion

    #region Mono
    protected override void OnAwake() {
        // Init is also called from SetRewardItem, because that setter may run before Awake.
        Init();

        TopUI topUI = UnitySingleton<TopUI>.Instance;
        if (topUI._topPanel != null) {
            topUI.PlayMenuPurchaseParticle(true, false, false);
        }
    }
    protected override void OnStart() {
        LoadGuest(theme_id);
    }
    #endregion

    #region KeyBack
    /// <summary>
    /// The back key grants the reward and closes instead of cancelling, and returning true marks
    /// the key as handled.
    /// </summary>
    public override bool OnKeyBack() {
        OnClickReward();
        return true;
    }
    #endregion

    #region CallBack
    public override void OnCloseComplete() {
        TopUI topUI = UnitySingleton<TopUI>.Instance;
        if (topUI._topPanel != null) {
            topUI.StopMenuPurchaseParticle();
        }
    }


    #endregion //CallBack

    #region Private
    private void Init() {
        // Only the first call caches the transform; the null check makes later calls return at
        // once.
        if (transRoot != null) {
            return;
        }

        transRoot = transform;
    }
    public void SetRewardItem(CRecieveItem item) {
        SetRewardItem(item._star, item._shuffle, item._hint, item._undo);
    }
    /// <summary>
    /// Example: (5, 1, 0, 2) shows three items, so the star stays inside the grid and the grid is
    /// scaled 1.15 at y = 50.
    /// </summary>
    public void SetRewardItem(int _star, int _shuffle, int _hint, int _undo) {
        Init();

        count_star = _star;
        count_shuffle = _shuffle;
        count_hint = _hint;
        count_undo = _undo;
        is_rewarded = false;

        int count = 0;
        if (SetItemCount(transStar, count_star)) {
            count++;
        }
        if (SetItemCount(transShuffle, count_shuffle)) {
            count++;
        }
        if (SetItemCount(transHint, count_hint)) {
            count++;
        }
        if (SetItemCount(transUndo, count_undo)) {
            count++;
        }

        if (ui_item_grid != null) {
            Transform gridTrans = ui_item_grid.transform;
            // When all four items show, the star moves out to the grid's parent, scaled 1.15 at y
            // = 145, and the other three stay in the grid at y = -10. With fewer items, the star
            // goes back into the grid and the whole grid is enlarged instead.
            if (count >= 4) {
                transStar.parent = gridTrans.parent;
                transStar.localScale = new Vector3(1.15f, 1.15f);
                transStar.localPosition = new Vector3(0f, 145f);
                gridTrans.localPosition = new Vector3(0f, -10f);
                gridTrans.localScale = Vector3.one;
            } else {
                transStar.parent = gridTrans;
                transStar.localScale = Vector3.one;
                gridTrans.localPosition = new Vector3(0f, 50f);
                gridTrans.localScale = new Vector3(1.15f, 1.15f);
            }
            // Called after the reparenting so the grid lays out its current children.
            ui_item_grid.Reposition();
        }
    }
    /// <summary>
    /// Returns whether the item is shown; a null transform counts as hidden. A count of 3 sets the
    /// "count" child label to "x3".
    /// </summary>
    private bool SetItemCount(Transform trans_item, int item_count) {
        bool is_open = false;
        if (trans_item == null) {
            return is_open;
        }

        if (item_count > 0) {
            is_open = true;
            trans_item.gameObject.SetActive(true);
            UILabel ui_count = trans_item.Find("count").GetComponent<UILabel>();
            if (ui_count != null) {
                ui_count.text = string.Format("x{0}", item_count);
            }
        } else {
            trans_item.gameObject.SetActive(false);
        }
        return is_open;
    }

    private void LoadGuest(int theme_id) {
        // 기존 손님 캐릭터 파괴
        if (guestList != null) {
            for (int i = 0; i < guestList.Count; i++) {
                Destroy(guestList[i].gameObject);
            }
        }

        if (transGuestRoot == null) {
            return;
        }

        // 테마에 해당하는 손님 리스트 검색
        List<ExportCookGuest> ecgList =
            UnitySingleton<DataManager>.Instance.GetCookGuestList().FindAll
            (
                (e) =>
                {
                    return
                        e.theme == theme_id &&
                        e.kind != ExportCookGuest.GuestKind.Balloon &&
                        e.kind != ExportCookGuest.GuestKind.Worker;
                }
            );

        // The recursive call with 0 cannot recurse again, because theme 0 skips this fallback.
        if (theme_id != 0) {
            // 테마가 '데미용'이 아니고
            if (ecgList == null || ecgList.Count == 0) { // 예외처리: 데미용이 아니고 해당 테마 손님 캐릭터 리스트가 널이면
                LoadGuest(0); // 데미용으로 변경해주자 - 재귀 호출..
                return;
            }
        }

        if (ecgList != null && ecgList.Count > 0) {
            // Each child of transGuestRoot gets one guest. Picked entries are removed, so no guest
            // repeats. Example: 3 slots and 5 candidates give 3 distinct random guests, and 4
            // slots with 2 candidates leave 2 slots empty.
            for (int i = 0; i < transGuestRoot.childCount; i++) {
                if (ecgList.Count == 0) {
                    // 손님 캐릭 배치할 공간에 비해 손님 출력 리스트가 적을 경우에는 이 for문 탈출
                    break;
                }

                Transform trans_root = transGuestRoot.GetChild(i);
                int randNum = Random.Range(0, ecgList.Count);
                ExportCookGuest ecg = ecgList[randNum];
                ecgList.RemoveAt(randNum);

                GameObject prefab_guest = ResourceHelper.LoadAssetPrefab(string.Format("Prefab/Guest/{0}", ecg.res));
                GameObject guest_object = NGUITools.AddChild(trans_root.gameObject, prefab_guest);
                CookGuest cookGuest = guest_object.GetComponent<CookGuest>();
                cookGuest.Init();
                cookGuest.SetSpeed(1.0f);
                guestList.Add(cookGuest);
            }
        }

        // Runs even when no guests were placed; with an empty list it does nothing.
        SetGuestStatus(CookGuest.AnimationState.Greeting);
    }
    private void SetGuestStatus(CookGuest.AnimationState aniState) {
        for (int i = 0; i < guestList.Count; i++) {
            guestList[i].SetAniState(aniState);
        }
    }

    // 버튼 콜백
    public void OnClickReward() {
        // Any later click or back press is ignored after the first.
        if (is_rewarded) {
            return;
        }
        is_rewarded = true;
        PlaySoundBtnClick();

        // The items are credited before OnPopupOk runs.
        RewardProc();
        OnPopupOk();
    }

    /// <summary>
    /// Each positive count goes through AppManager; shuffle, hint and undo also refresh their BotUI
    /// display. The user info is saved only if at least one item was credited.
    /// </summary>
    private void RewardProc() {
        AppManager appManager = UnitySingleton<AppManager>.Instance;

        int set_flag = 0;
        if (count_star > 0) {
            appManager.SetStarAdd(count_star, true);
            set_flag++;
        }
        if (count_shuffle > 0) {
            appManager.SetShuffleItem(count_shuffle);
            UnitySingleton<BotUI>.Instance.SetShuffle();
            set_flag++;
        }
        if (count_hint > 0) {
            appManager.SetHintItem(count_hint);
            UnitySingleton<BotUI>.Instance.SetHint();
            set_flag++;
        }
        if (count_undo > 0) {
            appManager.SetUndoItem(count_undo);
            UnitySingleton<BotUI>.Instance.SetUndo();
            set_flag++;
        }
        if (set_flag > 0) {
            appManager.UserInfoSave();
        }
    }
    #endregion //Private
}
