/**
 * 플랫폼 연동 화면
 */

using UnityEngine;

public class UIPopupPlatform : UIPopupBase
{
    Transform cache_trans;
    UISprite _bg;
    GameObject UIFaceBook;
    GameObject UIGoogleGames;
    GameObject UIGameCenter;
    UISprite _btnAutoSyncLeft;
    UISprite _btnAutoSyncRight;
    /// <summary>
    /// Set by the click handler before a login starts, reset to NONE when a login fails, and
    /// written to the user's sync settings when a login succeeds.
    /// </summary>
    PLATFORM_KIND platformKind; //선택한 플랫폼
    /// <summary>
    /// Filled from the Facebook or social manager right before PlatformLoginSuccess, which stores
    /// it as the sync ID.
    /// </summary>
    string PlatformUserID;      //선택한 플랫폼의 UserID;

    public Transform autoSyncTr { get; private set; }

    protected override void OnAwake()
    {
        // The child paths below (Bg, UIGrid/..., AutoSync/Left, AutoSync/Right, Close) must exist
        // in the popup prefab, because each lookup result is used at once.
        cache_trans = this.transform;
        _bg = cache_trans.Find("Bg").GetComponent<UISprite>();
        UIFaceBook = cache_trans.Find("UIGrid/FaceBook").gameObject;
        UIGoogleGames = cache_trans.Find("UIGrid/GoogleGames").gameObject;
        UIGameCenter = cache_trans.Find("UIGrid/GameCenter").gameObject;
        autoSyncTr = cache_trans.Find("AutoSync");
        _btnAutoSyncLeft = autoSyncTr.Find("Left").GetComponent<UISprite>();
        _btnAutoSyncRight = autoSyncTr.Find("Right").GetComponent<UISprite>();

        UIButtonEvent.Get(_btnAutoSyncLeft.gameObject).onClick = OnClickAutoSyncDisable; 
        UIButtonEvent.Get(_btnAutoSyncRight.gameObject).onClick = OnClickAutoSyncEnable;

        UIButtonEvent.Get(UIFaceBook).onClick = OnClickFacebook;
        UIButtonEvent.Get(UIGoogleGames).onClick = OnClickGoogleGames;
        UIButtonEvent.Get(UIGameCenter).onClick = OnClickGameCenter;
        UIButtonEvent.Get(cache_trans.Find("Close").gameObject).onClick = OnClickBtnClose;

        // Facebook and Google Games are shown and Game Center is hidden, with the background sized
        // to 520 by 600 for that layout.
        UIFaceBook.SetActive(true);
        _bg.SetDimensions(520, 600);
        UIGoogleGames.SetActive(true);
        UIGameCenter.SetActive(false);
        // Paints the two auto-sync buttons from the saved option as soon as the popup opens.
        CheckAutoSyncButton();
    }

    protected override void OnDestoryPopup()
    {
        // Returns early outside play mode, so no follow-up popup is pushed then.
        if (!Application.isPlaying) return;

        // Cancel (the close button) returns to the config popup; any other closing message, such
        // as the one sent after a successful login, opens the data sync popup.
        if (popupParam.msg == UIPopupMsg.Cancel)
        {
            OpenConfigPopup();
        }
        else
        {
            OpenDataSyncPopup();
        }
    }

    void OnClickBtnClose()
    {
        PlaySoundBtnClick();
        OnPopupCancel();
    }

    void OnClickFacebook()
    {
        platformKind = PLATFORM_KIND.FACEBOOK;
        PlaySoundBtnClick();
        FacebookLoginProc();
    }

    void OnClickGoogleGames()
    {
        platformKind = PLATFORM_KIND.GoogleGames;
        PlaySoundBtnClick();
        SocialLoginProc();
    }

    void OnClickGameCenter()
    {
        platformKind = PLATFORM_KIND.GameCenter;
        PlaySoundBtnClick();
        SocialLoginProc();
    }

    void OnClickAutoSyncDisable()
    {
        PlaySoundBtnClick();

        var userOption = UnitySingleton<AppManager>.Instance.UserOption;
        // Pressing the already-lit "off" side does nothing; otherwise the option is turned off,
        // saved, and the buttons are repainted.
        if (userOption.autoSync == false) return;

        UnitySingleton<AppManager>.Instance.SetAutoDataSync(false);
        UnitySingleton<AppManager>.Instance.UserInfoSave();
        CheckAutoSyncButton();
    }

    void OnClickAutoSyncEnable()
    {
        PlaySoundBtnClick();

        var userOption = UnitySingleton<AppManager>.Instance.UserOption;
        // Turning auto sync on does not change the option here; the handler only shows a notice
        // with the "auto_account_link" text, so the option stays off.
        if (userOption.autoSync == true) return;

        var popupBase = UIPopupBase.Push(UIPopupPrefab.Ok);
        popupBase.PopupTitle = UnitySingleton<DataManager>.Instance.GetGameText("notice");
        popupBase.PopupText = UnitySingleton<DataManager>.Instance.GetGameText("auto_account_link");
        popupBase.onPopupMessage = (popup) => UIPopupBase.Pop(popup);
    }

