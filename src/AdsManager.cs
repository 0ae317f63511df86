/*
 * Wraps Google Mobile Ads for the game: initializes the SDK, keeps one rewarded video and one
 * interstitial loading, and shows a medium-rectangle banner at a requested screen position. A
 * rewarded show goes through two coroutines: ShowAds starts AdsComplete, which waits on
 * _isAdWaitCoroutinComplete; the SDK's closed event starts WaitCompleteAdsProc, which gives the
 * separate rewarded event up to about a second to arrive before releasing AdsComplete. AdsComplete
 * then reports _isRewarded to the caller's callback, updates missions and loads the next video.
 * Interstitials are throttled by a configured delay unless forced. AdsManagerInit must run before
 * rewarded or interstitial calls.
 */
using DG.Tweening;
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using GoogleMobileAds.Api;
using GoogleMobileAds;
using GoogleMobileAds.Api.Mediation.AppLovin;

public class AdsManager : UnitySingleton<AdsManager>
{
    bool _isInit = false;
    /// <summary>
    /// Callback given to ShowAds; called once with the reward result, then cleared.
    /// </summary>
    Action<bool> _action = null;
    /// <summary>
    /// Set only by the rewarded event; read by WaitCompleteAdsProc and AdsComplete, and reset
    /// before and after each show.
    /// </summary>
    bool _isRewarded = false;

    public bool _isFullBannerShow { get; private set; }
    bool _isBannerLoaded = false;
    bool _isBannerInit = false;
    bool _callPosManager = false; //배너 사이즈 조회 함수가 호출됐는지 여부
    bool _isBannerShowingNow = false; //배너 광고가 현재 화면에 켜져있는지 여부
    IEnumerator _delayLoadBanner = null;    //광고 로딩을 무한히 기다리지 않기 위해서 일정 시간 지나면 건너 뛸 수 있도록 설정
    /// <summary>
    /// Time.time of the last interstitial shown, or of init, used for the throttle in
    /// ShowFullBanner.
    /// </summary>
    float _lastFullBannerTime;
    public bool _isAdShow { get; set; } //광고가 켜져 있는 상황을 대비
    public bool _isBannerOn { get; private set; }

    string _appId = "";
    string _fullBannerId = "";
    string _rewardId = "";
    string _bannerId = "";
    BannerView _bannerView;
    InterstitialAd _interstitial;
    RewardBasedVideoAd _rewardBasedVideo;
    /// <summary>
    /// Called every time a rewarded video finishes loading.
    /// </summary>
    Action _uiresultAdReadyAction;

    /// <summary>
    /// Vector3.zero means center the banner; any other value supplies the screen y, in pixels from
    /// the bottom, that the banner is placed against.
    /// </summary>
    Vector3 _bannerScreenPos = Vector3.zero;
    IEnumerator _bannerOnProc = null;

    #region init
    protected override void Init()
    {

    }
    /// <summary>
    /// Guarded by _isInit, so repeat calls do nothing and handlers are never subscribed twice.
    /// </summary>
    public void AdsManagerInit()
    {
        if (_isInit)
        {
            return;
        }

        // Inside the completion callback, adapter consent is set, handlers are attached to the
        // shared rewarded-video instance, and both ad types start loading.
        MobileAds.Initialize(initStatus =>
        {
            AdapterStatus status;

            // Adapters are looked up by class name; consent is set only when the state is Ready.
            status = initStatus.getAdapterStatusForClassName("com.google.ads.mediation.applovin.AppLovinMediationAdapter");
            switch (status.InitializationState)
            {
                case AdapterState.NotReady:
                    break;
                case AdapterState.Ready:
                    AppLovin.SetHasUserConsent(true);
                    break;
            }

            status = initStatus.getAdapterStatusForClassName("com.google.ads.mediation.facebook.FacebookMediationAdapter");
            switch (status.InitializationState)
            {
                case AdapterState.NotReady:
                    break;
                case AdapterState.Ready:
                    AppLovin.SetHasUserConsent(true);
                    break;
            }

            _rewardBasedVideo = RewardBasedVideoAd.Instance;

            _rewardBasedVideo.OnAdLoaded += HandleRewardBasedVideoLoaded;
            _rewardBasedVideo.OnAdFailedToLoad += HandleRewardBasedVideoFailedToLoad;
            _rewardBasedVideo.OnAdOpening += HandleRewardBasedVideoOpened;
            _rewardBasedVideo.OnAdStarted += HandleRewardBasedVideoStarted;
            _rewardBasedVideo.OnAdRewarded += HandleRewardBasedVideoRewarded;
            _rewardBasedVideo.OnAdClosed += HandleRewardBasedVideoClosed;
            _rewardBasedVideo.OnAdLeavingApplication += HandleRewardBasedVideoLeftApplication;

            RequestRewardViedo();

            RequesFullBanner();
        });
        _lastFullBannerTime = Time.time;

        _appId = "YOUR_ADMOB_APP_ID";

        _rewardId = "YOUR_REWARDED_AD_UNIT_ID";

        _fullBannerId = "YOUR_INTERSTITIAL_AD_UNIT_ID";

        _bannerId = "YOUR_BANNER_AD_UNIT_ID";

        _isInit = true;
    }

