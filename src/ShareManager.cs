/*
 * Shares a text and image to one of three social apps on Android, first checking through the
 * Android package manager that the target app is installed. Each public share method stores the
 * caller's callback and the SHARE_CALL origin in shared fields. It then either starts the share
 * and counts mission progress, or calls the callback with (false, 1) when the app is missing.
 * Instagram results arrive later through an event subscribed in Init and removed in OnDestroy.
 * That handler reports to the most recently stored callback, so a newer share call replaces the
 * earlier callback.
 */
using SA.Android.Sharing;
using SA.Android.Utilities;
using SA.Common.Pattern;
using System;
using Unity.Linq;
using UnityEngine;

/// <summary>
/// Tells which screen started a share; DailyMissionShareCheck maps MENU, TOWER and STAT to separate
/// daily mission counters, while GUEST matches no case and only advances the general mission.
/// </summary>
public enum SHARE_CALL
{
    MENU,
    TOWER,
    GUEST,
    STAT
}

public class ShareManager : UnitySingleton<ShareManager>
{
    /// <summary>
    /// Callback of the latest share call: success flag, then 1 for a missing app or a canceled post
    /// and 0 otherwise, in the calls shown here.
    /// </summary>
    private Action<bool, int> _action;

    private const string _facebookPackage = "com.facebook.katana";
    private const string _twitterPackage = "com.twitter.android";
    private const string _instaPackage = "com.instagram.android";

    private SHARE_CALL _shareCall;

    protected override void Init()
    {
        AndroidInstagramManager.OnPostingCompleteAction += OnPostingCompleteAction;
        AndroidSocialGate.OnShareIntentCallback += OnShareIntentAction;
    }

    private void DailyMissionShareCheck()
    {
        bool check = false;
        // Mission 13 is advanced by 1 for every started share, whatever the origin.
        UnitySingleton<AppManager>.Instance.UserMission.UpdateCount(13, 1);

        switch (_shareCall)
        {
            case SHARE_CALL.MENU:
                // Each origin puts its 1 in a different argument position (fourth for MENU, fifth
                // for TOWER, sixth for STAT); the returned flag decides whether user data is
                // saved.
                check = UnitySingleton<AppManager>.Instance.UserDailyMission.UpdateDailyMission2(0, 0, 0, 1, 0, 0, 0, 0, 0);
                break;
            case SHARE_CALL.TOWER:
                check = UnitySingleton<AppManager>.Instance.UserDailyMission.UpdateDailyMission2(0, 0, 0, 0, 1, 0, 0, 0, 0);
                break;
            case SHARE_CALL.STAT:
                check = UnitySingleton<AppManager>.Instance.UserDailyMission.UpdateDailyMission2(0, 0, 0, 0, 0, 1, 0, 0, 0);
                break;
        }

        if (check)
            UnitySingleton<AppManager>.Instance.UserInfoSave();
    }

    /// <summary>
    /// <para>페이스북 공유하기</para>
    /// <para>title : 제목</para>
    /// <para>texture : 이미지</para>
    /// <para> result </para>
    /// <para>true : 게시 성공</para>
    /// <para>false : 게시 실패</para>
    /// </summary>
    public void FacebookShare(string title, string content, Texture2D texture, Action<bool, int> action, SHARE_CALL shareCall)
    {
        _shareCall = shareCall;
        // Both fields are set before the install check, because the not-installed branch and the
        // later Instagram result handler both read _action.
        _action = action;

        if (IsAppInstalled(_facebookPackage))
        {
            AndroidSocialGate.StartShareIntent(title, content, texture, "facebook.katana");
            // Mission progress is counted as soon as the share intent starts, without waiting for
            // a posting result.
            DailyMissionShareCheck();
        }
        else
        {
            _action(false, 1);
        }
    }

    public void InstarShare(Texture2D texture, string content, Action<bool, int> action, SHARE_CALL shareCall)
    {
        _shareCall = shareCall;
        _action = action;

        if (IsAppInstalled(_instaPackage))
        {
            AndroidInstagramManager.Instance.Share(texture, content);
            DailyMissionShareCheck();
        }
        else
        {
            _action(false, 1);
        }
    }

    public void TwitterShare(string title, string content, Texture2D texture, Action<bool, int> action, SHARE_CALL shareCall)
    {
        _shareCall = shareCall;
        _action = action;
        // Prepends a download line to the text, so content "hi" becomes "Download : " plus the
        // link, a newline, then "hi".
        content = string.Format("Download : {0}\n{1}", "http://dl.game-studio.example/XDnxTb", content);
        if (IsAppInstalled(_twitterPackage))
        {
            AndroidSocialGate.StartShareIntent(title, content, texture, "twi");
            DailyMissionShareCheck();
        }
        else
        {
            _action(false, 1);
        }
    }

    private void OnShareIntentAction(bool value, string str)
    {
    }

    /// <summary>
    /// Converts the Instagram posting result into the stored callback's arguments; only InstarShare
    /// leads here.
    /// </summary>
    private void OnPostingCompleteAction(InstagramPostResult result)
    {
        switch (result)
        {
            case InstagramPostResult.SUCCESS:
                // 게시 성공
                _action(true, 0);
                break;
            case InstagramPostResult.CANCELED:
                // 게시 취소 되었을때
                _action(false, 1);
                break;
            default:
                // 게시 실패
                _action(false, 0);
                break;
        }
    }

    /// <summary>
    /// 앱이 설치 되었는지 확인
    /// </summary>
    private bool IsAppInstalled(string package)
    {
        // The package manager is reached through JNI from the current Unity activity.
        AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = up.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject packageManager = currentActivity.Call<AndroidJavaObject>("getPackageManager");

        AndroidJavaObject launchIntent = null;
        try
        {
            // A null launch intent or a thrown exception both count as not installed, since the
            // exception is swallowed and launchIntent stays null.
            launchIntent = packageManager.Call<AndroidJavaObject>("getLaunchIntentForPackage", package);
        }
        catch (Exception)
        {
        }
        return launchIntent == null ? false : true;
    }


    /// <summary>
    /// Removes the static event handlers so a destroyed instance is no longer called.
    /// </summary>
    private void OnDestroy()
    {
        AndroidInstagramManager.OnPostingCompleteAction -= OnPostingCompleteAction;
        AndroidSocialGate.OnShareIntentCallback -= OnShareIntentAction;
    }
}