    void CheckAutoSyncButton()
    {
        var colorOff = new Color(0.211f, 0.211f, 0.211f);
        var colorOn = new Color(0.65f, 0.843f, 0.007f);

        // The lit side shows the current state: with auto sync on, the right button gets colorOn
        // and the left gets colorOff, and the reverse when it is off.
        var userOption = UnitySingleton<AppManager>.Instance.UserOption;
        if (userOption.autoSync == true)
        {
            _btnAutoSyncLeft.color = colorOff;
            _btnAutoSyncRight.color = colorOn;
        }
        else
        {
            _btnAutoSyncLeft.color = colorOn;
            _btnAutoSyncRight.color = colorOff;
        }
    }

    //======================================================================
    //Login Part.
    void FacebookLoginProc()
    {
        // The network is checked before any login attempt, so the player sees a connection notice
        // instead of a login that would fail.
        if (AppManager.IsNetworkConnected() == false)
        {
            OpenNetworkFailPopup();
            return;
        }

        var facebook = UnitySingleton<FacebookManager>.Instance;
        // A session that is already signed in skips the login call and goes straight to saving the
        // platform link.
        if (facebook._isFacebookLogedIn == true)
        {
            PlatformUserID = facebook._userId;
            PlatformLoginSuccess();
            return;
        }

        // The progress popup stays up while the login runs and is cleared in the callback for both
        // outcomes, so a failure also removes it.
        UnitySingleton<AppManager>.Instance.ShowProgress = true;
        facebook.Login((result) =>
        {
            UnitySingleton<AppManager>.Instance.ShowProgress = false;

            if(result == true)
            {
                PlatformUserID = facebook._userId;
                PlatformLoginSuccess();
            }
            else
            {
                OpenLoginFailPopup();
            }
        });
    }
    void SocialLoginProc()
    {
        if (AppManager.IsNetworkConnected() == false)
        {
            OpenNetworkFailPopup();
            return;
        }

        // Same flow as the Facebook login, used by both Google Games and Game Center; only
        // platformKind, set by the caller, tells the two apart.
        var social = UnitySingleton<SocialManager>.Instance;
        if (social.IsLogin == true)
        {
            PlatformUserID = social.UserID;
            PlatformLoginSuccess();
            return;
        }

        UnitySingleton<AppManager>.Instance.ShowProgress = true;
        social.SignIn((result) =>
        {
            UnitySingleton<AppManager>.Instance.ShowProgress = false;

            if (result == true)
            {
                PlatformUserID = social.UserID;
                PlatformLoginSuccess();
            }
            else
            {
                OpenLoginFailPopup();
            }
        });
    }

    void PlatformLoginSuccess()
    {
        var appMgr = UnitySingleton<AppManager>.Instance;
        var userSystem = appMgr.UserSystem;
        // Saves the chosen platform and its user ID together, then closes with OK, which leads
        // OnDestoryPopup to open the data sync popup.
        userSystem.syncPlatform = platformKind;
        userSystem.syncID = PlatformUserID;
        appMgr.UserSystemSave();
        OnPopupOk();
    }

    void OpenNetworkFailPopup()
    {
        var popupBase = UIPopupBase.Push(UIPopupPrefab.Ok);
        popupBase.popupTween = UIPopupTween.Tween;
        popupBase.PopupTitle = UnitySingleton<DataManager>.Instance.GetGameText("notice");
        popupBase.PopupText = UnitySingleton<DataManager>.Instance.GetGameText("checkinternet");
        popupBase.onPopupMessage = (popup) => UIPopupBase.Pop(popup);
    }

    void OpenLoginFailPopup()
    {
        // Clears the selected platform on failure; PlatformUserID keeps whatever value it last
        // had.
        platformKind = PLATFORM_KIND.NONE;

        var popupBase = UIPopupBase.Push(UIPopupPrefab.Ok);
        popupBase.popupTween = UIPopupTween.Tween;
        popupBase.PopupTitle = UnitySingleton<DataManager>.Instance.GetGameText("notice");
        popupBase.PopupText = UnitySingleton<DataManager>.Instance.GetGameText("login_fail");
        popupBase.onPopupMessage = (popup) => UIPopupBase.Pop(popup);
    }

    void OpenDataSyncPopup()
    {
        // The cast throws if the "ui_popup_datasync" prefab does not carry a UIPopupDatasync
        // component.
        var popup = (UIPopupDatasync)UIPopupBase.Push("ui_popup_datasync", true);
        popup.onPopupMessage = (popupBase) => UIPopupBase.Pop(popupBase);
    }

    void OpenConfigPopup()
    {
        var popup = UIPopupBase.Push("ui_popup_config", true);
        popup.onPopupMessage = (popupBase) => UIPopupBase.Pop(popupBase);
    }
}