    public void SetUiresultAdCallback(Action action)
    {
        _uiresultAdReadyAction = action;
    }
    #endregion

    #region Banner Call Back Event
    //  배너용
    public void HandleOnBannerAdLoaded(object sender, EventArgs args)
    {
        // Positions the banner once loaded. x centers a MediumRectangle (300 dp wide) in dp: a
        // 1080 px wide screen at density 3 is 360 dp, giving (360 - 300) / 2 = 30. y turns the
        // bottom-origin pixel position into a top-origin dp offset below the top inset: height
        // 1920, pos.y 600, top 60 gives (1920 - 600 - 60) / 3 = 420.
        if (_bannerScreenPos != Vector3.zero)
        {
            if (UIPopupBase.PopupCount == 0)
            {
                _bannerView.Hide();
            }

            if (UIPopupBase.GetPopupTagName("ui_popup_pause") == null)
            {
                _bannerView.Hide();
            }

            int top = UnitySingleton<NativeManager>.Instance.TopHeight;
            float density = DisplayMetricsAndroid.Density;
            int x = (int)((Screen.width / density - AdSize.MediumRectangle.Width) / 2);
            int y = (int)((Screen.height - _bannerScreenPos.y - top) / density);

            _bannerView.SetPosition(x, y);
        }
        else
        {
            // Without a requested position, the banner is hidden unless the new-game background is
            // on and no popup is open, and is centered.
            if (!UnitySingleton<BotUI>.Instance.IsNewGameBgOn)
            {
                _bannerView.Hide();
            }
            if (UIPopupBase.PopupCount > 0)
            {
                _bannerView.Hide();
            }
            _bannerView.SetPosition(AdPosition.Center);
        }
    }

