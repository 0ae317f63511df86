/*
 * Runs a balloon that periodically crosses the top of the screen and offers a rewarded ad when
 * tapped. CheckTime is fed frame time and calls Play once the first-appearance or repeat interval
 * has passed, up to a per-session count. Play checks that an ad is ready and that the game is
 * neither cleared nor in tutorial, then starts the PlayBalloon coroutine: walk to the middle,
 * pause, walk off, then Stop. A tap sets _isAdsBalloonComplete, which freezes both the coroutine
 * timers and the animator until a popup closes. Init must run before anything else, and
 * RefreshCheckTime before CheckTime, so the limits are loaded.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using System;

public class AdsBalloon : MonoBehaviour
{
    /// <summary>
    /// Cast to int and written to the Animator's "State" integer, so Idle is 0, Walk is 1 and Jump
    /// is 2.
    /// </summary>
    public enum AniState
    {
        Idle,
        Walk,
        Jump
    }

    /// <summary>
    /// True from a tap until the confirm or reward popup is resolved; while set, every wait loop in
    /// PlayBalloon stops advancing.
    /// </summary>
    public bool _isAdsBalloonComplete { get; private set; }

    int _temp = 0;
    bool _elefhant = false;
    Transform _transform;
    Transform _balloonTr;
    Animator _ani;
    IEnumerator _playBalloonProc = null;
    float _fs;
    bool _isBalloonShow;
    bool _isWalk;
    AniState _aniState;
    Vector3 _startPos;
    Vector3 _midPos;
    Vector3 _endPos;
    float _firstTime;
    float _limitTime;
    int _balloonLimitCount;
    int _ballonAppearCount;
    IngameUIController _ingameUIController;

    List<bool> _appleList = new List<bool>();
    Dictionary<string, bool> _appleDic = new Dictionary<string, bool>();
    UI2DSprite[] _sprites;
    int _depth;

    /// <summary>
    /// The setter shifts every child sprite's depth by the change rather than assigning it, so
    /// their relative order is kept. Example: _depth 0 set to 500 turns sprite depths 2 and 5 into
    /// 502 and 505. _sprites must already be filled by Init.
    /// </summary>
    public int DepthSprites
    {
        get { return _depth; }
        set
        {
            int delta = value - _depth;
            _depth = value;
            for (int i = 0; i < _sprites.Length; ++i)
            {
                _sprites[i].depth += delta;
            }
        }
    }

    /// <summary>
    /// Caches the transform, UI controller, balloon child and animator that later methods use
    /// without null checks, and hides the balloon.
    /// </summary>
    public void Init()
    {
        _transform = transform;

        // Looks up the controller by scene path; if that object is absent, GetComponent is called
        // on null and throws.
        _ingameUIController = GameObject.Find("UI Root/IngameUI").GetComponent<IngameUIController>();

        _balloonTr = _transform.Find("Balloon");
        _ani = _balloonTr.GetComponent<Animator>();

        _balloonTr.position = _startPos;

        SetAniState(AniState.Idle);
        _balloonTr.gameObject.SetActive(false);

        _fs = 0f;

        _sprites = _balloonTr.GetComponentsInChildren<UI2DSprite>();
        // _depth starts at 0, so this adds 500 to each sprite's existing depth.
        DepthSprites = 500;
    }

    public void SetAniState(AniState state)
    {
        _aniState = state;
        _ani.SetInteger("State", (int)_aniState);
    }

    public void RefreshCheckTime()
    {
        // Unlock max ID minus one, capped at 2, indexes the per-chapter interval table; e.g. max
        // ID 5 gives 4, which is capped to 2. Only the upper end is clamped.
        int chapterID = UnitySingleton<DataManager>.Instance.GetCookStoreUnlockMaxID() - 1;
        chapterID = Mathf.Min(chapterID, 2);

        _limitTime = UnitySingleton<FirebaseDatabaseManager>.Instance._balloonAppearTime[chapterID];
        _firstTime = UnitySingleton<FirebaseDatabaseManager>.Instance._balloonFirstAppearTime;

        _balloonLimitCount = UnitySingleton<FirebaseDatabaseManager>.Instance._balloonCount;
    }

    /// <summary>
    /// Accumulates only while no balloon is showing and the count is below the limit. The first
    /// appearance waits _firstTime, later ones _limitTime; e.g. first 30 and limit 60 show it at 30
    /// s, then 60 s after the previous balloon has left, since Stop zeroes _fs.
    /// </summary>
    public void CheckTime(float deltaTime)
    {
        if (!_isBalloonShow)
        {
            if (_ballonAppearCount >= _balloonLimitCount)
            {
                return;
            }

            _fs += deltaTime;

            if (_ballonAppearCount == 0)
            {
                if (_fs >= _firstTime)
                {
                    // The timer is reset before Play, so if Play declines (no ad ready, game
                    // cleared, tutorial) the count is not raised and the next attempt comes a full
                    // interval later.
                    _fs = 0f;
                    Play(10f);
                }
            }
            else if (_fs >= _limitTime)
            {
                _fs = 0f;
                Play(10f);
            }
        }
    }
    /// <summary>
    /// Resetting the counter lets balloons appear again up to _balloonLimitCount.
    /// </summary>
    public void InitAdsCount()
    {
        _ballonAppearCount = 0;
    }

    public void IsSoundPlay(bool value)
    {

    }

    void Play(float time)
    {
        if(!UnitySingleton<AdsManager>.Instance.GetAdReady())
        {
            return;
        }
        if (UnitySingleton<CardManager>.Instance._gameClear)
        {
            return;
        }
        if (UnitySingleton<CardManager>.Instance._tutorialManager._isTutorialOn)
        {
            return;
        }
        // The counter rises only when a balloon really starts, not when a guard above returns.
        _ballonAppearCount++;
        _isBalloonShow = true;
        // The enumerator is kept so Stop can halt this exact coroutine.
        _playBalloonProc = PlayBalloon();
        StartCoroutine(_playBalloonProc);
    }

    /// <summary>
    /// Ends a balloon run at any point: restores the tower block-out, halts the coroutine, hides
    /// the balloon and re-arms the timer. Each step is guarded, so it also works when nothing is
    /// playing.
    /// </summary>
    public void Stop()
    {
        UICookingTower.Instance.SetTowerBlockOut(false, false, 0.25f);

        if (_playBalloonProc != null)
        {
            StopCoroutine(_playBalloonProc);
            _playBalloonProc = null;
        }
        if (_balloonTr.gameObject.activeSelf)
        {
            SetAniState(AniState.Idle);
            _balloonTr.gameObject.SetActive(false);
        }
        _isBalloonShow = false;
        _fs = 0f;
    }

    /// <summary>
    /// Start and end points are taken from the UI camera at launch, 0.1 units beyond the left and
    /// right screen edges, so the balloon enters and leaves off screen; all three points share one
    /// y just above NewUITopPosTransform.
    /// </summary>
    IEnumerator PlayBalloon()
    {
        float startX = _ingameUIController._uiCamera.ScreenToWorldPoint(Vector3.zero).x - 0.1f;
        float endX = _ingameUIController._uiCamera.ScreenToWorldPoint(new Vector3(Screen.width, 0, 0)).x + 0.1f;

        _startPos = new Vector3(startX, UnitySingleton<CardManager>.Instance.NewUITopPosTransform.position.y + 0.0002f, 0f);
        _midPos = new Vector3(0, UnitySingleton<CardManager>.Instance.NewUITopPosTransform.position.y + 0.0002f, 0f);
        _endPos = new Vector3(endX, UnitySingleton<CardManager>.Instance.NewUITopPosTransform.position.y + 0.0002f, 0f);

        float fs = 0f;
        // The configured stay time is split: each walking leg gets a quarter as moveTime and the
        // pause at the middle gets half.
        float moveTime = UnitySingleton<FirebaseDatabaseManager>.Instance._balloonStayTime * 0.25f;
        float delayTime = UnitySingleton<FirebaseDatabaseManager>.Instance._balloonStayTime * 0.5f;


        // Lerp progress per second is 0.4 / moveTime, so each leg takes moveTime / 0.4 seconds.
        // Example: stay time 8 gives moveTime 2, speed 0.2, a 5 second leg and a 4 second pause.
        float speed = (1f / moveTime) * 0.4f;

        _balloonTr.position = _startPos;
        _balloonTr.gameObject.SetActive(true);
        SetAniState(AniState.Walk);

        UICookingTower.Instance.SetTowerBlockOut(true, false, 0.25f);

        while (fs < 1f)
        {
            // Progress is frozen while a tap popup is open, but the loop still yields each frame
            // and keeps applying the position.
            if (!_isAdsBalloonComplete)
            {
                fs += Time.deltaTime * speed;
            }
            _balloonTr.position = Vector3.Lerp(_startPos, _midPos, fs);
            yield return null;
        }
        // Snaps exactly to the midpoint, since fs can overshoot 1 on the last frame.
        _balloonTr.position = _midPos;
        SetAniState(AniState.Jump);
        fs = 0f;

        while (fs < delayTime)
        {
            if (!_isAdsBalloonComplete)
            {
                fs += Time.deltaTime;
            }
            yield return null;
        }
        SetAniState(AniState.Walk);
        fs = 0f;
        // A further 0.8 seconds in the Walk animation at the midpoint before the exit leg starts.
        while (fs < 0.8f)
        {
            if (!_isAdsBalloonComplete)
            {
                fs += Time.deltaTime;
            }
            yield return null;
        }

        fs = 0f;
        while (fs < 1f)
        {
            if (!_isAdsBalloonComplete)
            {
                fs += Time.deltaTime * speed;
            }
            _balloonTr.position = Vector3.Lerp(_midPos, _endPos, fs);
            yield return null;
        }
        _balloonTr.position = _endPos;

        // Cleared before Stop so Stop does not call StopCoroutine on the coroutine that is running
        // it.
        _playBalloonProc = null;
        Stop();
    }

    /// <summary>
    /// Freezes the balloon first. Without the ad-skip option it asks for confirmation: OK stops the
    /// balloon and plays a rewarded ad whose result goes to AdsComplete, Cancel unfreezes it. With
    /// the option, the mission counters that AdsManager would update after a real ad are updated
    /// here and the reward is granted at once.
    /// </summary>
    public void OnClickBalloon()
    {
        SetIsAdsBalloonComplete(true);

        if (!UnitySingleton<AppManager>.Instance.UserOption.hasAdsSkip)
        {
            UIPopupBase popupNotice = UIPopupBase.Push(UIPopupPrefab.OkCancel);
            popupNotice.popupTween = UIPopupTween.Tween;
            popupNotice.PopupTitle = UnitySingleton<DataManager>.Instance.GetGameText("notice");
            popupNotice.PopupText = UnitySingleton<DataManager>.Instance.GetGameText("adscat");
            popupNotice.onPopupMessage = (popupBase) =>
            {
                if (popupBase.popupParam.msg == UIPopupMsg.Ok)
                {
                    Stop();

                    UnitySingleton<AdsManager>.Instance.ShowAds(AdsComplete);
                }
                else if (popupBase.popupParam.msg == UIPopupMsg.Cancel)
                {
                    SetIsAdsBalloonComplete(false);
                }
                UIPopupBase.Pop(popupBase);
            };
        }
        else
        {
            UnitySingleton<AppManager>.Instance.UserMission.UpdateCount(3, 1);
            UnitySingleton<AppManager>.Instance.UserDailyMission.UpdateDailyMission2(1);

            Stop();
            AdsComplete(true);
        }
    }

    /// <summary>
    /// value is the reward result from AdsManager.ShowAds, or true on the skip path; false just
    /// unfreezes the balloon.
    /// </summary>
    void AdsComplete(bool value)
    {
        if (value)
        {
            if (!UnitySingleton<AppManager>.Instance.UserOption.hasAdsSkip)
            {
                // The analytics event is sent only when a real ad was watched, not on the skip
                // path.
                UnitySingleton<AppsFlyerManager>.Instance.SendEvent(APPSFLYER_EVENT.ADS_BEAR);
            }

            UnitySingleton<AppManager>.Instance.UserDailyMission.UpdateDailyMission4(0, 0, 0, 1);
            var popup = (UIPopupBonusItem)UIPopupBase.Push("ui_popup_bonusitem");
            popup.IsKeyBackUsed = false;

            CRecieveItem item = new CRecieveItem();
            // Random.Range with ints excludes the upper bound, so 0 to 2 is cast to ITEM_KIND, and
            // 1 to 3 gives 1 or 2 hints or undos; a shuffle is always 1.
            switch ((ITEM_KIND)UnityEngine.Random.Range(0, 3))
            {
                case ITEM_KIND.HINT:
                    item.SetHint(UnityEngine.Random.Range(1, 3));
                    break;
                case ITEM_KIND.UNDO:
                    item.SetUndo(UnityEngine.Random.Range(1, 3));
                    break;
                case ITEM_KIND.SHUFFLE:
                    item.SetShuffle(1);
                    break;
            }

            popup.Init(item);
            // Any button unfreezes the balloon; items are granted only for a Custom message with
            // param 1, and OK grants nothing here.
            popup.onPopupMessage = (popupBase) =>
            {
                SetIsAdsBalloonComplete(false);

                UIPopupBase.Pop(popupBase);
                if (popupBase.popupParam.msg == UIPopupMsg.Ok)
                {

                }
                else if (popupBase.popupParam.msg == UIPopupMsg.Custom)
                {
                    int currIcon = 0;
                    switch (popupBase.popupParam.param)
                    {
                        case 1:
                            if (item._hint > 0)
                            {
                                currIcon = UnitySingleton<AppManager>.Instance.UserItem.hint;
                                UnitySingleton<AppManager>.Instance.SetHintItem(item._hint);
                                UnitySingleton<BotUI>.Instance.SetHint();
                                UnitySingleton<BotUI>.Instance.PlayIconAni(ITEM_KIND.HINT);
                            }
                            if (item._undo > 0)
                            {
                                currIcon = UnitySingleton<AppManager>.Instance.UserItem.undo;
                                UnitySingleton<AppManager>.Instance.SetUndoItem(item._undo);
                                UnitySingleton<BotUI>.Instance.SetUndo();
                                UnitySingleton<BotUI>.Instance.PlayIconAni(ITEM_KIND.UNDO);
                            }
                            if (item._shuffle > 0)
                            {
                                currIcon = UnitySingleton<AppManager>.Instance.UserItem.shuffle;
                                UnitySingleton<AppManager>.Instance.SetShuffleItem(item._shuffle);
                                UnitySingleton<BotUI>.Instance.SetShuffle();
                                UnitySingleton<BotUI>.Instance.PlayIconAni(ITEM_KIND.SHUFFLE);
                            }
                            // A single save covers whichever item counts were changed above.
                            UnitySingleton<AppManager>.Instance.UserInfoSave();

                            item.Init();
                            break;
                    }
                }
                else
                {

                }
            };
        }
        else
        {
            SetIsAdsBalloonComplete(false);
        }
    }

    /// <summary>
    /// Keeps the animator in step with the freeze flag: speed 0 while a popup is open, 1 otherwise.
    /// </summary>
    void SetIsAdsBalloonComplete(bool value)
    {
        _isAdsBalloonComplete = value;
        if (value)
        {
            _ani.speed = 0f;
        }
        else
        {
            _ani.speed = 1f;
        }
    }
}
