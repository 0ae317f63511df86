/*
 * Receives push messages and turns each message's data payload into a pending item reward, which
 * CheckRecieveItem later offers through a popup. FirebaseMessageInit subscribes the message and
 * token handlers once dependencies are available, possibly later on a continuation. The reward is
 * granted only when the popup reports the custom message with param 1. _isProcEnd is true from the
 * start of CheckRecieveItem until the popup is resolved, and is cleared at once when there is
 * nothing to offer.
 */
using Firebase;
using Firebase.Messaging;
using UI.Popup;
using UnityEngine;

public class FirebaseMessageManager : UnitySingleton<FirebaseMessageManager>
{
    /// <summary>
    /// Set true when CheckRecieveItem starts and false once the popup closes with OK or a grant, or
    /// immediately when there is no reward.
    /// </summary>
    public bool _isProcEnd { get; private set; }
    
    private bool _isInit;
    private DependencyStatus dependencyStatus = DependencyStatus.UnavailableOther;

    public CRecieveItem _recieveItem;

    protected override void Init()
    {
    }

    /// <summary>
    /// When dependencies must be fixed, subscription happens later in the ContinueWith
    /// continuation, so _isInit stays false until then.
    /// </summary>
    public void FirebaseMessageInit()
    {
        if (_isInit)
        {
            return;
        }

        dependencyStatus = FirebaseApp.CheckDependencies();
        if (dependencyStatus != DependencyStatus.Available)
        {
            FirebaseApp.FixDependenciesAsync().ContinueWith(task => {
                dependencyStatus = FirebaseApp.CheckDependencies();
                if (dependencyStatus == DependencyStatus.Available)
                    InitializeFirebase();
            });
        }
        else
            InitializeFirebase();
    }
    
    private void InitializeFirebase()
    {
        // Static events; OnDestroy removes these handlers again.
        FirebaseMessaging.MessageReceived += OnMessageReceived;
        FirebaseMessaging.TokenReceived += OnTokenReceived;
        _isInit = true;
    }

    public void OnTokenReceived(object sender, Firebase.Messaging.TokenReceivedEventArgs token)
    {
    }

    /// <summary>
    /// Reuses one CRecieveItem and resets it first, so only the latest message's payload is
    /// pending. Keys match case-insensitively: h hint, u undo, s shuffle, star star; other keys are
    /// ignored, and a value that fails TryParse counts as 0.
    /// </summary>
    public void OnMessageReceived(object sender, Firebase.Messaging.MessageReceivedEventArgs e)
    {
        if(_recieveItem == null)
        {
            _recieveItem = new CRecieveItem();
        }
        else
        {
            _recieveItem.Init();
        }

        foreach (var key in e.Message.Data.Keys)
        {
            string keyString = key.ToString();
            string value = e.Message.Data[keyString];
            int count = 0;
            switch (keyString.ToLower())
            {
                case "h":
                    int.TryParse(value, out count);
                    _recieveItem.SetHint(count);
                    break;
                case "u":
                    int.TryParse(value, out count);
                    _recieveItem.SetUndo(count);
                    break;
                case "s":
                    int.TryParse(value, out count);
                    _recieveItem.SetShuffle(count);
                    break;
                case "star":
                    int.TryParse(value, out count);
                    _recieveItem.SetStar(count);
                    break;
            }
        }
    }

    /// <summary>
    /// Shows the push-message popup only when a pending item can be rewarded; the delegate below
    /// decides whether the items are granted.
    /// </summary>
    public void CheckRecieveItem()
    {
        _isProcEnd = true;

        if (_recieveItem != null && _recieveItem._canReward)
        {
            UIPopupPushMessage pushMessage = (UIPopupPushMessage)UIPopupBase.Push("ui_popup_pushmessage", true);
            pushMessage.IsKeyBackUsed = false;

            pushMessage.Init(_recieveItem);

            // Runs after the player answers; the popup is popped before the message is examined.
            pushMessage.onPopupMessage = delegate (UIPopupBase popupBase)
            {
                UIPopupBase.Pop(popupBase);

                switch (popupBase.popupParam.msg)
                {
                    // OK only closes the popup. Nothing is granted and _recieveItem keeps its items.
                    case UIPopupMsg.OK:
                        _isProcEnd = false;
                        break;
                    // A Custom message with a param other than 1 leaves _isProcEnd true and the
                    // item pending.
                    case UIPopupMsg.Custom:
                        switch (popupBase.popupParam.param)
                        {
                            case 1:

                                if (_recieveItem._hint > 0)
                                {
                                    UnitySingleton<AppManager>.Instance.SetHintItem(_recieveItem._hint);
                                    UnitySingleton<BotUI>.Instance.SetHint();
                                }

                                if (_recieveItem._undo > 0)
                                {
                                    UnitySingleton<AppManager>.Instance.SetUndoItem(_recieveItem._undo);
                                    UnitySingleton<BotUI>.Instance.SetUndo();
                                }

                                if (_recieveItem._shuffle > 0)
                                {
                                    UnitySingleton<AppManager>.Instance.SetShuffleItem(_recieveItem._shuffle);
                                    UnitySingleton<BotUI>.Instance.SetShuffle();
                                }

                                if (_recieveItem._star > 0)
                                {
                                    UnitySingleton<AppManager>.Instance.SetStarAdd(_recieveItem._star,true);
                                }

                                // User info is saved once after all grants.
                                UnitySingleton<AppManager>.Instance.UserInfoSave();

                                // Reset so the same reward cannot be granted again by a later
                                // CheckRecieveItem.
                                _recieveItem.Init();

                                _isProcEnd = false;


                                break;
                        }
                        break;
                }
            };
        }
        else
        {
            _isProcEnd = false;
        }
    }

    /// <summary>
    /// Unsubscribing keeps the static events from calling into a destroyed object.
    /// </summary>
    protected void OnDestroy()
    {
        FirebaseMessaging.MessageReceived -= OnMessageReceived;
        FirebaseMessaging.TokenReceived -= OnTokenReceived;
    }
}