    /// <summary>
    /// The view is dropped so the next OpenBanner builds and loads a fresh one through
    /// RequestBanner.
    /// </summary>
    public void HandleOnBannerAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        _bannerView.Destroy();
        _bannerView = null;
    }

    public void HandleBannerOnAdOpened(object sender, EventArgs args)
    {
    }

    public void HandleBannerOnAdClosed(object sender, EventArgs args)
    {

    }

    public void HandleOnBannerAdLeavingApplication(object sender, EventArgs args)
    {
    }

    /// <summary>
    /// Does nothing for players with the no-ads item. The view is created at (10, 10); its real
    /// position is set in HandleOnBannerAdLoaded.
    /// </summary>
    public void RequestBanner()
    {
        if (!UnitySingleton<AppManager>.Instance.UserOption.hasNoAdsItem)
        {
            _isBannerLoaded = false;
            int width = Screen.width / 2;
            int height = Screen.height / 2;
            _bannerView = new BannerView(_bannerId, AdSize.MediumRectangle, 10, 10);

            _bannerView.OnAdLoaded += HandleOnBannerAdLoaded;
            _bannerView.OnAdFailedToLoad += HandleOnBannerAdFailedToLoad;
            _bannerView.OnAdOpening += HandleBannerOnAdOpened;
            _bannerView.OnAdClosed += HandleBannerOnAdClosed;
            _bannerView.OnAdLeavingApplication += HandleOnBannerAdLeavingApplication;

            AdRequest request = new AdRequest.Builder().Build();

            _bannerView.LoadAd(request);
        }
    }

    /// <summary>
    /// Waits until _isBannerOn turns false, then hides the banner.
    /// </summary>
    IEnumerator BannerOffProc()
    {
        while (_isBannerOn)
        {
            yield return null;
        }
        _bannerView.Hide();
    }

    /// <summary>
    /// Shows the banner at once, then waits until _isBannerOn turns true.
    /// </summary>
    IEnumerator BannerOnProc()
    {
        _bannerView.Show();
        while (!_isBannerOn)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Stores the position first so a banner still loading is placed by the loaded handler; an
    /// existing view is repositioned with the same formula and shown right away.
    /// </summary>
    public void OpenBanner(Vector3 pos)
    {
        if (!UnitySingleton<AppManager>.Instance.UserOption.hasNoAdsItem)
        {
            _bannerScreenPos = pos;
            if (_bannerView == null)
            {
                RequestBanner();
            }
            else
            {
                if (_bannerScreenPos != Vector3.zero)
                {
                    int top = UnitySingleton<NativeManager>.Instance.TopHeight;
                    float density = DisplayMetricsAndroid.Density;
                    int x = (int)((Screen.width / density - AdSize.MediumRectangle.Width) / 2);
                    int y = (int)((Screen.height - _bannerScreenPos.y - top) / density);

                    _bannerView.SetPosition(x, y);
                }
                else
                {
                    _bannerView.SetPosition(AdPosition.Center);
                }
                _bannerView.Show();
            }
        }
    }

    public void CloseBanner()
    {
        if (_bannerView != null)
        {
            _bannerView.Hide();
        }
    }
    #endregion

    #region Reward Viedo Call Back Event
    /// <summary>
    /// Loads the next rewarded video; called at init, after a load failure and after each finished
    /// show.
    /// </summary>
    void RequestRewardViedo()
    {
        AdRequest request = new AdRequest.Builder().Build();
        _rewardBasedVideo.LoadAd(request, _rewardId);
    }


    public void HandleRewardBasedVideoLoaded(object sender, EventArgs args)
    {
        if (_uiresultAdReadyAction != null)
        {
            _uiresultAdReadyAction();
        }
    }

    /// <summary>
    /// A failed load is retried at once, with no delay.
    /// </summary>
    public void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        RequestRewardViedo();

    }

    /// <summary>
    /// Game audio is muted while the video is open and restored in the closed handler.
    /// </summary>
    public void HandleRewardBasedVideoOpened(object sender, EventArgs args)
    {
        UnitySingleton<SoundManager>.Instance.VolumeAudio = 0f;
    }

    public void HandleRewardBasedVideoStarted(object sender, EventArgs args)
    {
    }

    bool _isAdWaitCoroutinComplete = false;
    /// <summary>
    /// Restarts the reward wait on every close, so only the latest close is counted.
    /// </summary>
    public void HandleRewardBasedVideoClosed(object sender, EventArgs args)
    {
        UnitySingleton<SoundManager>.Instance.VolumeAudio = 1f;
        _isAdShow = true;

        if (_waitCompleteAdsProc != null)
        {
            StopCoroutine(_waitCompleteAdsProc);
            _waitCompleteAdsProc = null;
        }
        _waitCompleteAdsProc = WaitCompleteAdsProc();
        StartCoroutine(_waitCompleteAdsProc);
    }

    static PopupMessage _popupMessage;

    /// <summary>
    /// Only the flag is used; the reward type and amount do not change what the player gets.
    /// </summary>
    public void HandleRewardBasedVideoRewarded(object sender, GoogleMobileAds.Api.Reward args)
    {
        string type = args.Type;
        double amount = args.Amount;
        _isRewarded = true;
    }

    public void HandleRewardBasedVideoLeftApplication(object sender, EventArgs args)
    {
    }
    #endregion

    #region Play reward AD
    /// <summary>
    /// Returns false and calls the callback with false at once when there is no network; otherwise
    /// returns true and the callback fires later from AdsComplete. ShowProgress stays on until
    /// AdsComplete finishes.
    /// </summary>
    public bool ShowAds(Action<bool> action)
    {
        _action = action;
        _isRewarded = false;
        switch (Application.internetReachability)
        {
            case NetworkReachability.ReachableViaLocalAreaNetwork:
            case NetworkReachability.ReachableViaCarrierDataNetwork:
                break;
            case NetworkReachability.NotReachable:
                UIPopupBase popupNetwork = UIPopupBase.Push(UIPopupPrefab.Ok);
                popupNetwork.popupTween = UIPopupTween.Tween;
                popupNetwork.PopupTitle = UnitySingleton<DataManager>.Instance.GetGameText("notice");
                popupNetwork.PopupText = UnitySingleton<DataManager>.Instance.GetGameText("checkinternet");
                popupNetwork.onPopupMessage = (popupBase) =>
                {
                    UIPopupBase.Pop(popupBase);
                };
                _action(false);
                _action = null;
                return false;
            default:
                break;
        }

        _isAdShow = true;

        // AD 노출후 여러 보상 루틴을 수행
        if (_adsCompleteProc != null)
        {
            StopCoroutine(_adsCompleteProc);
            _adsCompleteProc = null;
        }
        // Cleared before the coroutine starts so it waits for this show's close, not an earlier
        // one.
        _isAdWaitCoroutinComplete = false;
        _adsCompleteProc = AdsComplete();
        StartCoroutine(_adsCompleteProc);

        UnitySingleton<AppManager>.Instance.ShowProgress = true;
        _rewardBasedVideo.Show();
        return true;
    }

    IEnumerator _adsCompleteProc = null;
    /// <summary>
    /// Runs once per ShowAds: waits for the close wait to finish, saves the mission count only on
    /// reward, hands the result to the callback, and loads the next video.
    /// </summary>
    IEnumerator AdsComplete()
    {
        while (!_isAdWaitCoroutinComplete)
        {
            yield return null;
        }
        if (_isRewarded)
        {
            UnitySingleton<AppManager>.Instance.UserMission.UpdateCount(3, 1);
            UnitySingleton<AppManager>.Instance.UserInfoSave();
        }
        if (_action != null)
        {
            _action(_isRewarded);
            _action = null;
        }
        _isRewarded = false;
        UnitySingleton<AppManager>.Instance.ShowProgress = false;

        // Saves only when the daily mission update returns true.
        if (UnitySingleton<AppManager>.Instance.UserDailyMission.UpdateDailyMission2(1))
        {
            UnitySingleton<AppManager>.Instance.UserInfoSave();
        }

        RequestRewardViedo();
        _adsCompleteProc = null;
    }

    IEnumerator _waitCompleteAdsProc = null;
    /// <summary>
    /// Ends as soon as the reward flag is set, or once more than one second of unscaled time has
    /// passed, so it also runs when timeScale is 0. Example: a reward arriving 0.3 s after close
    /// ends it then; no reward ends it after just over 1 s with _isRewarded still false.
    /// </summary>
    IEnumerator WaitCompleteAdsProc()
    {
        float fs = 0;
        while (!_isRewarded && fs <= 1)
        {
            fs += Time.unscaledDeltaTime;
            yield return null;
        }
        _waitCompleteAdsProc = null;
        _isAdWaitCoroutinComplete = true;
    }

    /// <summary>
    /// False until the SDK init callback has assigned the rewarded-video instance.
    /// </summary>
    public bool GetAdReady()
    {
        if (_rewardBasedVideo == null)
        {
            return false;
        }
        return _rewardBasedVideo.IsLoaded();
    }

    #endregion

    #region Play Full Banner
    /// <summary>
    /// Returns whether an interstitial was shown. Checks in order: no instance starts a load; the
    /// no-ads item blocks; the delay blocks unless forced; a loaded ad is shown, otherwise a new
    /// load starts. Example: delay 60, last show at 100, now 130 gives 30 &lt; 60, so nothing is
    /// shown.
    /// </summary>
    public bool ShowFullBanner(bool isForced = false)
    {
        if (_interstitial == null)
        {
            RequesFullBanner();
            return false;
        }

        if (UnitySingleton<AppManager>.Instance.UserOption.hasNoAdsItem)
            return false;

        if (!isForced && Time.time - _lastFullBannerTime < UnitySingleton<FirebaseDatabaseManager>.Instance._fullBannerDelay)
        {
            return false;
        }

        if (_interstitial.IsLoaded())
        {
            _isFullBannerShow = true;
            _isAdShow = true;
            _lastFullBannerTime = Time.time;
            _interstitial.Show();
            return true;
        }
        else
        {
            RequesFullBanner();
            return false;
        }
    }

    public void HandleOnAdLoaded(object sender, EventArgs args)
    {
    }

    public void HandleOnAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        RequesFullBanner();

    }

    public void HandleOnAdOpened(object sender, EventArgs args)
    {
        UnitySingleton<SoundManager>.Instance.VolumeAudio = 0f;
    }

    /// <summary>
    /// The next interstitial is requested as soon as the current one closes.
    /// </summary>
    public void HandleOnAdClosed(object sender, EventArgs args)
    {
        _isFullBannerShow = false;
        UnitySingleton<SoundManager>.Instance.VolumeAudio = 1f;
        RequesFullBanner();
    }

    public void HandleOnAdLeavingApplication(object sender, EventArgs args)
    {
    }

    /// <summary>
    /// Destroys any previous interstitial before creating and loading a new one, so only one
    /// instance is held.
    /// </summary>
    public void RequesFullBanner()
    {
        if (_interstitial != null)
        {
            _interstitial.Destroy();
        }

        _interstitial = new InterstitialAd(_fullBannerId);

        // Called when an ad request has successfully loaded.
        _interstitial.OnAdLoaded += HandleOnAdLoaded;
        // Called when an ad request failed to load.
        _interstitial.OnAdFailedToLoad += HandleOnAdFailedToLoad;
        // Called when an ad is shown.
        _interstitial.OnAdOpening += HandleOnAdOpened;
        // Called when the ad is closed.
        _interstitial.OnAdClosed += HandleOnAdClosed;
        // Called when the ad click triggered an exit from the app.
        _interstitial.OnAdLeavingApplication += HandleOnAdLeavingApplication;

        AdRequest request = new AdRequest.Builder().Build();
        _interstitial.LoadAd(request);
    }
    #endregion

    #region Banner Checker
    /// <summary>
    /// Sets _isBannerInit on both paths, so it acts only on its first call.
    /// </summary>
    public void BannerInit()
    {
        if (_isBannerInit)
        {
            return;
        }

        if (UnitySingleton<AppManager>.Instance.UserOption.hasNoAdsItem)
        {
            _isBannerInit = true;
            return;
        }

        _isBannerInit = true;
    }

    /// <summary>
    /// Marks the banner as showing only after a size query was made, when it is not yet showing and
    /// the player has no no-ads item; it also cancels the delay coroutine.
    /// </summary>
    void BannerAdLoadedEvent()
    {
        if (_callPosManager && _isBannerShowingNow == false && !UnitySingleton<AppManager>.Instance.UserOption.hasNoAdsItem)
        {
            _isBannerShowingNow = true;
        }

        if (_delayLoadBanner != null)
        {
            StopCoroutine(_delayLoadBanner);
            _delayLoadBanner = null;
        }
    }

    void BannerAdClickedEvent()
    {
    }

    void BannerAdScreenPresentedEvent()
    {
    }

    void BannerAdScreenDismissedEvent()
    {
    }

    void BannerAdLeftApplicationEvent()
    {
    }


    private void _bannerView_OnAdOpening(object sender, EventArgs e)
    {
        _isBannerShowingNow = true;
    }

    /// <summary>
    /// Ends after 30 seconds of accumulated Time.deltaTime; BannerAdLoadedEvent stops it early.
    /// </summary>
    IEnumerator DelayLoadBanner()
    {
        float fs = 0f;
        while (fs < 30f)
        {
            fs += Time.deltaTime;
            yield return null;
        }
    }
    #endregion
}
