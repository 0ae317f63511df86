/*
 * Shows the attendance reward popup: a grid of day cells built from the reward group that the
 * user's event data selects, each drawn as done, waiting or empty according to the attend count.
 * OnAwake runs InitUI, LoadAttendItemList and RefreshUI in that order, because the list needs the
 * grid and template and the states need the list. Pressing the reward button, or back while a
 * reward is waiting, plays the cell's done animation; RewardProc then records the day and grants
 * the reward. A card deck is granted directly, while other items go through a push-message popup.
 * A card deck's id is passed as the message param, so OnCloseComplete can open the shop on that
 * card once this popup closes.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using DG.Tweening;
using ApiProtocol;

public class UIPopupAttendance : UIPopupBase
{
    private Transform cacheTrans;

    private GameObject prefab_item;
    private UIGrid ui_grid;
    private UISprite btn_reward;
    private UISprite btn_close;

    private List<UIAttendanceItem> attendItemList = new List<UIAttendanceItem>();
    private UserEventData userEventData;
    private UIAttendanceItem todayRewardItem;

    private AppManager appManager;

    protected override void OnAwake ()
    {
        InitUI();
        LoadAttendItemList();
        RefreshUI();
    }

    /// <summary>
    /// While a reward is waiting, IsKeyBackUsed is false, so back claims it; in either case the
    /// base handler's result is returned.
    /// </summary>
    public override bool OnKeyBack ()
    {
        if (IsKeyBackUsed == false)
        {
            OnClickReward();
        }
        
        return base.OnKeyBack ();
    }

    /// <summary>
    /// In this class a Custom message with a positive param comes only from the card-deck branch of
    /// RewardProc, where the param is the deck id.
    /// </summary>
    public override void OnCloseComplete ()
    {
        if (popupParam.msg == UIPopupMsg.Custom && popupParam.param > 0)
        {
            ShowPopupCardDetail(popupParam.param);
        }
    }

    private void InitUI ()
    {
        // Guarded by cacheTrans, so repeat calls do nothing; the lookups below expect children
        // with exactly these names.
        if(cacheTrans != null)
        {
            return;            
        }

        cacheTrans = transform;
        appManager = UnitySingleton<AppManager>.Instance;
        userEventData = appManager.UserEvent;

        prefab_item = cacheTrans.Find("ui_item").gameObject;
        // The template stays hidden; each clone is activated separately in LoadAttendItemList.
        prefab_item.SetActive(false);

        ui_grid = cacheTrans.Find ("ui_grid").GetComponent<UIGrid> ();

        btn_reward = cacheTrans.Find("btn_reward").GetComponent<UISprite>();
        btn_close = cacheTrans.Find("btn_close").GetComponent<UISprite>();

        UIButtonEvent.Get(btn_reward.gameObject).onClick = OnClickReward;
        UIButtonEvent.Get(btn_close.gameObject).onClick = OnClickClose;
    }

    private void LoadAttendItemList ()
    {
        todayRewardItem = null;
        attendItemList.Clear();

        // Old cells are destroyed first, so a reload does not stack duplicates in the grid.
        UtilityTools.DestroyChild(ui_grid.transform);

        GameObject gridObj = ui_grid.gameObject;
        int groupId = userEventData.GetAttendGroupID();
        List<ExportAttendReward> rewardList = UnitySingleton<DataManager>.Instance.GetAttendRewardGroupList(groupId);
        
        for (int i = 0; i < rewardList.Count; i++)
        {
            // At most ATTEND_COUNT_MAX cells are built, even if the group lists more rewards.
            if(i >= UserEventData.ATTEND_COUNT_MAX)
            {
                break;
            }

            GameObject itemObj = NGUITools.AddChild (gridObj, prefab_item);
            itemObj.SetActive(true);
            // The component is attached at runtime; SetRewardState calls InitUI itself, so the
            // cell's widgets are found even if Awake has not run yet.
            UIAttendanceItem item = itemObj.AddComponent<UIAttendanceItem>();
            item.SetRewardData(rewardList[i]);
            attendItemList.Add(item);
        }

        // Lays out the newly added children.
        ui_grid.Reposition();
    }
    
    private void RefreshUI ()
    {
        todayRewardItem = null;
        
        for(int i=0; i<attendItemList.Count; i++)
        {
            UIAttendanceItem item = attendItemList[i];
            
            UIAttendanceItem.RewardState state = UIAttendanceItem.RewardState.None;
            // The state comes from the index compared with attendCount. With attendCount 3, cells
            // 0–2 are Done, cell 3 is Waiting only if IsAttendReward() is true, and later cells
            // are None.
            if(i < userEventData.attendCount)
            {
                state = UIAttendanceItem.RewardState.Done;
            }
            else if(i == userEventData.attendCount && userEventData.IsAttendReward())
            {
                state = UIAttendanceItem.RewardState.Waiting;
                todayRewardItem = item;
            }
            else
            {
                state = UIAttendanceItem.RewardState.None;
            }
            
            item.SetRewardState(state, true);
        }

        // todayRewardItem stays null when no cell is Waiting, which disables the reward button and
        // shows close.
        SetButtonState(todayRewardItem != null);
    }
    
    private void SetButtonState (bool is_reward)
    {
        // With a reward pending, close is hidden and IsKeyBackUsed is false, so back claims the
        // reward. Otherwise close is shown and OnKeyBack skips OnClickReward.
        if(is_reward)
        {
            IsKeyBackUsed = false;
            btn_close.gameObject.SetActive(false);
        }
        else
        {
            IsKeyBackUsed = true;
            btn_close.gameObject.SetActive(true);           
        }
        
        SetRewardButtonEnable(is_reward);
    }
    
    private void SetRewardButtonEnable (bool is_enable)
    {
        if (is_enable)
        {
            // Enabled tint as RGB floats; disabling the collider is what blocks taps in the gray
            // state.
            btn_reward.color = new Color(0.654902f, 0.84313726f, 0.007843138f);
            btn_reward.GetComponent<BoxCollider2D>().enabled = true;
        }
        else
        {
            btn_reward.color = Color.gray;
            btn_reward.GetComponent<BoxCollider2D>().enabled = false;
        }
    }
    
    void OnClickReward ()
    {
        // Nothing is waiting, so a tap or back does nothing.
        if(todayRewardItem == null)
        {
            return;
        }
        
        PlaySoundBtnClick();
        // The button is disabled before the animation, so a second tap cannot start another claim
        // while it plays.
        SetRewardButtonEnable(false);
        
        todayRewardItem.RewardDoneAnimation(()=>
        {
            RewardProc();
        });
    }

    void ShowPopupCardDetail(int card_id)
    {
        // The cast expects the ui_popup_shop prefab to carry a UIPopupShop; its message handler
        // only pops it.
        var popup = (UIPopupShop)UIPopupBase.Push("ui_popup_shop", true);
        popup.CanPurchaseCardOpden(card_id);
        popup.onPopupMessage = (popupBase) =>
        {
            UIPopupBase.Pop(popupBase);
        };
    }

    private void RewardProc()
    {
        if(todayRewardItem == null)
        {
            return;           
        }
        
        ExportAttendReward rewardData = todayRewardItem.rewardData;

        // Checked again after the animation; when the cell has no data or IsAttendReward() is
        // false, nothing is granted.
        if (rewardData == null || userEventData.IsAttendReward() == false)
        {
            return;            
        }
        
        // The claimed day is recorded through SetAttendCount before anything is granted.
        userEventData.SetAttendCount(todayRewardItem.rewardData.day);
    
        // Card decks are granted and saved at once with no confirmation popup, and the deck id
        // becomes the message param read by OnCloseComplete.
        if(rewardData.reward == ExportAttendReward.RewardType.CardDeck)
        {
            appManager.PurchaseCardDeckId(rewardData.tid, true);
            appManager.UserInfoSave();
            OnMessageParam(UIPopupMsg.Custom, rewardData.tid);
        }
        else
        {
            // Other rewards are gathered into a CRecieveItem. ItemSet puts the same count into
            // hint, undo and shuffle, e.g. a count of 2 gives two of each. A type matched by none
            // of these branches leaves the item empty.
            CRecieveItem recieveItem = new CRecieveItem ();
            
            if(rewardData.reward == ExportAttendReward.RewardType.Coin)
            {
                recieveItem.SetCoin(rewardData.count);
            }
            else if(rewardData.reward == ExportAttendReward.RewardType.Star)
            {
                recieveItem.SetStar(rewardData.count);
            }
            else if(rewardData.reward == ExportAttendReward.RewardType.Hint)
            {
                recieveItem.SetHint(rewardData.count);
            }
            else if(rewardData.reward == ExportAttendReward.RewardType.Undo)
            {
                recieveItem.SetUndo(rewardData.count);
            }
            else if(rewardData.reward == ExportAttendReward.RewardType.Shuffle)
            {
                recieveItem.SetShuffle( rewardData.count);
            }
            else if(rewardData.reward == ExportAttendReward.RewardType.ItemSet)
            {
                recieveItem.SetHint(rewardData.count);
                recieveItem.SetUndo(rewardData.count);
                recieveItem.SetShuffle( rewardData.count);
            }
            
            // The items reach AppManager only inside this popup's message handler, not when the
            // popup is pushed.
            var popup = (UIPopupPushMessage)UIPopupBase.Push("ui_popup_pushmessage", true);
            popup.IsKeyBackUsed = false;
            popup.Init(recieveItem);
            popup.onPopupMessage = (popupBase) =>
            {
                UIPopupBase.Pop(popupBase);
                
                // Each amount is added only when positive; item types also refresh the matching
                // BotUI counter.
                if(recieveItem._coin > 0)
                {
                    appManager.SetCoinAdd(recieveItem._coin, true);
                }
                
                if(recieveItem._star > 0)
                {
                    appManager.SetStarAdd(recieveItem._star, true);
                }
                
                if(recieveItem._hint > 0)
                {
                    appManager.SetHintItem(recieveItem._hint);
                    UnitySingleton<BotUI>.Instance.SetHint();
                }
                
                if(recieveItem._undo > 0)
                {
                    appManager.SetUndoItem(recieveItem._undo);
                    UnitySingleton<BotUI>.Instance.SetUndo();
                }
                
                if(recieveItem._shuffle > 0)
                {
                    appManager.SetShuffleItem(recieveItem._shuffle);
                    UnitySingleton<BotUI>.Instance.SetShuffle();
                }
                
                // Saved once after all the adds; SetButtonState(false) then shows close and grays
                // out the reward button.
                appManager.UserInfoSave();
                SetButtonState(false);
            };
        }
    }
    
    void OnClickClose ()
    {
        PlaySoundBtnClick ();
        // Closing goes through the cancel path without granting anything.
        OnPopupCancel();
    }
    
    /// <summary>
    /// One attendance cell: it holds its reward row and state, and draws the icon or card art, the
    /// count, the background, the check mark and the waiting pulse from them.
    /// </summary>
    public class UIAttendanceItem : MonoBehaviour
    {
        public enum RewardState
        {
            None,
            Waiting,
            Done,
        }

        /// <summary>
        /// BgColor5Day is used for days divisible by 5; BgColorDefault for all other days.
        /// </summary>
        public static readonly Color BgColorDefault = new Color(0.239215687f, 0.4745098f, 0.7921569f);        
        public static readonly Color BgColor5Day = new Color(0.047058824f, 0.6745098f, 1f);

        private Transform cacheTrans;

        private UISprite ui_bg;
        private UISprite ui_bg_over;
        private UISprite ui_check;
        private UISprite ui_icon;
        private UILabel ui_day;
        private UILabel ui_count;

        private Transform transGroup;
        private GameObject ui_card;
        private UITexture ui_card_front;
        private UITexture ui_card_back;

        /// <summary>
        /// Serialized so the state shows in the inspector; the rewardState setter is private, so
        /// outside code changes it through SetRewardState.
        /// </summary>
        [SerializeField]
        RewardState state;

        Tweener tweenWait;

        public RewardState rewardState
        {
            get {
                return state;
            }
            private set {
                state = value;
            }

        }

        public ExportAttendReward rewardData{
            get;
            private set;
        }

        void Awake()
        {
            InitUI();
        }
        
        public void SetRewardData (ExportAttendReward reward_data)
        {
            rewardData = reward_data;
        }

        /// <summary>
        /// is_refresh false sets the state without redrawing; InitUI comes first, so this works
        /// before Awake.
        /// </summary>
        public void SetRewardState (RewardState state, bool is_refresh = true)
        {
            InitUI();
            
            rewardState = state;
            if(is_refresh == true)
            {
                RefreshUI ();
            }
        }
        
        private void InitUI ()
        {
            if(cacheTrans != null)
            {
                return;            
            }
            
            cacheTrans = transform;
            
            ui_bg = cacheTrans.Find("ui_bg").GetComponent<UISprite>();
            ui_bg_over = cacheTrans.Find("ui_bg/ui_bg_over").GetComponent<UISprite>();
            ui_check = cacheTrans.Find("ui_check").GetComponent<UISprite>();
            ui_day = cacheTrans.Find("ui_day").GetComponent<UILabel>();
            ui_count = cacheTrans.Find("ui_count").GetComponent<UILabel>();

            transGroup = cacheTrans.Find("ui_group");

            ui_icon = transGroup.Find("ui_icon").GetComponent<UISprite>();
            ui_card = transGroup.Find("ui_card").gameObject;
            ui_card_front = transGroup.Find("ui_card/ui_front").GetComponent<UITexture>();
            ui_card_back = transGroup.Find("ui_card/ui_back").GetComponent<UITexture>();
        }
        
        public void RefreshUI ()
        {
            // A cell without reward data hides itself.
            if(rewardData == null)
            {
                gameObject.SetActive(false);
                return;
            }
            
            gameObject.SetActive(true);
            ui_day.text = string.Format("{0}", rewardData.day);
            
            if(rewardData.reward == ExportAttendReward.RewardType.CardDeck)
            {
                ui_icon.enabled = false;
                ui_count.enabled = false;
                ui_card.SetActive(true);
                
                // Card art is loaded by tid, e.g. tid 12 loads CardShop/12_SHOP_F and
                // CardShop/12_SHOP_B.
                ui_card_front.mainTexture = ResourceHelper.LoadResource<Texture2D>(string.Format("CardShop/{0}_SHOP_F", rewardData.tid));
                ui_card_back.mainTexture = ResourceHelper.LoadResource<Texture2D>(string.Format("CardShop/{0}_SHOP_B", rewardData.tid));
            }
            else
            {
                ui_icon.enabled = true;
                ui_count.enabled = true;
                ui_card.SetActive(false);

                switch (rewardData.reward)
                {
                    case ExportAttendReward.RewardType.Coin:
                        ui_icon.spriteName = "dailycoin";
                        // Coin shows the bare count; the other types prefix it with "x ".
                        ui_count.text = string.Format ("{0}", rewardData.count);                        
                        break;
                    case ExportAttendReward.RewardType.Star:
                        ui_icon.spriteName = "dailystar";
                        ui_count.text = string.Format ("x {0}", rewardData.count);                        
                        break;
                    case ExportAttendReward.RewardType.Hint:
                        ui_icon.spriteName = "dailyhint";
                        ui_count.text = string.Format ("x {0}", rewardData.count);                        
                        break;
                    case ExportAttendReward.RewardType.Undo:
                        ui_icon.spriteName = "dailyundo";
                        ui_count.text = string.Format ("x {0}", rewardData.count);                        
                        break;
                    case ExportAttendReward.RewardType.Shuffle:
                        ui_icon.spriteName = "dailyshuffle";
                        ui_count.text = string.Format ("x {0}", rewardData.count);                        
                        break;
                    case ExportAttendReward.RewardType.ItemSet:
                        ui_icon.spriteName = "shoppackage";
                        ui_count.text = string.Format ("x {0}", rewardData.count);  
                        ui_icon.enabled = true;
                        break;
                }
            }

            // Every fifth day gets the brighter background, e.g. days 5, 10 and 15.
            if (rewardData.day % 5 == 0)
            {
                ui_bg.color = BgColor5Day;
            }
            else
            {
                ui_bg.color = BgColorDefault;
            }

            // Any running pulse is stopped first, so a redraw never leaves an old tween going;
            // only Waiting starts it again.
            WaitingTweenStop();
            if (rewardState == RewardState.Done)
            {
                ui_bg_over.enabled = true;
                ui_check.enabled = true;
            }
            else
            {                
                if(rewardState == RewardState.Waiting)
                {
                    ui_bg_over.enabled = false;
                    ui_check.enabled = false;

                    WaitingTweenStart();
                }
                else
                {
                    ui_bg_over.enabled = false;
                    ui_check.enabled = false;
                }
            }
        }

        /// <summary>
        /// Starts an endless yoyo pulse of the icon group between scale 1 and 1.25, 0.5 s each way;
        /// the null check keeps tweens from stacking.
        /// </summary>
        void WaitingTweenStart()
        {
            if (tweenWait == null)
            {
                transGroup.localScale = Vector3.one;
                tweenWait = transGroup.DOScale(1.25f, 0.5f).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo);
            }
        }

        /// <summary>
        /// Kills the pulse and restores scale 1, so a stopped cell is not left mid-pulse.
        /// </summary>
        void WaitingTweenStop()
        {
            if (tweenWait != null)
            {
                tweenWait.Kill();
                tweenWait = null;
                transGroup.localScale = Vector3.one;
            }
        }

        /// <summary>
        /// Plays the claim effect. The check mark shrinks from 1.5x to 1x over 0.35 s, then the
        /// cell is set to Done and redrawn. After a further 0.5 s onFinish runs, about 0.85 s after
        /// the call.
        /// </summary>
        public void RewardDoneAnimation (System.Action onFinish)
        {
            UnitySingleton<SoundManager>.Instance.PlayEFT(SoundClip.COMBO_SUCCESS);

            WaitingTweenStop();

            ui_bg_over.enabled = true;
            ui_check.enabled = true;

            Transform trans = ui_check.transform;
            trans.localScale = new Vector3(1.5f, 1.5f);

            Sequence seq = DOTween.Sequence();
            seq.Append(trans.DOScale(1f, 0.35f).SetEase(Ease.InOutSine).OnComplete(() =>
                {
                    SetRewardState(RewardState.Done);
                    RefreshUI ();
                }));
            seq.AppendInterval(0.5f);
            seq.OnComplete(() =>
                {
                    if(onFinish != null)
                    {
                        onFinish();
                    }
                });
        }
    }
}
