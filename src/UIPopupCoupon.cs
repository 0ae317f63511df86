/*
 * A coupon entry popup that uppercases typed input, checks for a network connection and a
 * non-empty code, then sends the code with the user's uid to the server. On success the reward
 * list is tallied into a CRecieveItem and shown in a push-message popup; the rewards are added to
 * the user's data only when that popup is dismissed, followed by one save. On failure the result
 * code picks an error message. After this popup closes, the config popup is pushed.
 */
using ApiProtocol;
using UnityEngine;

public class UIPopupCoupon : UIPopupBase
{
    private Transform transCache;

    private AppManager appManager;
    private UILabel _couponLabel;
    private UIInput _couponInput;
    /// <summary>
    /// Holds the notify from the last successful redeem.
    /// </summary>
    private ApiCouponRewardNotify coupon_notify;

    protected override void OnAwake()
    {
        appManager = UnitySingleton<AppManager>.Instance;
        transCache = transform;
        UIButtonEvent.Get(transCache.Find("btn_group/btn_save").gameObject).onClick = OnClickOk;
        UIButtonEvent.Get(transCache.Find("btn_group/btn_close").gameObject).onClick = OnClickClose;
        _couponLabel = transCache.Find("Coupon/value").GetComponent<UILabel>();
        _couponInput = _couponLabel.GetComponent<UIInput>();
        EventDelegate.Add(_couponInput.onChange, OnInputChange);
        _couponInput.defaultText = UnitySingleton<DataManager>.Instance.GetGameText("inputcoupon");
    }

    private void OnInputChange()
    {
        // Runs on each change, so the code is always sent in upper case.
        _couponInput.value = _couponInput.value.ToUpper();
    }

    private void OnClickOk()
    {
        // The connection check comes before input validation, so an offline player sees the
        // internet notice even with an empty field.
        if (AppManager.IsNetworkConnected() == false)
        {
            var popup = UIPopupBase.Push(UIPopupPrefab.Ok);
            popup.popupTween = UIPopupTween.Tween;
            popup.PopupTitle = UnitySingleton<DataManager>.Instance.GetGameText("notice");
            popup.PopupText = UnitySingleton<DataManager>.Instance.GetGameText("checkinternet");
            popup.onPopupMessage = (popupBase) => {
                UIPopupBase.Pop(popupBase);
            };
            return;
        }

        if (string.IsNullOrEmpty(_couponInput.value))
        {
            string errorText = UnitySingleton<DataManager>.Instance.GetGameText("couponinvalid");
            var popup = UIPopupBase.Push(UIPopupPrefab.Ok);
            popup.popupTween = UIPopupTween.Tween;
            popup.PopupTitle = UnitySingleton<DataManager>.Instance.GetGameText("notice");
            popup.PopupText = errorText;
            popup.onPopupMessage = (popupBase) => {
                UIPopupBase.Pop(popupBase);
            };
            return;
        }

        // The progress indicator stays up until the server callback runs.
        appManager.ShowProgress = true;

        ApiCouponRewardRequest req = new ApiCouponRewardRequest();
        req.coupon_no = _couponInput.value;
        req.uid = appManager.UserInfo.uid;

        UnitySingleton<NetworkManager>.Instance.ApiCouponReward(req, (ApiResult result, ApiCouponRewardNotify notify) =>
        {
            appManager.ShowProgress = false;

            if (result.success)
            {
                coupon_notify = notify;

                CRecieveItem recvItem = new CRecieveItem();
                // Reward types not listed in the switch are ignored.
                for (int i = 0; i < coupon_notify.reward.Count; ++i)
                {
                    switch ((MAILBOX_ITEM)coupon_notify.reward[i].ItemType)
                    {
                        case MAILBOX_ITEM.COIN:
                            recvItem.SetCoin(coupon_notify.reward[i].ItemCount);
                            break;
                        case MAILBOX_ITEM.STAR:
                            recvItem.SetStar(coupon_notify.reward[i].ItemCount);
                            break;
                        case MAILBOX_ITEM.UNDO:
                            recvItem.SetUndo(coupon_notify.reward[i].ItemCount);
                            break;
                        case MAILBOX_ITEM.HINT:
                            recvItem.SetHint(coupon_notify.reward[i].ItemCount);
                            break;
                        case MAILBOX_ITEM.SHUFFLE:
                            recvItem.SetShuffle(coupon_notify.reward[i].ItemCount);
                            break;
                    }
                }

                UIPopupPushMessage pushPopup = (UIPopupPushMessage)UIPopupBase.Push("ui_popup_pushmessage", true);
                // The back key is turned off on the reward popup; rewards are granted only inside
                // its onPopupMessage handler below.
                pushPopup.IsKeyBackUsed = false;
                pushPopup.Init(recvItem);

                pushPopup.onPopupMessage = (popupBase) =>
                {
                    UIPopupBase.Pop(popupBase);

                    // Only counters above zero are applied; hint, undo and shuffle also refresh
                    // their BotUI displays.
                    if (recvItem._coin > 0)
                    {
                        appManager.SetCoinAdd(recvItem._coin);
                    }

                    if (recvItem._star > 0)
                    {
                        appManager.SetStarAdd(recvItem._star);
                    }

                    if (recvItem._hint > 0)
                    {
                        appManager.SetHintItem(recvItem._hint);
                        UnitySingleton<BotUI>.Instance.SetHint();
                    }

                    if (recvItem._undo > 0)
                    {
                        appManager.SetUndoItem(recvItem._undo);
                        UnitySingleton<BotUI>.Instance.SetUndo();
                    }

                    if (recvItem._shuffle > 0)
                    {
                        appManager.SetShuffleItem(recvItem._shuffle);
                        UnitySingleton<BotUI>.Instance.SetShuffle();
                    }

                    // One save after all the rewards are applied.
                    appManager.UserInfoSave();
                };

                // Cleared right away on success, before the reward popup is dismissed.
                _couponInput.value = string.Empty;
            }
            else
            {
                string errorText = string.Empty;

                // Code 2003 uses the "couponalready" text and 1005 uses "couponinvalid"; any other
                // code is inserted into the "couponfail" text, e.g. 500 fills its placeholder.
                switch (result.code)
                {
                    case 2003:
                        errorText = UnitySingleton<DataManager>.Instance.GetGameText("couponalready");
                        break;
                    case 1005:
                        errorText = UnitySingleton<DataManager>.Instance.GetGameText("couponinvalid");
                        break;
                    default:
                        errorText = string.Format(UnitySingleton<DataManager>.Instance.GetGameText("couponfail"), result.code);
                        break;
                }

                var popup = UIPopupBase.Push(UIPopupPrefab.Ok);
                popup.popupTween = UIPopupTween.Tween;
                popup.PopupTitle = UnitySingleton<DataManager>.Instance.GetGameText("notice");
                popup.PopupText = errorText;
                popup.onPopupMessage = (popupBase) => {
                    UIPopupBase.Pop(popupBase);
                };
            }
        });
    }

    private void OnClickClose()
    {
        OnPopupCancel();
    }

    public override void OnCloseComplete()
    {
        // Closing this popup, by either path, always opens the config popup.
        var popup = UIPopupBase.Push("ui_popup_config", true);
        popup.onPopupMessage = (popupBase) =>
        {
            UIPopupBase.Pop(popupBase);
        };
    }
}
