/*
 * Wraps Google Play Games sign-in, leaderboards and achievements, mostly through Unity's Social
 * API. InitSocialManager activates the Play Games platform once and starts a silent sign-in, so it
 * has to run before the Social calls here reach Play Games. ShowLeaderBoard and ShowAchivement
 * sign in first when needed and call themselves again after a successful sign-in. Score reports
 * are dropped when offline or logged out. The sign-in flag is stored through AppManager's
 * UserSystem.
 */
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using SA.Common.Pattern;
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class SocialManager : UnitySingleton<SocialManager>
{
    public const string GOOGLE_LEADERBOARD_BEST_COIN = "YOUR_LEADERBOARD_ID_BEST_COIN";
    public const string GOOGLE_LEADERBOARD_BEST_WINNING_STREAK = "YOUR_LEADERBOARD_ID_BEST_WINNING_STREAK";
    public const string IOS_LEADERBOARD_BEST_COIN = "bestCoin";
    public const string IOS_LEADERBOARD_BEST_WINNING_STREAK = "winsInarow";

    /// <summary>
    /// Guards InitSocialManager so the Play Games setup runs at most once.
    /// </summary>
    private bool _isInit;
    private bool _clickLeaderBoard;

    public bool IsLogin
    {
        get
        {
            return Social.localUser.authenticated;
        }
    }

    public string UserID
    {
        get
        {
            return Social.localUser.id;
        }
    }

    protected override void Init()
    {

    }

    public void InitSocialManager()
    {
        if (_isInit)
            return;

        PlayGameInit();
        _isInit = true;
    }

    private void PlayGameInit()
    {
        PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder().Build();
        PlayGamesPlatform.InitializeInstance(config);
        PlayGamesPlatform.DebugLogEnabled = false;
        // Activate makes Play Games the active Social platform, so Social.localUser, ReportScore
        // and the UI calls go to it.
        PlayGamesPlatform.Activate();
        // The true argument asks for silent authentication, without a sign-in UI.
        PlayGamesPlatform.Instance.Authenticate((is_success) =>
        {
        }, true);

        // IsLogin is read right after starting authentication, not inside its callback.
        if (!UnitySingleton<AppManager>.Instance._isFirstCallLobby && IsLogin == false)
        {
            UnitySingleton<AppManager>.Instance.UserSystem.isGpgsSingInNo = true;
            UnitySingleton<AppManager>.Instance.UserSystemSave();
        }

    }



    private void GamcenterInit()
    {

    }

    public void SignIn(Action<bool> action)
    {
        // Offline, no attempt is made and nothing is saved; the caller gets false at once.
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            Social.localUser.Authenticate((is_success) =>
            {
                if (is_success)
                {
                    UnitySingleton<AppManager>.Instance.UserSystem.isGpgsSingInNo = true;
                }
                else
                {
                    UnitySingleton<AppManager>.Instance.UserSystem.isGpgsSingInNo = true;
                }
                // The flag is saved after either outcome, before the caller is notified.
                UnitySingleton<AppManager>.Instance.UserSystemSave();
                action(is_success);
            });
        }
        else
        {
            action(false);
        }
    }

    public void ShowLeaderBoard()
    {
        if (!IsLogin)
        {
            // After a successful sign-in the recursive call finds IsLogin true and opens the UI;
            // on failure nothing is shown.
            SignIn((value) =>
            {
                if (value == true)
                    ShowLeaderBoard();
            });
            return;
        }

        Social.ShowLeaderboardUI();

        _clickLeaderBoard = true;
    }

    public void ShowAchivement()
    {
        if (!IsLogin)
        {
            SignIn((value) =>
            {
                if (value == true)
                    ShowAchivement();
            });
            return;
        }

        Social.ShowAchievementsUI();
    }

    public void ReportScore(long score, string leaderBoardId)
    {
        // Reports are not queued, and the result of a sent report is ignored.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            return;
        }

        if (IsLogin)
        {
            Social.ReportScore(score, leaderBoardId, (success) =>
            {
            });
        }
    }

    /// <summary>
    /// 구글플레이 업적 달성 체크
    /// </summary>
    /// <param name="achieveId">업적 아이디</param>
    /// <param name="step">증가 단계</param>
    public void IncrementAchievement(String achieveId, int step, Action<bool> action)
    {
        // Adds step to an incremental achievement; when logged out, action is not called at all.
        if(IsLogin)
            PlayGamesPlatform.Instance.IncrementAchievement(achieveId, step, action);
    }

    public void UnlockAchievement(int id, double step, Action<bool> action)
    {
    }

    public void UnlockAchievement(int id, Action<bool> action)
    {
    }

    public void IncrementAchievement(int id, double progress, Action<bool> action)
    {
    }
}
