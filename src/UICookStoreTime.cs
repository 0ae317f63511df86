/*
 * Runs a timed star reward for one cook store and its on-screen button. After SetCookStoreData,
 * RefreshUI asks CurrentRewardStarCount whether the reward is unavailable, counting down or ready,
 * then shows the timer or the coin sprite to match. While waiting, a coroutine updates the gauge
 * once a second and refreshes the UI when time is up. A click while waiting fades in the remaining
 * time. A click when ready grants the stars through SetUserTimeRewardProc, which restarts the
 * countdown from now, then plays the collect animation. CurrentRewardStarCount fills
 * clearStoreTime and rewardCompleteTime, which the other methods read.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class UICookStoreTime : MonoBehaviour
{
    /// <summary>
    /// None hides everything, Waiting shows the timer and Complete shows the coin. GetCoin is held
    /// during the collect animation, and OnClick ignores it, so a reward cannot be collected twice.
    /// </summary>
    public enum StoreTimeState
    {
        None,
        Waiting,
        Complete,
        GetCoin,
    }

    public Transform transCache { get; private set; }
    private UISprite ui_coin_set;
    private UISprite ui_time_set;
    private UISprite ui_gage;
    private UILabel ui_time_diff;
    private UILabel ui_count;
    private BoxCollider2D ui_collider;

    private StoreTimeState state;

    private ExportCookStore cookStoreData;
    /// <summary>
    /// Start of the countdown, and the moment it ends (start plus retime minutes). Both are set
    /// only in CurrentRewardStarCount.
    /// </summary>
    private DateTime clearStoreTime;
    private DateTime rewardCompleteTime;

    /// <summary>
    /// Kept so RefreshUI can stop a running gauge routine before it starts a new one, which keeps
    /// it to one at a time.
    /// </summary>
    private Coroutine timeGageRoutine;

    /// <summary>
    /// Each child path must exist. Otherwise Find returns null and the GetComponent call throws.
    /// </summary>
    void Awake()
    {
        transCache = this.transform;
        ui_coin_set = transCache.Find("ui_coin_set").GetComponent<UISprite>();
        ui_time_set = transCache.Find("ui_time_set").GetComponent<UISprite>();
        ui_gage     = transCache.Find("ui_time_set/ui_gage").GetComponent<UISprite>();
        ui_time_diff= transCache.Find("ui_time_set/ui_time_diff").GetComponent<UILabel>();
        ui_count    = transCache.Find("ui_count").GetComponent<UILabel>();
        ui_collider = transCache.GetComponent<BoxCollider2D>();
    }

	void Start()
    {
        RefreshUI();
	}

    public void SetCookStoreData(ExportCookStore data)
    {
        cookStoreData = data;
    }

    /// <summary>
    /// Returns the stars granted. It returns 0 when the state is not Complete or the time has not
    /// passed. Passing false for is_save grants the stars without writing user data.
    /// </summary>
    public int SetUserTimeRewardProc(bool is_save = true)
    {
        int star_count = 0;
        if (state != StoreTimeState.Complete)
        {
            return star_count;
        }

        AppManager instance = UnitySingleton<AppManager>.Instance;
        DateTime now = instance.NowUTC;
        // Checks the clock again because state was set at the last refresh and may be stale.
        if (rewardCompleteTime.Ticks > now.Ticks)
        {
            return star_count;
        }

        star_count = cookStoreData.restar;
        instance.SetStarAdd(star_count, true);
        // Storing now as the new clear time starts the next countdown.
        instance.UserCook.SetClearStoreTime(cookStoreData.sid, now.Ticks);
        instance.UserDailyMission.UpdateDailyMission3(1, 0, 0, 0, 0, 0, 0, 0, 0);
        if (is_save)
        {
            instance.UserInfoSave();
        }

        return star_count;
    }

    /// <summary>
    /// Returns -1 when there is no timed reward (no data, store not clear, retime or restar not
    /// positive, or no user data). It returns 0 while counting down and restar once ready. Example:
    /// cleared at 10:00 with retime 90, so complete at 11:30. At 11:00 it returns 0, and at 11:30
    /// it returns restar.
    /// </summary>
    public int CurrentRewardStarCount()
    {
        int result = -1;
        if (cookStoreData == null || (cookStoreData.IsClear == false)
            ||  cookStoreData.retime <= 0 || cookStoreData.restar <= 0)
        {
            return result;
        }

        AppManager instance = UnitySingleton<AppManager>.Instance;
        UserCookData user_data = instance.UserCook;
        if (user_data == null)
        {
            return result;
        }

        DateTime now = instance.NowUTC;
        long clear_time = user_data.GetClearStoreTime(cookStoreData.sid);
        if (clear_time > 0)
        {
            clearStoreTime = new DateTime(clear_time, DateTimeKind.Utc);
        }
        else
        {
            // The first check for a store with no saved clear time starts its countdown now.
            clearStoreTime = now;
            user_data.SetClearStoreTime(cookStoreData.sid, clearStoreTime.Ticks);
        }

        rewardCompleteTime = clearStoreTime.AddMinutes(cookStoreData.retime);
        if (rewardCompleteTime.Ticks <= now.Ticks)
        {
            result = cookStoreData.restar;
        }
        else
        {
            result = 0;
        }

        return result;
    }

    public void RefreshUI()
    {
        // Stops the old gauge routine so a refresh never leaves two running.
        if (timeGageRoutine != null)
        {
            StopCoroutine(timeGageRoutine);
        }

        UICookingTower cooking_tower = UICookingTower.Instance;
        if (cooking_tower != null && cooking_tower.IsGamePlay)
        {
            state = StoreTimeState.None;
            ui_coin_set.gameObject.SetActive(false);
            ui_time_set.gameObject.SetActive(false);
            ui_count.gameObject.SetActive(false);
            ui_collider.enabled = false;
            return;
        }
        
        int reward_count = CurrentRewardStarCount();
        if (reward_count < 0)
        {
            state = StoreTimeState.None;
            ui_coin_set.gameObject.SetActive(false);
            ui_time_set.gameObject.SetActive(false);
            ui_count.gameObject.SetActive(false);
            ui_collider.enabled = false;
            return;
        }
        else if (reward_count > 0)
        {
            state = StoreTimeState.Complete;
            ui_coin_set.gameObject.SetActive(true);
            ui_time_set.gameObject.SetActive(false);
            ui_count.gameObject.SetActive(false);
            ui_collider.enabled = true;
        }
        else
        {
            state = StoreTimeState.Waiting;
            ui_coin_set.gameObject.SetActive(false);
            ui_time_set.gameObject.SetActive(true);
            ui_count.gameObject.SetActive(false);
            ui_collider.enabled = true;

            // Started after state becomes Waiting, because the routine exits as soon as state
            // differs.
            timeGageRoutine = StartCoroutine(SetTiemGageRoutine());
        }

        ui_time_diff.enabled = false;
        // Formats with group separators, so 1500 becomes "1,500".
        ui_count.text = string.Format("{0:#,##0}", cookStoreData.restar);
    }

    void OnClick()
    {
        if (state == StoreTimeState.Waiting)
        {
            UnitySingleton<SoundManager>.Instance.PlayButtonClick();
            AniShowTimeDiff();
        }
        else if (state == StoreTimeState.Complete)
        {
            UICookingTower cooking_tower = UICookingTower.Instance;
            // When a tower exists and touch is disabled, the collect click is dropped.
            if (cooking_tower != null && cooking_tower.IsEnableTouch == false)
            {
                return;
            }

            UnitySingleton<SoundManager>.Instance.PlayButtonClick();
            GetCoinProc();
        }
    }

    /// <summary>
    /// Loops each second while Waiting and clears the handle when it ends.
    /// </summary>
    IEnumerator SetTiemGageRoutine()
    {
        var waite = new WaitForSeconds(1.0f);
        while (true)
        {
            if (state != StoreTimeState.Waiting)
            {
                break;
            }

            SetTimeGage();

            yield return waite;
        }

        timeGageRoutine = null;

        yield break;
    }

    void SetTimeGage()
    {
        AppManager instance = UnitySingleton<AppManager>.Instance;
        DateTime now = instance.NowUTC;
        // Example: a 90-minute countdown with 60 minutes elapsed gives a fill of 3600/5400 ≈ 0.67.
        long full_ticks = rewardCompleteTime.Ticks - clearStoreTime.Ticks;
        long cur_ticks  = now.Ticks - clearStoreTime.Ticks;

        double fill_amount = (double)cur_ticks/(double)full_ticks;
        ui_gage.fillAmount = (float)fill_amount;

        TimeSpan time_diff = rewardCompleteTime - now;
        // A gap of one day or more shows only days ("1 day"). Anything shorter shows hh:mm:ss, for
        // example "01:05:03".
        if (time_diff.Days > 0)
        {
            ui_time_diff.text = string.Format("{0} day", time_diff.Days);
        }
        else
        {
            ui_time_diff.text = string.Format("{0:00}:{1:00}:{2:00}", time_diff.Hours, time_diff.Minutes, time_diff.Seconds);
        }

        // A full gauge triggers RefreshUI, which switches state to Complete, so the loop ends at
        // its next check.
        if (fill_amount >= 1.0)
        {
            RefreshUI();
        }
    }

    void GetCoinProc()
    {
        AppManager instance = UnitySingleton<AppManager>.Instance;
        UserCookData user_data = instance.UserCook;
        if (user_data == null)
        {
            return;
        }

        if (!cookStoreData.IsClear)
        {
            return;
        }

        if (state != StoreTimeState.Complete)
        {
            return;
        }

        DateTime now = instance.NowUTC;
        // If the reward time has not actually passed, the UI is refreshed instead of granting
        // stars.
        if (rewardCompleteTime.Ticks > now.Ticks)
        {
            RefreshUI();
            return;
        }

        // Read before granting so the animation counts up from the old total.
        int have_star = instance.UserItem.star;
        int add_star = cookStoreData.restar;
        SetUserTimeRewardProc(true);
        StartCoroutine(AniShowGetCoin(have_star, add_star));

        CookingMessage.PushEventMessage(CookingEvent.StoreTimeReward);
    }

    /// <summary>
    /// Shows the label at full alpha and tweens it out. The finish callback disables it so it stays
    /// hidden until the next click.
    /// </summary>
    void AniShowTimeDiff()
    {
        ui_time_diff.enabled = true;
        ui_time_diff.alpha = 1.0f;

        TweenAlpha tween = TweenAlpha.Begin(ui_time_diff.gameObject, 0.5f, 0.0f, 3.5f);
        tween.SetOnFinished(
            delegate
            {
                ui_time_diff.enabled = false;
            }
        );
    }

    IEnumerator AniShowGetCoin(int have_star, int add_star)
    {
        if (state != StoreTimeState.Complete)
        {
            yield break;
        }

        // Set at once so clicks are ignored for the rest of the animation.
        state = StoreTimeState.GetCoin;

        // Coin 값 업데이트.
        UnitySingleton<TopUI>.Instance.RefreshComboLabel(have_star);

        ui_coin_set.gameObject.SetActive(false);
        ui_count.gameObject.SetActive(true);

        Transform trans = ui_count.transform;
        ui_count.alpha = 1.0f;
        Vector3 local_pos = trans.localPosition;
        // Raises the count label by 25 units over 0.35 s.
        trans.DOLocalMoveY(25, 0.35f);

        yield return new WaitForSeconds(0.5f);

        float fs = 0.0f;
        int starCount = add_star;
        int starEnd = have_star + add_star;

        UICookingTower cookingTower = UICookingTower.Instance;
        // Converts the label position from camera_cache screen space into targetCamera world
        // space, nudged 0.05 down.
        Vector3 screen_point = cookingTower.camera_cache.WorldToScreenPoint(trans.position);
        Vector3 ui_wold_point = cookingTower.targetCamera.ScreenToWorldPoint(screen_point);
        ui_wold_point.y -= 0.05f;

        while (fs < 1.0f)
        {
            // fs reaches 1 after about 0.2 s. Because one pooled object is spawned per frame, a
            // large add_star spawns fewer objects than stars.
            fs += Time.deltaTime * 5.0f;
            int count_coin = (int)Mathf.Lerp(add_star, 0.0f, fs);

            if (starCount > 0)
            {
                UnitySingleton<ObjectPool>.Instance.GetObject(POOL_NAME.COMBOSTARGROUP).SetPosition(trans, ui_wold_point);
                
                starCount--;
            }

            yield return null;
        }

        DOTween.To(
            () => ui_count.alpha,
            (float a) => ui_count.alpha = a,
            0, 0.5f).SetDelay(1.0f);

        yield return new WaitForSeconds(0.7f);

        fs = 0.0f;
        // Counts the top label from have_star to starEnd over about one second.
        while (fs < 1.0f)
        {
            fs += Time.deltaTime;

            int value = (int)Mathf.Lerp(have_star, starEnd, fs);
            UnitySingleton<TopUI>.Instance.RefreshComboLabel(value);

            yield return null;
        }

        // Written once more so the label ends exactly on the new total.
        UnitySingleton<TopUI>.Instance.RefreshComboLabel(starEnd);

        // Restores the label for the next collect. RefreshUI then finds the reset clear time and
        // returns to Waiting.
        ui_count.alpha = 1;
        trans.localPosition = local_pos;

        RefreshUI();

        // When a daily mission reward is available, opens the mission popup, whose message handler
        // pops it again.
        if (UnitySingleton<AppManager>.Instance.UserDailyMission.CanRewardDailyMission() == true)
        {
            UIPopupMission dailypopup = (UIPopupMission)UIPopupBase.Push("ui_popup_mission", true);
            dailypopup.SetMissionKind(MISSION_KIND.DAILY);
            dailypopup.onPopupMessage = delegate(UIPopupBase popupBaseDaily)
            {
                UIPopupBase.Pop(dailypopup);
            };
        }
    }
}
