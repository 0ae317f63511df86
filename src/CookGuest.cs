/*
 * Drives one restaurant guest through a timed chain of states, each run by its own coroutine: an
 * optional hidden delay, a fade-in at the entry point, a walk to the waiting spot, a short idle, a
 * walk to the exit and a fade-out. SetGuestState is the single switch between states: it stops the
 * running state coroutine, starts the next one and raises onGuestStateEvent. Each routine calls
 * SetGuestState again when it finishes, so the chain advances on its own. Taps while the guest
 * walks or waits show a random speech balloon and can grant a one-time coin reward with flying
 * coins. A static pool keyed by guest id recycles guest GameObjects for all instances.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using DG.Tweening;

public class CookGuest : GuestBase
{
    /// <summary>
    /// Scaled by the per-guest moveSpeed into world units per second: with moveSpeed 1.2 the guest
    /// moves 0.12 units a second.
    /// </summary>
    const float DefaultMoveSpeed = 0.1f;

    /// <summary>
    /// Values must match CookUnitAnimator.AniState one for one, because SetAniState and SetAniPlay
    /// below cast between the two enums by number.
    /// </summary>
    public enum AnimationState
    {
        Idle = 0,
        Walk = 1,
        Jump = 2,
        Greeting = 3,
        Run = 4,
        GreetingEvent = 5,
        Dance = 6,
    }

	/// <summary>
	/// The walk-through order is Delay, Enter, MoveWait, Wait, MoveExit, Exit. JumpEvent and
	/// GreetingEvent only start an animation and never move on by themselves.
	/// </summary>
	public enum GuestState
	{
		None = 0,
        Delay = 1,
        Enter = 2,
        MoveWait = 3,
        Wait = 4,
        MoveExit = 5,
        JumpEvent = 6,
        GreetingEvent = 7,
        Exit = 8,
	}

    GameObject ui_talk_balloon;
    UILabel ui_talk_text;
    UISprite[] ui_talk_bg;

    GameObject ui_coin_count;

    public BoxCollider2D boxCollider { get; set; }

	[SerializeField]
	float moveSpeed = 1f;

	[SerializeField]
	Vector3 enterPosition;

	public Vector3 EnterPosition
	{
		get { return enterPosition; }
		set { enterPosition = value; }
	}

	[SerializeField]
	Vector3 waitPosition;

	public Vector3 WaitPosition
	{
		get { return waitPosition; }
        set { waitPosition = value; }
	}

	[SerializeField]
	Vector3 exitPosition;

	public Vector3 ExitPosition
	{
		get { return exitPosition; }
		set { exitPosition = value; }
	}

    [SerializeField]
    GuestState guestState;

    public GuestState state
    {
        get
        {
            return guestState;
        }
        private set
        {
            // prevState is recorded only on a real change, so setting the same value twice keeps
            // prevState pointing at the older state.
            if (guestState != value)
            {
                prevState = guestState;
                guestState = value;
            }
        }
    }

    /// <summary>
    /// SetGuestStatePrev switches back to this value, and OnEnable restores it after its forced
    /// restart.
    /// </summary>
    public GuestState prevState
    {
        get;
        private set;
    }

    [SerializeField]
    ExportCookGuestTalk.TalkState talkState;
    public ExportCookGuestTalk.TalkState TalkState
    {
        get { return talkState; }
        private set { talkState = value; }
    }

    [SerializeField]
    ExportCookGuestTalk cookGuestTalk;

    public System.Action<CookGuest> onClickGuest;
    public System.Action<CookGuest> onGuestStateEvent;

    /// <summary>
    /// Handle to the running balloon coroutine, kept so HideTalkBalloon can stop it before a new
    /// balloon starts.
    /// </summary>
    Coroutine TalkBalloonRoutine;

    /// <summary>
    /// Seconds the Delay state waits with the body hidden before Enter; zero or less skips the
    /// wait.
    /// </summary>
    public float delay { get; set; }

    [SerializeField]
    int orderDepth;
    /// <summary>
    /// The base sort order becomes orderDepth*100+50, so each depth step spans 100 sorting units;
    /// depth 3 gives 350. The talk balloon widgets are shifted to match.
    /// </summary>
    public override int OrderDepth
    {
        get { return orderDepth; }
        set
        {
            orderDepth = value;
            base.OrderDepth = (orderDepth * 100) + 50;

            SetOrderLayerTalkBalloon(orderDepth);
        }
    }

	float MoveSpeedFinal
	{
		get { return DefaultMoveSpeed * moveSpeed; }
	}

    bool visibleRender = true;
    public bool VisibleRender
    {
        get { return visibleRender; }
        // Switches the enabled flag of every cached animator sprite; does nothing when the value
        // is unchanged.
        set
        {
            if (visibleRender == value)
                return;

            visibleRender = value;
            for (int i = 0; i < unitAnimator.spriteList.Length; ++i)
            {
                unitAnimator.spriteList[i].enabled = visibleRender;
            }
        }
    }

    #region GO Pool

    /// <summary>
    /// Static, so all guests share one pool: one stack of parked instances per guest id.
    /// </summary>
    static Dictionary<int, Stack<GameObject>> _dicPool = new Dictionary<int, Stack<GameObject>>();
    static Transform transformPool;

    /// <summary>
    /// Returns a parked instance for the guest id, or instantiates a new one from the prefab named
    /// by that guest's res data. The pool root is found by name or created, then deactivated, so
    /// anything parented under it stays hidden. The first call for an id also creates its stack,
    /// which ReleaseObject requires.
    /// </summary>
    public static GameObject GetObject(int _id)
    {
        if (transformPool == null)
        {
            var tempPool = GameObject.Find("GameObjectPool");
            if (tempPool == null)
            {
                tempPool = new GameObject("GameObjectPool");
            }

            transformPool = tempPool.transform;
            tempPool.SetActive(false);
        }

        Stack<GameObject> poolstack = null;
        if (_dicPool.ContainsKey(_id))
        {
            poolstack = _dicPool[_id];
        }
        else
        {
            poolstack = new Stack<GameObject>();
            _dicPool.Add(_id, poolstack);
        }

        GameObject obj = null;
        if (poolstack.Count > 0)
        {
            obj = poolstack.Pop();
        }
        else
        {
            var cookGuestData = UnitySingleton<DataManager>.Instance.GetCookGuestByID(_id);

            GameObject prefab = ResourceHelper.LoadAssetPrefab(string.Format("Prefab/Guest/{0}", cookGuestData.res));
            GameObject newObj = Instantiate(prefab, Vector3.zero, Quaternion.identity, transformPool);
            newObj.name = prefab.name;

            obj = newObj;
        }
        return obj;
    }

    /// <summary>
    /// Reparents the object under the hidden pool root and stacks it for reuse. For an id that
    /// GetObject has never seen there is no stack, and the object is left untouched.
    /// </summary>
    public static void ReleaseObject(int _id, GameObject obj)
    {
        if (_dicPool.ContainsKey(_id))
        {
            Stack<GameObject> poolstack = _dicPool[_id];

            obj.transform.parent = transformPool;
            poolstack.Push(obj);
        }
    }

    #endregion GO Pool

    public override void Init()
    {
        // A set transCache means Init already ran, so repeated calls return here. A first run
        // gives the guest a random speed from 0.5 to 1.2 and the state None.
        if (transCache != null)
            return;

        base.Init();

        boxCollider = transCache.GetComponent<BoxCollider2D>();

		SetSpeed(Random.Range(0.5f, 1.2f));

		state = GuestState.None;
	}

	void OnEnable()
	{
		if (state != GuestState.None)
		{
			// 재 로그인 시의 문제 해결을 위해 OnEnable 마다 상태 재지정
			GuestState current = state;
			GuestState prev = prevState;
			// Writing the field directly gets past the same-state check in SetGuestState, so the
			// current state's coroutine starts again. The restart would record None as the
			// previous state, so prev is put back unless the restart has already moved on to
			// another state.
			guestState = GuestState.None;
			SetGuestState(current);
			if (state == current)
			{
				prevState = prev;
			}
		}
	}

	// Use this for initialization
	void Start ()
    {
    }

    public void SetColliderBox(bool is_enable)
    {
        boxCollider.enabled = is_enable;
    }

	public override void SetSpeed(float speed)
	{
		moveSpeed = speed;
		base.SetSpeed(moveSpeed);
	}

	void OnClick()
	{
		// onClickGuest fires on every click; the balloon and reward react only while the guest is
		// walking in, waiting or walking out.
		if (onClickGuest != null)
		{
			onClickGuest(this);
		}

        if (state == GuestState.MoveWait || state == GuestState.Wait || state == GuestState.MoveExit)
		{
            UICookingTower tower = UICookingTower.Instance;
            if (tower == null)
                return;

            // At most one tap per second counts: after a tap at 10.0, a tap at 10.6 is ignored and
            // one at 11.0 is accepted.
            float currentTime = Time.time;
            if (touch_time + 1f > currentTime)
                return;

            ++click_count;
            touch_time = currentTime;

            var talkList = UnitySingleton<DataManager>.Instance.GetCookGuestTalkListByState(tower.ThemeID, ExportCookGuestTalk.TalkState.Touch);
            if (talkList != null && talkList.Count > 0)
            {
                var rand = Random.Range(0, talkList.Count);
                ShowTalkBalloon(talkList[rand].state, talkList[rand].Text);

                // Only the first accepted tap on this guest feeds the daily mission, and user data
                // is saved only when that update returns true.
                if (click_count == 1
                    && UnitySingleton<AppManager>.Instance.UserDailyMission.UpdateDailyMission3(0,0,0,0, 1,0,0,0, 0))
                {
                    UnitySingleton<AppManager>.Instance.UserInfoSave();
                }
            }

            if (tower.IsEnableTouch)
            {
                GuestBuffProc();
            }
		}
	}

    /// <summary>
    /// Grants the TouchCoin buff at most once per guest object, since count_touchcoin is only ever
    /// increased. Returns false with no guest data, when the coin was already given, or when the
    /// theme is not 0 and has no next restaurant. Otherwise returns true, even for other buff kinds
    /// or a zero value.
    /// </summary>
    bool GuestBuffProc()
    {
        if (null == cookGuestData)
            return false;

        if (0 < count_touchcoin)
            return false;

        if (cookGuestData.buff == ExportCookGuest.BuffKind.TouchCoin)
        {
            UICookingTower tower = UICookingTower.Instance;
            if(tower.ThemeID != 0 && tower.IsExistNextRestaurant == false)
            {
                return false;
            }
            AppManager appMgr = UnitySingleton<AppManager>.Instance;

            // The old total is read before SetCoinAdd, so the top bar can count up from it to the
            // old total plus addCoin.
            int curCoin = appMgr.GetCoinTheme();
            int addCoin = cookGuestData.buff_val;

            if (0 < addCoin)
            {
                ++count_touchcoin;
                appMgr.SetCoinAdd(addCoin, true);

                StartCoroutine(GetCoinAniRoutine(curCoin, addCoin));
            }
        }

        return true;
    }

    int count_touchcoin = 0;
    int click_count = 0;
    float touch_time = 0f;

    /// <summary>
    /// Shows a "+N" label over the guest that fades after a second, launches flying coins, and then
    /// animates the top coin display from cur_coin to cur_coin+add_coin.
    /// </summary>
    IEnumerator GetCoinAniRoutine(int cur_coin, int add_coin)
    {
        UnitySingleton<TopUI>.Instance.InitGameCoin(cur_coin);

        UICookingTower cookingTower = UICookingTower.Instance;

        // Maps the guest's position from the world camera to the UI camera through screen space,
        // so the flying coins start over the guest.
        Vector3 screen_point = cookingTower.camera_cache.WorldToScreenPoint(transCache.position);
        Vector3 ui_wold_point = cookingTower.targetCamera.ScreenToWorldPoint(screen_point);
        ui_wold_point.y += DefaultMoveSpeed;

        if (ui_coin_count == null)
        {
            GameObject prefab = ResourceHelper.LoadAssetPrefab("Prefab/Common/CoinCount");
            if (prefab != null)
            {
                ui_coin_count = NGUITools.AddChild(transCache.gameObject, prefab);
            }
        }

        ui_coin_count.SetActive(true);
        ui_coin_count.transform.localPosition = new Vector3(0f, 95f);

        UILabel ui_count = ui_coin_count.GetComponentInChildren<UILabel>();
        ui_count.text = string.Format("+ {0:N0}", add_coin);

        // Puts the label above the guest's sprites and balloon; depth 3 gives 500.
        ui_count.depth = (OrderDepth * 100) + 200;

        ui_count.alpha = 1f;

        // Fades alpha from 1 to 0 over 0.5 s after a 1 s delay, then hides the label so the next
        // reward can reuse it.
        DOTween.To(
            () =>
            {
                return ui_count.alpha;
            },
            (float a) =>
            {
                ui_count.alpha = a;
            }, 0f, 0.5f).SetDelay(1f).OnComplete(() =>
            {
                ui_coin_count.SetActive(false);
            });

        int start_count = cur_coin;
        int end_count = cur_coin + add_coin;

        // One flying coin per 20 coins, rounded up and kept between 1 and 10: 50 coins give 3, and
        // 500 give 25, clamped to 10.
        int count_coin = Mathf.CeilToInt(add_coin / 20f);
        count_coin = Mathf.Clamp(count_coin, 1, 10);

        float wait_time = 0f;
        float delay_time = 0.05f;
        WaitForSeconds wait = new WaitForSeconds(delay_time);
        while (count_coin > 0)
        {
            var item = UnitySingleton<ObjectPool>.Instance.GetObject(POOL_NAME.FLYINGCOINGROUP);
            item.SetPosition(transCache, ui_wold_point);

            --count_coin;

            wait_time += delay_time;
            yield return wait;
        }

        // Pads the spawn time to one second in total: 3 coins take 0.15 s, so 0.85 s more passes
        // before the counter starts.
        if (wait_time < 1f)
        {
            yield return new WaitForSeconds(1f - wait_time);
        }

        UnitySingleton<TopUI>.Instance.RefreshCoinLerp(start_count, end_count);
    }

	/// <summary>
	/// Chooses which talk line, if any, this visit shows. Random.Range excludes 5, so the talk
	/// state is one numbered 2 to 4. In theme 0 with the Enter state, lines stored under the
	/// current event theme's id cast as a talk state are added. TalkState stays None when no line
	/// is found, so no balloon appears during the walk.
	/// </summary>
	void LoadTalkRandomData()
	{
        int theme_id = UnitySingleton<AppManager>.Instance.ThemeID;
        DataManager dataMgr = UnitySingleton<DataManager>.Instance;

        TalkState = ExportCookGuestTalk.TalkState.None;

        ExportCookGuestTalk.TalkState rand_state = (ExportCookGuestTalk.TalkState)Random.Range(2, 5);
        var talkList = dataMgr.GetCookGuestTalkListByState(theme_id, rand_state);
        if (theme_id == 0 && rand_state == ExportCookGuestTalk.TalkState.Enter)
        {
            var eventTheme = dataMgr.GetCookThemeCurrentEvent();
            if (eventTheme != null && eventTheme.theme_id != 0)
            {
                var eventTalkList = dataMgr.GetCookGuestTalkListByState(theme_id, (ExportCookGuestTalk.TalkState)eventTheme.theme_id);
                if (talkList != null)
                {
                    talkList.AddRange(eventTalkList);
                }
                else
                {
                    talkList = eventTalkList;
                }
            }
        }

        if (talkList != null && talkList.Count > 0)
        {
            int rand = Random.Range(0, talkList.Count);
            cookGuestTalk = talkList[rand];
            

            TalkState = rand_state;
        }
	}

    void LoadTalkBalloon()
    {
        // Builds the balloon once, on first use, as a child 100 units above the guest. It caches
        // the label and all background sprites, inactive ones included, and applies the current
        // depth.
        if (ui_talk_balloon == null)
        {
            GameObject prefab = ResourceHelper.LoadAssetPrefab("Prefab/CookingTown/ui_talk_balloon");
            ui_talk_balloon = NGUITools.AddChild(gameObject, prefab);

            ui_talk_balloon.transform.localPosition = new Vector3(0f, 100f);

            ui_talk_text = ui_talk_balloon.GetComponentInChildren<UILabel>();
            ui_talk_bg = ui_talk_balloon.GetComponentsInChildren<UISprite>(true);

            SetOrderLayerTalkBalloon(orderDepth);
        }
    }

    int talk_depth;
    void SetOrderLayerTalkBalloon(int depth)
    {
        if (ui_talk_balloon == null)
            return;

        // Shifts every balloon widget by the depth change since the last call, in steps of 100,
        // plus 100; a first call from depth 0 to 3 adds 400 to each widget.
        var depthShift = (depth - talk_depth) * 100 + 100;

        talk_depth = depth;

        UIWidget[] widgets = ui_talk_balloon.GetComponentsInChildren<UIWidget>(true);
        for (int i = 0; i < widgets.Length; ++i)
        {
            widgets[i].depth = widgets[i].depth + depthShift;
        }
    }

    void ShowTalkBalloon(ExportCookGuestTalk.TalkState talk_state, string talk_text)
    {
        // Cancels any balloon already showing, so only one routine runs and its 3.5 s timer starts
        // fresh.
        HideTalkBalloon();

        TalkBalloonRoutine = StartCoroutine(ShowTalkBalloonRoutine(talk_state, talk_text));
    }

    void HideTalkBalloon()
    {
        if (ui_talk_balloon != null)
        {
            ui_talk_balloon.SetActive(false);

            if (TalkBalloonRoutine != null)
            {
                StopCoroutine(TalkBalloonRoutine);
            }
        }
    }

	IEnumerator ShowTalkBalloonRoutine(ExportCookGuestTalk.TalkState talk_state, string talk_text)
	{
        LoadTalkBalloon();

        // Christmas and Halloween enter lines get themed text and background colours. Every other
        // state resets to black on white, because the balloon object is reused.
        if (talk_state == ExportCookGuestTalk.TalkState.ChristmasEnter)
        {
            ui_talk_text.color = new Color(1f, 0.9647059f, 0.7764706f);

            for (int ii = 0; ii < ui_talk_bg.Length; ++ii)
                ui_talk_bg[ii].color = new Color(0.7137255f, 0.2f, 0.22745098f);
        }
        else if (talk_state == ExportCookGuestTalk.TalkState.HalloweenEnter)
        {
            ui_talk_text.color = new Color(1f, 0.84705883f, 0f);

            for (int ii = 0; ii < ui_talk_bg.Length; ++ii)
                ui_talk_bg[ii].color = new Color(0.28235295f, 0f, 0.5294118f);
        }
		else
		{
			ui_talk_text.color = Color.black;

			for (int ii = 0; ii < ui_talk_bg.Length; ++ii)
				ui_talk_bg[ii].color = Color.white;
		}

		ui_talk_text.text = talk_text;

        ui_talk_balloon.SetActive(true);

        // Voice plays only when no popup is open. Range's upper bound is exclusive, so a male
        // guest picks one of 11 clips counted from Guest_M_01 and a female guest one of 3 from
        // Guest_F_01.
        if (UIPopupBase.PopupCount == 0)
        {
            if (cookGuestData.gender == ExportCookGuest.GenderType.Male)
            {
                var rand = Random.Range(0, 11);
                UnitySingleton<SoundManager>.Instance.PlayGuestEffect(SoundClip.Guest_M_01 + rand, 1f);
            }
            else
            {
                var rand = Random.Range(0, 3);
                UnitySingleton<SoundManager>.Instance.PlayGuestEffect(SoundClip.Guest_F_01 + rand, 1f);
            }
        }

		// The balloon stays for 3.5 s unless HideTalkBalloon or a newer balloon stops this routine
		// first.
		yield return new WaitForSeconds(3.5f);

        ui_talk_balloon.SetActive(false);
	}

    public void SetGuestStatePrev()
    {
        SetGuestState(prevState);
    }

	public void SetGuestState(GuestState _state)
	{
        // A request for the current state is ignored, so the running routine is not restarted.
        if (state == _state)
            return;

		state = _state;

        // Stopping the old routine first keeps a single state coroutine alive. Listeners are told
        // after the new routine has started; None stops all movement and idles.
        if (stateRoutine != null)
		{
            StopCoroutine(stateRoutine);
		}

		if (state == GuestState.Delay)
		{
            stateRoutine = StartCoroutine(DoDelayRoutine());
		}
		else if (state == GuestState.Enter)
		{
            stateRoutine = StartCoroutine(DoEnterRoutine());
		}
		else if(state == GuestState.MoveWait)
		{
            stateRoutine = StartCoroutine(DoMoveWaitRoutine());
		}
		else if (state == GuestState.Wait)
		{
            stateRoutine = StartCoroutine(DoWaitRoutine());
		}
        else if (state == GuestState.MoveExit)
		{
                stateRoutine = StartCoroutine(DoMoveExitRoutine());
		}
		else if (state == GuestState.Exit)
		{
            stateRoutine = StartCoroutine(DoExitRoutine());
		}
		else if (state == GuestState.JumpEvent)
		{
            stateRoutine = StartCoroutine(DoJumpEventRoutine());
		}
		else if (state == GuestState.GreetingEvent)
		{
            stateRoutine = StartCoroutine(DoGreetingEventRoutine());
		}
		else
		{
            stateRoutine = null;
            SetAniState(AnimationState.Idle);
		}

        if (onGuestStateEvent != null)
		{
			onGuestStateEvent(this);
		}
	}

    public void SetAniState(AnimationState state)
    {
        SetAniState((CookUnitAnimator.AniState)state);
    }

    public void SetAniPlay(AnimationState state, float normalizedTime = 0)
    {
        // normalizedTime sets where in the clip playback starts, from 0 at the start to 1 at the
        // end.
        SetAniPlay((CookUnitAnimator.AniState)state, normalizedTime);
    }

    Coroutine stateRoutine;

    IEnumerator DoDelayRoutine()
	{
        HideTalkBalloon();

        // The body stays hidden during a positive delay; DoEnterRoutine shows it again.
        if (delay > 0f)
        {
            unitCenter.gameObject.SetActive(false);

            yield return new WaitForSeconds(delay);
        }

        SetGuestState(GuestState.Enter);
    }

	/// <summary>
	/// Places the guest at EnterPosition and plays the greeting at a fixed speed of 1.2 while
	/// fading in over about one second of frame time. It then holds for 0.5 s, restores the guest's
	/// own speed and moves to MoveWait.
	/// </summary>
	IEnumerator DoEnterRoutine()
	{
		LoadTalkRandomData();

        unitCenter.gameObject.SetActive(true);
        transCache.position = EnterPosition;

        float prev_speed = moveSpeed;
        SetSpeed(1.2f);

        SetAniState(AnimationState.GreetingEvent);

        float fs = 0f;
        while (fs < 1f)
        {
            fs += Time.deltaTime;

            SetAlpha(Mathf.Lerp(0f, 1f, fs));
            yield return null;
        }
        SetAlpha(1f);

        yield return new WaitForSeconds(0.5f);

        SetSpeed(prev_speed);

		SetGuestState(GuestState.MoveWait);
	}

    /// <summary>
    /// Moves only along x in the facing direction until WaitPosition.x is reached or passed, then
    /// snaps to it; y and z keep their starting values. An Enter line is shown as the walk begins.
    /// </summary>
    IEnumerator DoMoveWaitRoutine()
	{
        SetAniState(AnimationState.Walk);

		if (TalkState == ExportCookGuestTalk.TalkState.Enter)
		{
			ShowTalkBalloon(cookGuestTalk.state, cookGuestTalk.Text);
		}

		Vector3 pos = transCache.position;
		while (true)
		{
			if (DirectionRight)
			{
				pos.x += Time.deltaTime * MoveSpeedFinal;

				if (WaitPosition.x <= pos.x)
				{
					pos.x = WaitPosition.x;
					break;
				}
			}
			else
			{
				pos.x -= Time.deltaTime * MoveSpeedFinal;

				if (WaitPosition.x >= pos.x)
				{
					pos.x = WaitPosition.x;
					break;
				}
			}

			transCache.position = pos;

			yield return null;
		}

		transCache.position = pos;

        SetGuestState(GuestState.Wait);
	}

	/// <summary>
	/// Idles for a random 2.5 to 4 s, showing the line if it is an Order line.
	/// </summary>
	IEnumerator DoWaitRoutine()
	{
        SetAniState(AnimationState.Idle);

		if (TalkState == ExportCookGuestTalk.TalkState.Order)
		{
			ShowTalkBalloon(cookGuestTalk.state, cookGuestTalk.Text);
		}

		yield return new WaitForSeconds(Random.Range(2.5f, 4f));

        SetGuestState(GuestState.MoveExit);
	}

	/// <summary>
	/// Walks to ExitPosition.x the same way as DoMoveWaitRoutine, showing an Exit line if one was
	/// chosen. Then it idles 0.2 s and fades out over about a second before Exit.
	/// </summary>
	IEnumerator DoMoveExitRoutine()
	{
		SetAniState(AnimationState.Walk);

		if (TalkState == ExportCookGuestTalk.TalkState.Exit)
		{
			ShowTalkBalloon(cookGuestTalk.state, cookGuestTalk.Text);
		}

		Vector3 pos = transCache.position;
		while (true)
		{
			if (DirectionRight)
			{
				pos.x += Time.deltaTime * MoveSpeedFinal;

				if (ExitPosition.x <= pos.x)
				{
					pos.x = ExitPosition.x;
					break;
				}
			}
			else
			{
				pos.x -= Time.deltaTime * MoveSpeedFinal;

				if (ExitPosition.x >= pos.x)
				{
					pos.x = ExitPosition.x;
					break;
				}
			}

			transCache.position = pos;

			yield return null;
		}

		transCache.position = pos;

        SetAniState(AnimationState.Idle);

        yield return new WaitForSeconds(0.2f);

        float fs = 0f;
        while (fs < 1f)
        {
            fs += Time.deltaTime;

            SetAlpha(Mathf.Lerp(1f, 0f, fs));
            yield return null;
        }
        SetAlpha(0f);

        SetGuestState(GuestState.Exit);
	}

    IEnumerator DoExitRoutine()
	{
        yield return null;
	}

	/// <summary>
	/// Event routines set full alpha and start their animation, then end without calling
	/// SetGuestState, so the guest remains in them until another state is set.
	/// </summary>
	IEnumerator DoJumpEventRoutine()
	{
        HideTalkBalloon();

        SetAlpha(1f);
        SetAniState(AnimationState.Jump);

		yield break;
	}

	IEnumerator DoGreetingEventRoutine()
	{
        HideTalkBalloon();

        SetAlpha(1f);
        SetAniState(AnimationState.Greeting);

		yield break;
	}
}
