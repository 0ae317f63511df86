/*
 * Runs a two-tab mission popup. The daily tab shows progress for three daily mission slots and a
 * reward button. The main tab shows a sorted, scrolling list of main missions. OnAwake caches
 * child widgets by hierarchy path and configures the list view. SetMissionKind must then mark the
 * popup open, lay out the tabs and start a countdown coroutine that ticks once per second and
 * reinitialises the daily missions once the deadline passes. RefreshDailyMissionValue fills the
 * slots from the shared daily mission data and unlocks the reward button at three cleared slots.
 * Closing clears _isOpen, which ends the countdown. All tab and close input is refused while
 * IsKeyBackUsed is false, as it is during the star animation.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System.Text;

public class UIPopupMission : UIPopupBase
{
	/// <summary>
	/// List view whose rows come from _listData through the OnUpdateItem and OnGetItemCount
	/// callbacks; other code can read it, but only this class assigns it.
	/// </summary>
	public CUIListView _listVew { get; private set; }
    private AppManager _appManager;
    /// <summary>
    /// Shared daily mission state taken from AppManager; its bool flags decide which mission types
    /// fill the slots, and each type's current and desc values give progress and target.
    /// </summary>
    private UserDailyMissionData _dailyMissionData;

    private UISprite _dailyBtn;
    private UISprite _achieveBtn;
    private UILabel _dailyLabel;
    private UILabel _achieveLabel;

    /// <summary>
    /// Tab layouts picked by index in CheckMissionPopup: [1] for the selected tab, [0] for the
    /// other. The selected button rises 17 units with its label at its origin, while the unselected
    /// button stays put and its child label rises 17 units, so both labels end 17 units up.
    /// </summary>
    private Vector3[] _tabPos = new Vector3[] { Vector3.zero, new Vector3(0f, 17f, 0f) };
    private Vector3[] _tabLabelPos = new Vector3[] { new Vector3(0f, 17f, 0f), Vector3.zero };

    /// <summary>
    /// Button and label colours follow the same index rule as the positions: [1] marks the selected
    /// tab, [0] the unselected one.
    /// </summary>
    private Color[] _tabColor = new Color[] { new Color(0.305f, 0.235f, 0.556f, 1f), new Color(0.294f, 0.537f, 0.862f, 1f) };
    private Color[] _tabLabelColor = new Color[] { Color.white, new Color(0f, 0.941f, 1f, 1f) };
    
    // LIST
    private GameObject _scrollViewObj;
	/// <summary>
	/// Main mission rows in display order after sorting; the list view callbacks index straight
	/// into this list.
	/// </summary>
	private List<MainMissionData> _listData = new List<MainMissionData>();
    private MISSION_KIND _missionKind = MISSION_KIND.DAILY;
    /// <summary>
    /// Guards the one-time list view setup in InitMainMission; later visits only refresh the
    /// existing list.
    /// </summary>
    private bool _missionListInit = false;

    // DAILY
    private GameObject _dailyMissionObj;
    private UILabel _timeLabel;
    /// <summary>
    /// The three daily slots (Item1 to Item3 in the hierarchy). A slot is filled by position among
    /// the enabled mission types, not by a fixed type.
    /// </summary>
    private UILabel[] _title = new UILabel[3];
    private UILabel[] _pointsLabel = new UILabel[3];
    private UISlider[] _sliders = new UISlider[3];
    private UISprite[] _numberBg = new UISprite[3];

    /// <summary>
    /// Slot number background: [0] while below target, [1] once the target is reached.
    /// </summary>
    private Color[] _numberBgColors = new Color[] { new Color(0.211f, 0.211f, 0.211f, 1f), new Color(1f, 0.823f, 0f, 1f) };

	/// <summary>
	/// Enabling or disabling this collider is what lets the reward button take taps;
	/// SwitchRewardBtn toggles it.
	/// </summary>
	private BoxCollider2D _getDailyMissionBtn;
    private UISprite _lockSpr;
    private UILabel _rewardBtnLabel;

    /// <summary>
    /// One builder reused for every text in the refresh; its Length is set to 0 before each format
    /// so text from the previous slot is dropped.
    /// </summary>
    private StringBuilder _sb = new StringBuilder();

    /// <summary>
    /// How many slots have reached their target since the last daily reset; a value of 3 is one
    /// half of the reward unlock condition.
    /// </summary>
    private int _missionCount = 0;
    /// <summary>
    /// Per-slot flags so a cleared slot raises _missionCount once, however many times the values
    /// are refreshed.
    /// </summary>
    private bool[] _missionClear;

    /// <summary>
    /// Reward button label colour: [1] while locked, [0] while unlocked.
    /// </summary>
    private Color[] _rewardBtnLabelColor = new Color[] { Color.white, new Color(0.294f, 0.537f, 0.862f, 1f) }; //75 137 220
    /// <summary>
    /// Keeps DailyMissionTimeProc looping; both close paths set it false, which ends the coroutine
    /// on its next frame.
    /// </summary>
    private bool _isOpen = false;
    /// <summary>
    /// True from PlayStarUp until PlayStarUpProc finishes, so other code can tell the star
    /// animation is running.
    /// </summary>
    public bool _isStarUp { get; private set; }
    /// <summary>
    /// Set by SetRewarded; on close it makes the popup report param 1 and show the full banner.
    /// </summary>
    private bool _isRewarded = false;

	/// <summary>
	/// Looks up every widget by a fixed path under this transform, so the prefab hierarchy must
	/// match these names. A missing child gives a null from Find and the GetComponent call on it
	/// throws.
	/// </summary>
	protected override void OnAwake() 
    {
		base.OnAwake();

        // Both singletons are read once here; later methods use these cached references.
        _appManager = AppManager.Instance;
        _dailyMissionData = _appManager.UserDailyMission;

		_dailyBtn = transform.Find("Bg/DailyBtnObj/DailyBtn").GetComponent<UISprite>();
		_achieveBtn = transform.Find("Bg/AchieveBtnObj/Achievements").GetComponent<UISprite>();

        _dailyLabel = _dailyBtn.transform.Find("Label").GetComponent<UILabel>();
        _achieveLabel = _achieveBtn.transform.Find("Label").GetComponent<UILabel>();

		_scrollViewObj = transform.Find("Bg/ScrollObj").gameObject;
		// The list view gets its scroll root, a row prefab loaded from Resources and a scrollbar
		// here, but its callbacks are wired only on the first InitMainMission.
		_listVew = new CUIListView();
		_listVew.m_scItemList = transform.Find("Bg/ScrollObj/Scroll View").gameObject;
		_listVew.m_pfItem = Resources.Load<GameObject>("Prefab/Objectpool/MissionObj");
		_listVew.m_Scrollbar = transform.Find("Bg/ScrollObj/ScrollBar").GetComponent<UIScrollBar>();

		// Makes the first visit to the main tab build the list from scratch.
		_missionListInit = false;
			
        _dailyMissionObj = transform.Find("Bg/DailyMissionObj").gameObject;
        _timeLabel = _dailyMissionObj.transform.Find("TimeLabel").GetComponent<UILabel>();

        // Hierarchy names count from 1 (Item1 to Item3) and map to array slots 0 to 2.
        for (int i = 0; i < 3; i++)
        {
            _title[i] = _dailyMissionObj.transform.Find(string.Format("Item{0}/Title", i + 1)).GetComponent<UILabel>();
            _pointsLabel[i] = _dailyMissionObj.transform.Find(string.Format("Item{0}/Slider/Point", i + 1)).GetComponent<UILabel>();
            _sliders[i] = _dailyMissionObj.transform.Find(string.Format("Item{0}/Slider", i + 1)).GetComponent<UISlider>();
            _numberBg[i] = _dailyMissionObj.transform.Find(string.Format("Item{0}/NumberBg", i + 1)).GetComponent<UISprite>();
        }
        _getDailyMissionBtn = _dailyMissionObj.transform.Find("RewardBtn").GetComponent<BoxCollider2D>();
        _rewardBtnLabel = _getDailyMissionBtn.transform.Find("Label").GetComponent<UILabel>();
        _lockSpr = _getDailyMissionBtn.transform.Find("LockSpr").GetComponent<UISprite>();
        // Asks the daily data to set its level data before any refresh reads targets from it.
        _dailyMissionData.SetLevelData();
        // Fresh clear flags; Init swaps in another new array when the daily data reports a new set
        // of missions.
        _missionClear = new bool[3];
        _isRewarded = false;
	}

    /// <summary>
    /// Shows the time left until _dailyMissionTime, both held as ticks, against AppManager.Now. The
    /// label is drawn at once and then updated as elapsed frame time passes each whole second. A
    /// span of 1 h 2 min 3 s shows as "01:02:03".
    /// </summary>
    IEnumerator DailyMissionTimeProc()
    {
        float fs = 0f;
        var span = new System.TimeSpan(_dailyMissionData._dailyMissionTime - _appManager.Now.Ticks);
        _timeLabel.text = string.Format("{0:00}:{1:00}:{2:00}", span.Hours, span.Minutes, span.Seconds);

        while (_isOpen == true)
        {
            // Subtracting 1 instead of zeroing keeps the leftover fraction, so an accumulator at
            // 1.02 carries 0.02 into the next second and the ticks do not drift.
            fs += Time.deltaTime;
            if (fs >= 1f)
            {
                fs -= 1f;
                span = new System.TimeSpan(_dailyMissionData._dailyMissionTime - _appManager.Now.Ticks);
               _timeLabel.text = string.Format("{0:00}:{1:00}:{2:00}", span.Hours, span.Minutes, span.Seconds);
               // Once the deadline is reached, the daily missions are reinitialised; this repeats
               // on every later second for as long as the span stays zero or below.
               if(span.Ticks <=0)
                {
                    InitDailyMission();
                }
            }
            // Waits one frame between checks; the loop ends on the first check after _isOpen turns
            // false.
            yield return null;
        }
    }

    /// <summary>
    /// Entry point after the popup is shown. _isOpen must be set before StartCoroutine, because the
    /// coroutine runs up to its first check at once and would exit straight away if the flag were
    /// still false.
    /// </summary>
    public void SetMissionKind(MISSION_KIND kind)
    {
        _isOpen = true;
        _missionKind = kind;
        CheckMissionPopup();
        StartCoroutine(DailyMissionTimeProc());
    }

	/// <summary>
	/// Applies the tab chosen in _missionKind. The selected tab gets the [1] layout and font size
	/// 32, the other gets [0] and 28. The matching panel is shown and the other hidden before its
	/// content is refreshed. The combo panel is switched with null for daily and with this
	/// transform for main; any other enum value changes nothing.
	/// </summary>
	private void CheckMissionPopup() 
	{
        switch (_missionKind) 
		{
		case MISSION_KIND.DAILY:
            _dailyBtn.transform.localPosition = _tabPos[1];
            _dailyLabel.transform.localPosition = _tabLabelPos[1];
            _dailyBtn.color = _tabColor[1];
            _dailyLabel.color = _tabLabelColor[1];
            _dailyLabel.fontSize = 32;
            _achieveBtn.transform.localPosition = _tabPos[0];
            _achieveLabel.transform.localPosition = _tabLabelPos[0];
            _achieveBtn.color = _tabColor[0];
            _achieveLabel.color = _tabLabelColor[0];
            _achieveLabel.fontSize = 28;
			_dailyMissionObj.SetActive(true);
			_scrollViewObj.SetActive(false);
            // Runs the daily reset check and the refresh every time the daily tab is shown, so
            // counts are current on each switch.
            InitDailyMission();
            TopUI.Instance.SwitchComboPanel(null);
			break;
        case MISSION_KIND.MAIN:
            _dailyBtn.transform.localPosition = _tabPos[0];
            _dailyLabel.transform.localPosition = _tabLabelPos[0];
            _dailyBtn.color = _tabColor[0];
            _dailyLabel.color = _tabLabelColor[0];
            _dailyLabel.fontSize = 28;
            _achieveBtn.transform.localPosition = _tabPos[1];
            _achieveLabel.transform.localPosition = _tabLabelPos[1];
            _achieveBtn.color = _tabColor[1];
            _achieveLabel.color = _tabLabelColor[1];
            _achieveLabel.fontSize = 32;
			_scrollViewObj.SetActive(true);
			_dailyMissionObj.SetActive(false);
            // The list is rebuilt or refreshed on each switch to the main tab, after the scroll
            // view is made active.
            InitMainMission();
            TopUI.Instance.SwitchComboPanel(transform);
            break;
		}
	}

    /// <summary>
    /// Updates the app running time and saves user info before reading the mission list, so the
    /// rows reflect the latest state. The first call wires the callbacks, fills one row per
    /// missionData entry, sorts with QuestItemCompare, builds the view and focuses row 0.
    /// </summary>
    public void InitMainMission()
    {
        _appManager.UserMission.SetAppRunningTime();
        _appManager.UserInfoSave();

        if (_missionListInit == false)
        {
            _listVew.OnUpdateItem = OnUpdateItem;
            _listVew.OnGetItemCount = OnGetItemCount;
            _listData.Clear();
            for (int i = 0; i < _appManager.UserMission.missionData.Count; i++)
            {
                MainMissionData data = _appManager.UserMission.GetCurrentAppearData(i);
                _listData.Add(data);
            }
            _listData.Sort(new QuestItemCompare());
            _listVew.Init();
            _listVew.SetFocus(0);
            _missionListInit = true;
        }
        else
        {
            // Later calls overwrite rows by position and re-sort. This needs missionData.Count to
            // be no larger than at the first build, because indexer assignment does not grow the
            // list. Since every row is replaced, the sorted order from the last visit does not
            // matter.
            for (int i = 0; i < _appManager.UserMission.missionData.Count; i++)
            {
                _listData[i] = _appManager.UserMission.GetCurrentAppearData(i);
            }
            _listData.Sort(new QuestItemCompare());
            // Refresh redraws the rows already built by Init instead of building the view again.
            _listVew.Refresh();
        }
    }

	/// <summary>
	/// Called by the list view for each row it shows; index is a position in the sorted _listData,
	/// not a mission id.
	/// </summary>
	private void OnUpdateItem(int index, GameObject item)
	{
		item.GetComponent<MissionItem>().Init(_listData[index]);
	}

	/// <summary>
	/// The list view takes its row count from here, so the count follows _listData after each
	/// rebuild.
	/// </summary>
	private int OnGetItemCount()
	{
		return _listData.Count;
	}

    private void InitDailyMission()
    {
        Init();
    }

    /// <summary>
    /// When the daily data's InitDailyMission returns true, the clear flags and count restart from
    /// zero so the new missions are counted afresh; the slots are redrawn in either case.
    /// </summary>
    private void Init()
    {
        if (_dailyMissionData.InitDailyMission() == true)
        {
            _missionClear = new bool[3];
            _missionCount = 0;
        }
        RefreshDailyMissionValue();
    }
    
    /// <summary>
    /// Walks every daily mission type in a fixed order, and each enabled type takes the next slot.
    /// For each slot it writes a localized title formatted with the target, slider value
    /// current/target, a "current / target" label with thousands separators, and the background
    /// colour. For current 1500 and target 2000, the slider reads 0.75 and the label "1,500 /
    /// 2,000". The arrays hold three slots, so at most three types may be enabled at once.
    /// </summary>
    public void RefreshDailyMissionValue()
    {
        int index = 0;
        // First type checked, so when enabled it always fills slot 0.
        if (_dailyMissionData._dailyCoin == true)
        {
            _sb.Length = 0;
            _sb.AppendFormat(DataManager.Instance.GetGameText("dmpoint"), _dailyMissionData._descDailyCoin);
            _title[index].text = _sb.ToString();
            // Both operands are cast to float before dividing; integer division would give 0 until
            // the target is reached.
            _sliders[index].value = (float)_dailyMissionData._currentDailyCoin / (float)_dailyMissionData._descDailyCoin;
            _sb.Length = 0;
            _sb.AppendFormat("{0:#,##0} / {1:#,##0}", _dailyMissionData._currentDailyCoin, _dailyMissionData._descDailyCoin);
            _pointsLabel[index].text = _sb.ToString();
            // Uses >=, so progress past the target still counts as cleared.
            if (_dailyMissionData._currentDailyCoin >= _dailyMissionData._descDailyCoin)
            {
                _numberBg[index].color = _numberBgColors[1];
                // The flag stops repeat refreshes from counting the same slot twice; _missionCount
                // only grows until Init resets it.
                if (_missionClear[index] == false)
                {
                    _missionCount++;
                    _missionClear[index] = true;
                }
            }
            else
            {
                _numberBg[index].color = _numberBgColors[0];
            }
            // Moves to the next free slot, so a later enabled type lands where a disabled earlier
            // type would have gone.
            index++;
        }
        // Same slot pattern as the coin block; if coin is disabled, this type takes slot 0 instead
        // of slot 1.
        if (_dailyMissionData._dailyContinueWin == true)
        {
            _sb.Length = 0;
            _sb.AppendFormat(DataManager.Instance.GetGameText("dmcontinuewin"), _dailyMissionData._descDailyContinueWin);
            _title[index].text = _sb.ToString();
            _sliders[index].value = (float)_dailyMissionData._currentDailyContinueWin / (float)_dailyMissionData._descDailyContinueWin;
            _sb.Length = 0;
            _sb.AppendFormat("{0:#,##0} / {1:#,##0}", _dailyMissionData._currentDailyContinueWin, _dailyMissionData._descDailyContinueWin);
            _pointsLabel[index].text = _sb.ToString();
            if (_dailyMissionData._currentDailyContinueWin >= _dailyMissionData._descDailyContinueWin)
            {
                _numberBg[index].color = _numberBgColors[1];
                if (_missionClear[index] == false)
                {
                    _missionCount++;
                    _missionClear[index] = true;
                }
            }
            else
            {
                _numberBg[index].color = _numberBgColors[0];
            }
            index++;
        }
        // This type's target is a fixed count of 3, not a desc value. The desc value is a second
        // count split into minutes and seconds for the title: 150 gives 2 and 30, passed along
        // with the 3.
        if (_dailyMissionData._dailyTimeAttack == true)
        {
			_sb.Length = 0;
			int min = _dailyMissionData._descDailyTimeAttack / 60;
			int sec = _dailyMissionData._descDailyTimeAttack % 60;
			_sb.AppendFormat(DataManager.Instance.GetGameText("dmtimewin"), min, sec, 3);
            _title[index].text = _sb.ToString();
            // With the fixed target, a current value of 2 gives a slider value of 2/3, about
            // 0.667.
            _sliders[index].value = (float)_dailyMissionData._currentDailyTimeAttack / 3f;
            _sb.Length = 0;
            _sb.AppendFormat("{0:#,##0} / {1:#,##0}", _dailyMissionData._currentDailyTimeAttack, 3);
            _pointsLabel[index].text = _sb.ToString();
            if (_dailyMissionData._currentDailyTimeAttack >= 3)
            {
                _numberBg[index].color = _numberBgColors[1];
                if (_missionClear[index] == false)
                {
                    _missionCount++;
                    _missionClear[index] = true;
                }
            }
            else
            {
                _numberBg[index].color = _numberBgColors[0];
            }
            index++;
        }
        // The remaining blocks repeat the pattern with their own flag, text key and current/desc
        // pair; only the enabled types consume slots.
        if (_dailyMissionData._dailyWinsInARow == true)
        {
            _sb.Length = 0;
            _sb.AppendFormat(DataManager.Instance.GetGameText("dmwinningstreak"), _dailyMissionData._descDailyWinsInARow);
            _title[index].text = _sb.ToString();
            _sliders[index].value = (float)_dailyMissionData._currentDailyWinsInARow / (float)_dailyMissionData._descDailyWinsInARow;
            _sb.Length = 0;
            _sb.AppendFormat("{0:#,##0} / {1:#,##0}", _dailyMissionData._currentDailyWinsInARow, _dailyMissionData._descDailyWinsInARow);
            _pointsLabel[index].text = _sb.ToString();
            if (_dailyMissionData._currentDailyWinsInARow >= _dailyMissionData._descDailyWinsInARow)
            {
                _numberBg[index].color = _numberBgColors[1];
                if (_missionClear[index] == false)
                {
                    _missionCount++;
                    _missionClear[index] = true;
                }
            }
            else
            {
                _numberBg[index].color = _numberBgColors[0];
            }
            index++;
        }
        // The star slot is judged on the same current-versus-desc rule as the others; the star
        // reward from OnClickGetReward is not read here.
        if (_dailyMissionData._dailyGetStar == true)
        {
            _sb.Length = 0;
            _sb.AppendFormat(DataManager.Instance.GetGameText("dmgetstar"), _dailyMissionData._descDailyGetStar);
            _title[index].text = _sb.ToString();
            _sliders[index].value = (float)_dailyMissionData._currentDailyGetStar / (float)_dailyMissionData._descDailyGetStar;
            _sb.Length = 0;
            _sb.AppendFormat("{0:#,##0} / {1:#,##0}", _dailyMissionData._currentDailyGetStar, _dailyMissionData._descDailyGetStar);
            _pointsLabel[index].text = _sb.ToString();
            if (_dailyMissionData._currentDailyGetStar >= _dailyMissionData._descDailyGetStar)
            {
                _numberBg[index].color = _numberBgColors[1];
                if (_missionClear[index] == false)
                {
                    _missionCount++;
                    _missionClear[index] = true;
                }
            }
            else
            {
                _numberBg[index].color = _numberBgColors[0];
            }
            index++;
        }
        if (_dailyMissionData._dailyComboRun == true)
        {
            _sb.Length = 0;
            _sb.AppendFormat(DataManager.Instance.GetGameText("dmcomborun"), _dailyMissionData._descDailyComboRun);
            _title[index].text = _sb.ToString();
            _sliders[index].value = (float)_dailyMissionData._currentDailyComboRun / (float)_dailyMissionData._descDailyComboRun;
            _sb.Length = 0;
            _sb.AppendFormat("{0:#,##0} / {1:#,##0}", _dailyMissionData._currentDailyComboRun, _dailyMissionData._descDailyComboRun);
            _pointsLabel[index].text = _sb.ToString();
            if (_dailyMissionData._currentDailyComboRun >= _dailyMissionData._descDailyComboRun)
            {
                _numberBg[index].color = _numberBgColors[1];
                if (_missionClear[index] == false)
                {
                    _missionCount++;
                    _missionClear[index] = true;
                }
            }
            else
            {
                _numberBg[index].color = _numberBgColors[0];
            }
            index++;
        }
        // Counted like the others; a slot clears as soon as current reaches desc, whatever the
        // order in which the slots fill.
        if (_dailyMissionData._dailyAds == true)
        {
            _sb.Length = 0;
            _sb.AppendFormat(DataManager.Instance.GetGameText("dmads"), _dailyMissionData._descDailyAds);
            _title[index].text = _sb.ToString();
            _sliders[index].value = (float)_dailyMissionData._currentDailyAds / (float)_dailyMissionData._descDailyAds;
            _sb.Length = 0;
            _sb.AppendFormat("{0:#,##0} / {1:#,##0}", _dailyMissionData._currentDailyAds, _dailyMissionData._descDailyAds);
            _pointsLabel[index].text = _sb.ToString();
            if (_dailyMissionData._currentDailyAds >= _dailyMissionData._descDailyAds)
            {
                _numberBg[index].color = _numberBgColors[1];
                if (_missionClear[index] == false)
                {
                    _missionCount++;
                    _missionClear[index] = true;
                }
            }
            else
            {
                _numberBg[index].color = _numberBgColors[0];
            }
            index++;
        }
        // Slot index here depends on how many earlier types were enabled; with coin and
        // continue-win enabled, this block writes slot 2.
        if (_dailyMissionData._dailyGamePlay == true)
        {
            _sb.Length = 0;
            _sb.AppendFormat(DataManager.Instance.GetGameText("dmgameplay"), _dailyMissionData._descDailyGamePlay);
            _title[index].text = _sb.ToString();
            _sliders[index].value = (float)_dailyMissionData._currentDailyGamePlay / (float)_dailyMissionData._descDailyGamePlay;
            _sb.Length = 0;
            _sb.AppendFormat("{0:#,##0} / {1:#,##0}", _dailyMissionData._currentDailyGamePlay, _dailyMissionData._descDailyGamePlay);
            _pointsLabel[index].text = _sb.ToString();
            if (_dailyMissionData._currentDailyGamePlay >= _dailyMissionData._descDailyGamePlay)
            {
                _numberBg[index].color = _numberBgColors[1];
                if (_missionClear[index] == false)
                {
                    _missionCount++;
                    _missionClear[index] = true;
                }
            }
            else
            {
                _numberBg[index].color = _numberBgColors[0];
            }
            index++;
        }
        // Same pattern; the text key selects the localized title that the desc value is formatted
        // into.
        if (_dailyMissionData._dailyMenuOpen == true)
        {
            _sb.Length = 0;
            _sb.AppendFormat(DataManager.Instance.GetGameText("dmmenuopen"), _dailyMissionData._descDailyMenuOpen);
            _title[index].text = _sb.ToString();
            _sliders[index].value = (float)_dailyMissionData._currentDailyMenuOpen / (float)_dailyMissionData._descDailyMenuOpen;
            _sb.Length = 0;
            _sb.AppendFormat("{0:#,##0} / {1:#,##0}", _dailyMissionData._currentDailyMenuOpen, _dailyMissionData._descDailyMenuOpen);
            _pointsLabel[index].text = _sb.ToString();
            if (_dailyMissionData._currentDailyMenuOpen >= _dailyMissionData._descDailyMenuOpen)
            {
                _numberBg[index].color = _numberBgColors[1];
                if (_missionClear[index] == false)
                {
                    _missionCount++;
                    _missionClear[index] = true;
                }
            }
            else
            {
                _numberBg[index].color = _numberBgColors[0];
            }
            index++;
        }
        // Same pattern; the label uses thousands separators, so 12000 shows as "12,000".
        if (_dailyMissionData._dailyMenuShare == true)
        {
            _sb.Length = 0;
            _sb.AppendFormat(DataManager.Instance.GetGameText("dmmenushare"), _dailyMissionData._descDailyMenuShare);
            _title[index].text = _sb.ToString();
            _sliders[index].value = (float)_dailyMissionData._currentDailyMenuShare / (float)_dailyMissionData._descDailyMenuShare;
            _sb.Length = 0;
            _sb.AppendFormat("{0:#,##0} / {1:#,##0}", _dailyMissionData._currentDailyMenuShare, _dailyMissionData._descDailyMenuShare);
            _pointsLabel[index].text = _sb.ToString();
            if (_dailyMissionData._currentDailyMenuShare >= _dailyMissionData._descDailyMenuShare)
            {
                _numberBg[index].color = _numberBgColors[1];
                if (_missionClear[index] == false)
                {
                    _missionCount++;
                    _missionClear[index] = true;
                }
            }
            else
            {
                _numberBg[index].color = _numberBgColors[0];
            }
            index++;
        }
        if (_dailyMissionData._dailyTowerShare == true)
        {
            _sb.Length = 0;
            _sb.AppendFormat(DataManager.Instance.GetGameText("dmtowershare"), _dailyMissionData._descDailyTowerShare);
            _title[index].text = _sb.ToString();
            _sliders[index].value = (float)_dailyMissionData._currentDailyTowerShare / (float)_dailyMissionData._descDailyTowerShare;
            _sb.Length = 0;
            _sb.AppendFormat("{0:#,##0} / {1:#,##0}", _dailyMissionData._currentDailyTowerShare, _dailyMissionData._descDailyTowerShare);
            _pointsLabel[index].text = _sb.ToString();
            if (_dailyMissionData._currentDailyTowerShare >= _dailyMissionData._descDailyTowerShare)
            {
                _numberBg[index].color = _numberBgColors[1];
                if (_missionClear[index] == false)
                {
                    _missionCount++;
                    _missionClear[index] = true;
                }
            }
            else
            {
                _numberBg[index].color = _numberBgColors[0];
            }
            index++;
        }
        // Same pattern; background colour flips to [1] on the refresh where current first reaches
        // desc.
        if (_dailyMissionData._dailyStatShare == true)
        {
            _sb.Length = 0;
            _sb.AppendFormat(DataManager.Instance.GetGameText("dmstatshare"), _dailyMissionData._descDailyStatShare);
            _title[index].text = _sb.ToString();
            _sliders[index].value = (float)_dailyMissionData._currentDailyStatShare / (float)_dailyMissionData._descDailyStatShare;
            _sb.Length = 0;
            _sb.AppendFormat("{0:#,##0} / {1:#,##0}", _dailyMissionData._currentDailyStatShare, _dailyMissionData._descDailyStatShare);
            _pointsLabel[index].text = _sb.ToString();
            if (_dailyMissionData._currentDailyStatShare >= _dailyMissionData._descDailyStatShare)
            {
                _numberBg[index].color = _numberBgColors[1];
                if (_missionClear[index] == false)
                {
                    _missionCount++;
                    _missionClear[index] = true;
                }
            }
            else
            {
                _numberBg[index].color = _numberBgColors[0];
            }
            index++;
        }
        if (_dailyMissionData._dailyShuffleUse == true)
        {
            _sb.Length = 0;
            _sb.AppendFormat(DataManager.Instance.GetGameText("dmshuffleuse"), _dailyMissionData._descDailyShuffleUse);
            _title[index].text = _sb.ToString();
            _sliders[index].value = (float)_dailyMissionData._currentDailyShuffleUse / (float)_dailyMissionData._descDailyShuffleUse;
            _sb.Length = 0;
            _sb.AppendFormat("{0:#,##0} / {1:#,##0}", _dailyMissionData._currentDailyShuffleUse, _dailyMissionData._descDailyShuffleUse);
            _pointsLabel[index].text = _sb.ToString();
            if (_dailyMissionData._currentDailyShuffleUse >= _dailyMissionData._descDailyShuffleUse)
            {
                _numberBg[index].color = _numberBgColors[1];
                if (_missionClear[index] == false)
                {
                    _missionCount++;
                    _missionClear[index] = true;
                }
            }
            else
            {
                _numberBg[index].color = _numberBgColors[0];
            }
            index++;
        }
        // Same pattern; a slot cleared earlier keeps its flag even if a later refresh reads a
        // lower value, so _missionCount does not drop.
        if (_dailyMissionData._dailyHintUse == true)
        {
            _sb.Length = 0;
            _sb.AppendFormat(DataManager.Instance.GetGameText("dmhintuse"), _dailyMissionData._descDailyHintUse);
            _title[index].text = _sb.ToString();
            _sliders[index].value = (float)_dailyMissionData._currentDailyHintUse / (float)_dailyMissionData._descDailyHintUse;
            _sb.Length = 0;
            _sb.AppendFormat("{0:#,##0} / {1:#,##0}", _dailyMissionData._currentDailyHintUse, _dailyMissionData._descDailyHintUse);
            _pointsLabel[index].text = _sb.ToString();
            if (_dailyMissionData._currentDailyHintUse >= _dailyMissionData._descDailyHintUse)
            {
                _numberBg[index].color = _numberBgColors[1];
                if (_missionClear[index] == false)
                {
                    _missionCount++;
                    _missionClear[index] = true;
                }
            }
            else
            {
                _numberBg[index].color = _numberBgColors[0];
            }
            index++;
        }
        if (_dailyMissionData._dailyUndoUse == true)
        {
            _sb.Length = 0;
            _sb.AppendFormat(DataManager.Instance.GetGameText("dmundouse"), _dailyMissionData._descDailyUndoUse);
            _title[index].text = _sb.ToString();
            _sliders[index].value = (float)_dailyMissionData._currentDailyUndoUse / (float)_dailyMissionData._descDailyUndoUse;
            _sb.Length = 0;
            _sb.AppendFormat("{0:#,##0} / {1:#,##0}", _dailyMissionData._currentDailyUndoUse, _dailyMissionData._descDailyUndoUse);
            _pointsLabel[index].text = _sb.ToString();
            if (_dailyMissionData._currentDailyUndoUse >= _dailyMissionData._descDailyUndoUse)
            {
                _numberBg[index].color = _numberBgColors[1];
                if (_missionClear[index] == false)
                {
                    _missionCount++;
                    _missionClear[index] = true;
                }
            }
            else
            {
                _numberBg[index].color = _numberBgColors[0];
            }
            index++;
        }
        // The text key differs from the field names here; the flag is _dailyGetStarRestaurant
        // while the values use the StarRestaurant pair.
        if (_dailyMissionData._dailyGetStarRestaurant == true)
        {
            _sb.Length = 0;
            _sb.AppendFormat(DataManager.Instance.GetGameText("dmstarrestaurant"), _dailyMissionData._descDailyStarRestaurant);
            _title[index].text = _sb.ToString();
            _sliders[index].value = (float)_dailyMissionData._currentDailyStarRestaurant / (float)_dailyMissionData._descDailyStarRestaurant;
            _sb.Length = 0;
            _sb.AppendFormat("{0:#,##0} / {1:#,##0}", _dailyMissionData._currentDailyStarRestaurant, _dailyMissionData._descDailyStarRestaurant);
            _pointsLabel[index].text = _sb.ToString();
            if (_dailyMissionData._currentDailyStarRestaurant >= _dailyMissionData._descDailyStarRestaurant)
            {
                _numberBg[index].color = _numberBgColors[1];
                if (_missionClear[index] == false)
                {
                    _missionCount++;
                    _missionClear[index] = true;
                }
            }
            else
            {
                _numberBg[index].color = _numberBgColors[0];
            }
            index++;
        }
        if (_dailyMissionData._dailyPlay3Card == true)
        {
            _sb.Length = 0;
            _sb.AppendFormat(DataManager.Instance.GetGameText("dm3cardplay"), _dailyMissionData._descDailyPlay3Card);
            _title[index].text = _sb.ToString();
            _sliders[index].value = (float)_dailyMissionData._currentDailyPlay3Card / (float)_dailyMissionData._descDailyPlay3Card;
            _sb.Length = 0;
            _sb.AppendFormat("{0:#,##0} / {1:#,##0}", _dailyMissionData._currentDailyPlay3Card, _dailyMissionData._descDailyPlay3Card);
            _pointsLabel[index].text = _sb.ToString();
            if (_dailyMissionData._currentDailyPlay3Card >= _dailyMissionData._descDailyPlay3Card)
            {
                _numberBg[index].color = _numberBgColors[1];
                if (_missionClear[index] == false)
                {
                    _missionCount++;
                    _missionClear[index] = true;
                }
            }
            else
            {
                _numberBg[index].color = _numberBgColors[0];
            }
            index++;
        }
        if (_dailyMissionData._dailyPlay1Card == true)
        {
            _sb.Length = 0;
            _sb.AppendFormat(DataManager.Instance.GetGameText("dm1cardplay"), _dailyMissionData._descDailyPlay1Card);
            _title[index].text = _sb.ToString();
            _sliders[index].value = (float)_dailyMissionData._currentDailyPlay1Card / (float)_dailyMissionData._descDailyPlay1Card;
            _sb.Length = 0;
            _sb.AppendFormat("{0:#,##0} / {1:#,##0}", _dailyMissionData._currentDailyPlay1Card, _dailyMissionData._descDailyPlay1Card);
            _pointsLabel[index].text = _sb.ToString();
            if (_dailyMissionData._currentDailyPlay1Card >= _dailyMissionData._descDailyPlay1Card)
            {
                _numberBg[index].color = _numberBgColors[1];
                if (_missionClear[index] == false)
                {
                    _missionCount++;
                    _missionClear[index] = true;
                }
            }
            else
            {
                _numberBg[index].color = _numberBgColors[0];
            }
            index++;
        }
        // Same pattern for the card deck change type.
        if (_dailyMissionData._dailyChangeCardDeck == true)
        {
            _sb.Length = 0;
            _sb.AppendFormat(DataManager.Instance.GetGameText("dmcardchange"), _dailyMissionData._descDailyChangeCardDeck);
            _title[index].text = _sb.ToString();
            _sliders[index].value = (float)_dailyMissionData._currentDailyChangeCardDeck / (float)_dailyMissionData._descDailyChangeCardDeck;
            _sb.Length = 0;
            _sb.AppendFormat("{0:#,##0} / {1:#,##0}", _dailyMissionData._currentDailyChangeCardDeck, _dailyMissionData._descDailyChangeCardDeck);
            _pointsLabel[index].text = _sb.ToString();
            if (_dailyMissionData._currentDailyChangeCardDeck >= _dailyMissionData._descDailyChangeCardDeck)
            {
                _numberBg[index].color = _numberBgColors[1];
                if (_missionClear[index] == false)
                {
                    _missionCount++;
                    _missionClear[index] = true;
                }
            }
            else
            {
                _numberBg[index].color = _numberBgColors[0];
            }
            index++;
        }
        if (_dailyMissionData._dailyTouchGuest == true)
        {
            _sb.Length = 0;
            _sb.AppendFormat(DataManager.Instance.GetGameText("dmtouchguest"), _dailyMissionData._descDailyTouchGuest);
            _title[index].text = _sb.ToString();
            _sliders[index].value = (float)_dailyMissionData._currentDailyTouchGuest / (float)_dailyMissionData._descDailyTouchGuest;
            _sb.Length = 0;
            _sb.AppendFormat("{0:#,##0} / {1:#,##0}", _dailyMissionData._currentDailyTouchGuest, _dailyMissionData._descDailyTouchGuest);
            _pointsLabel[index].text = _sb.ToString();
            if (_dailyMissionData._currentDailyTouchGuest >= _dailyMissionData._descDailyTouchGuest)
            {
                _numberBg[index].color = _numberBgColors[1];
                if (_missionClear[index] == false)
                {
                    _missionCount++;
                    _missionClear[index] = true;
                }
            }
            else
            {
                _numberBg[index].color = _numberBgColors[0];
            }
            index++;
        }
        // Same pattern for the shop visit type.
        if (_dailyMissionData._dailyVisitShop == true)
        {
            _sb.Length = 0;
            _sb.AppendFormat(DataManager.Instance.GetGameText("dmvisitshop"), _dailyMissionData._descDailyVisitShop);
            _title[index].text = _sb.ToString();
            _sliders[index].value = (float)_dailyMissionData._currentDailyVisitShop / (float)_dailyMissionData._descDailyVisitShop;
            _sb.Length = 0;
            _sb.AppendFormat("{0:#,##0} / {1:#,##0}", _dailyMissionData._currentDailyVisitShop, _dailyMissionData._descDailyVisitShop);
            _pointsLabel[index].text = _sb.ToString();
            if (_dailyMissionData._currentDailyVisitShop >= _dailyMissionData._descDailyVisitShop)
            {
                _numberBg[index].color = _numberBgColors[1];
                if (_missionClear[index] == false)
                {
                    _missionCount++;
                    _missionClear[index] = true;
                }
            }
            else
            {
                _numberBg[index].color = _numberBgColors[0];
            }
            index++;
        }
        if (_dailyMissionData._dailyVisitMoreGame == true)
        {
            _sb.Length = 0;
            _sb.AppendFormat(DataManager.Instance.GetGameText("dmvisitmoregame"), _dailyMissionData._descDailyVisitMoreGame);
            _title[index].text = _sb.ToString();
            _sliders[index].value = (float)_dailyMissionData._currentDailyVisitMoreGame / (float)_dailyMissionData._descDailyVisitMoreGame;
            _sb.Length = 0;
            _sb.AppendFormat("{0:#,##0} / {1:#,##0}", _dailyMissionData._currentDailyVisitMoreGame, _dailyMissionData._descDailyVisitMoreGame);
            _pointsLabel[index].text = _sb.ToString();
            if (_dailyMissionData._currentDailyVisitMoreGame >= _dailyMissionData._descDailyVisitMoreGame)
            {
                _numberBg[index].color = _numberBgColors[1];
                if (_missionClear[index] == false)
                {
                    _missionCount++;
                    _missionClear[index] = true;
                }
            }
            else
            {
                _numberBg[index].color = _numberBgColors[0];
            }
            index++;
        }
        if (_dailyMissionData._dailyVisitFanpage == true)
        {
            _sb.Length = 0;
            _sb.AppendFormat(DataManager.Instance.GetGameText("dmvisitfanpage"), _dailyMissionData._descDailyVisitFanpage);
            _title[index].text = _sb.ToString();
            _sliders[index].value = (float)_dailyMissionData._currentDailyVisitFanpage / (float)_dailyMissionData._descDailyVisitFanpage;
            _sb.Length = 0;
            _sb.AppendFormat("{0:#,##0} / {1:#,##0}", _dailyMissionData._currentDailyVisitFanpage, _dailyMissionData._descDailyVisitFanpage);
            _pointsLabel[index].text = _sb.ToString();
            if (_dailyMissionData._currentDailyVisitFanpage >= _dailyMissionData._descDailyVisitFanpage)
            {
                _numberBg[index].color = _numberBgColors[1];
                if (_missionClear[index] == false)
                {
                    _missionCount++;
                    _missionClear[index] = true;
                }
            }
            else
            {
                _numberBg[index].color = _numberBgColors[0];
            }
            index++;
        }

        
        // From here on the text keys have no "dm" prefix, but each slot is filled the same way.
        if (_dailyMissionData._dailySaveData == true)
        {
            _sb.Length = 0;
            _sb.AppendFormat(DataManager.Instance.GetGameText("savegamedata"), _dailyMissionData._descDailySaveData);
            _title[index].text = _sb.ToString();
            _sliders[index].value = (float)_dailyMissionData._currentDailySaveData / (float)_dailyMissionData._descDailySaveData;
            _sb.Length = 0;
            _sb.AppendFormat("{0:#,##0} / {1:#,##0}", _dailyMissionData._currentDailySaveData, _dailyMissionData._descDailySaveData);
            _pointsLabel[index].text = _sb.ToString();
            if (_dailyMissionData._currentDailySaveData >= _dailyMissionData._descDailySaveData)
            {
                _numberBg[index].color = _numberBgColors[1];
                if (_missionClear[index] == false)
                {
                    _missionCount++;
                    _missionClear[index] = true;
                }
            }
            else
            {
                _numberBg[index].color = _numberBgColors[0];
            }
            index++;
        }

        // Same pattern for the table change type.
        if (_dailyMissionData._dailyTableChange == true)
        {
            _sb.Length = 0;
            _sb.AppendFormat(DataManager.Instance.GetGameText("tablechange"), _dailyMissionData._descDailyTableChange);
            _title[index].text = _sb.ToString();
            _sliders[index].value = (float)_dailyMissionData._currentDailyTableChange / (float)_dailyMissionData._descDailyTableChange;
            _sb.Length = 0;
            _sb.AppendFormat("{0:#,##0} / {1:#,##0}", _dailyMissionData._currentDailyTableChange, _dailyMissionData._descDailyTableChange);
            _pointsLabel[index].text = _sb.ToString();
            if (_dailyMissionData._currentDailyTableChange >= _dailyMissionData._descDailyTableChange)
            {
                _numberBg[index].color = _numberBgColors[1];
                if (_missionClear[index] == false)
                {
                    _missionCount++;
                    _missionClear[index] = true;
                }
            }
            else
            {
                _numberBg[index].color = _numberBgColors[0];
            }
            index++;
        }

        // Same pattern for the one-game star type.
        if (_dailyMissionData._dailyOneGameStar == true)
        {
            _sb.Length = 0;
            _sb.AppendFormat(DataManager.Instance.GetGameText("onegamestar"), _dailyMissionData._descDailyOneGameStar);
            _title[index].text = _sb.ToString();
            _sliders[index].value = (float)_dailyMissionData._currentDailyOneGameStar / (float)_dailyMissionData._descDailyOneGameStar;
            _sb.Length = 0;
            _sb.AppendFormat("{0:#,##0} / {1:#,##0}", _dailyMissionData._currentDailyOneGameStar, _dailyMissionData._descDailyOneGameStar);
            _pointsLabel[index].text = _sb.ToString();
            if (_dailyMissionData._currentDailyOneGameStar >= _dailyMissionData._descDailyOneGameStar)
            {
                _numberBg[index].color = _numberBgColors[1];
                if (_missionClear[index] == false)
                {
                    _missionCount++;
                    _missionClear[index] = true;
                }
            }
            else
            {
                _numberBg[index].color = _numberBgColors[0];
            }
            index++;
        }

        // Same pattern for the no-retry win type.
        if (_dailyMissionData._dailyNoRetryWin == true)
        {
            _sb.Length = 0;
            _sb.AppendFormat(DataManager.Instance.GetGameText("noretrywin"), _dailyMissionData._descDailyNoRetryWin);
            _title[index].text = _sb.ToString();
            _sliders[index].value = (float)_dailyMissionData._currentDailyNoRetryWin / (float)_dailyMissionData._descDailyNoRetryWin;
            _sb.Length = 0;
            _sb.AppendFormat("{0:#,##0} / {1:#,##0}", _dailyMissionData._currentDailyNoRetryWin, _dailyMissionData._descDailyNoRetryWin);
            _pointsLabel[index].text = _sb.ToString();
            if (_dailyMissionData._currentDailyNoRetryWin >= _dailyMissionData._descDailyNoRetryWin)
            {
                _numberBg[index].color = _numberBgColors[1];
                if (_missionClear[index] == false)
                {
                    _missionCount++;
                    _missionClear[index] = true;
                }
            }
            else
            {
                _numberBg[index].color = _numberBgColors[0];
            }
            index++;
        }

        // Last type in the order, so it gets a slot only if fewer than three earlier types are
        // enabled.
        if (_dailyMissionData._dailyTouchBear == true)
        {
            _sb.Length = 0;
            _sb.AppendFormat(DataManager.Instance.GetGameText("touchbear"), _dailyMissionData._descDailyTouchBear);
            _title[index].text = _sb.ToString();
            _sliders[index].value = (float)_dailyMissionData._currentDailyTouchBear / (float)_dailyMissionData._descDailyTouchBear;
            _sb.Length = 0;
            _sb.AppendFormat("{0:#,##0} / {1:#,##0}", _dailyMissionData._currentDailyTouchBear, _dailyMissionData._descDailyTouchBear);
            _pointsLabel[index].text = _sb.ToString();
            if (_dailyMissionData._currentDailyTouchBear >= _dailyMissionData._descDailyTouchBear)
            {
                _numberBg[index].color = _numberBgColors[1];
                if (_missionClear[index] == false)
                {
                    _missionCount++;
                    _missionClear[index] = true;
                }
            }
            else
            {
                _numberBg[index].color = _numberBgColors[0];
            }
            index++;
        }

        // The reward unlocks when three slots are cleared and the reward has not been claimed;
        // once the claim sets _isGetRewardDailyMission, every later refresh keeps the button
        // locked.
        if (_missionCount >= 3 && _dailyMissionData._isGetRewardDailyMission == false)
        {
            SwitchRewardBtn(true);
        }
        else
        {
            SwitchRewardBtn(false);
        }
    }

    /// <summary>
    /// true unlocks the button: the lock sprite is hidden, the label takes colour [0] and the
    /// collider accepts taps. false shows the lock, uses colour [1] and disables the collider, so
    /// taps are not received.
    /// </summary>
    private void SwitchRewardBtn(bool value)
    {
        _lockSpr.enabled = !value;
        _rewardBtnLabel.color = _lockSpr.enabled ? _rewardBtnLabelColor[1] : _rewardBtnLabelColor[0];
        _getDailyMissionBtn.enabled = value;
    }

    /// <summary>
    /// Pushes a message popup that ignores the back key and shows the reward. Hint, undo and
    /// shuffle each get the database manager's reward count, and stars get its star count, all
    /// times msgMultiple (1 here). A reward count of 2 and a star count of 5 give 2 of each item
    /// plus 5 stars. The reward is granted in the callback, not here.
    /// </summary>
    public void OnClickGetReward()
    {
        int msgMultiple = 1;

        UIPopupPushMessage popup = (UIPopupPushMessage)Push("ui_popup_pushmessage", true);
        popup.IsKeyBackUsed = false;

        var item = new CRecieveItem();
        item.SetHint(FirebaseDatabaseManager.Instance._dailyMissionRewardCount*msgMultiple);
        item.SetUndo(FirebaseDatabaseManager.Instance._dailyMissionRewardCount * msgMultiple);
        item.SetShuffle(FirebaseDatabaseManager.Instance._dailyMissionRewardCount * msgMultiple);
        item.SetStar(FirebaseDatabaseManager.Instance._dailyMissionStarCount * msgMultiple);

        popup.Init(item);

        // The callback pops the message popup first. An OK result grants nothing, and only a
        // Custom result with param 1 applies the reward.
        popup.onPopupMessage = (popupBase) =>
        {
            Pop(popupBase);

            if (popupBase.popupParam.msg == UIPopupMsg.OK)
            {
                // nothing
            }
            else if (popupBase.popupParam.msg == UIPopupMsg.Custom)
            {
                switch (popupBase.popupParam.param)
                {
                    case 1:
                        // Each item is added only when its amount is positive, and its bottom bar
                        // counter is refreshed right after.
                        if (item._hint > 0)
                        {
                            AppManager.Instance.SetHintItem(item._hint);
                            BotUI.Instance.SetHint();
                        }
                        if (item._undo > 0)
                        {
                            AppManager.Instance.SetUndoItem(item._undo);
                            BotUI.Instance.SetUndo();
                        }
                        if (item._shuffle > 0)
                        {
                            AppManager.Instance.SetShuffleItem(item._shuffle);
                            BotUI.Instance.SetShuffle();
                        }
                        if (item._star > 0)
                        {
                            AppManager.Instance.SetStarAdd(item._star, true);
                        }
                        // The claim is recorded before UserInfoSave, so the saved state already
                        // includes it.
                        AppManager.Instance.UserDailyMission.SetGetRewardDailyMission(true);
                        AppManager.Instance.UserInfoSave();
                        // Item.Init runs only after its amounts have been applied.
                        item.Init();
                        // Refreshing re-runs the unlock check, which now sees the claim and locks
                        // the button.
                        RefreshDailyMissionValue();
                        break;
                }
            }
        };
    }

    /// <summary>
    /// Tab taps are ignored while IsKeyBackUsed is false, which PlayStarUpProc keeps for its whole
    /// run.
    /// </summary>
    public void OnClickDailyBtn()
    {
        if(IsKeyBackUsed == false)
        {
            return;
        }
        _missionKind = MISSION_KIND.DAILY;
        CheckMissionPopup();
    }

    /// <summary>
    /// Same guard as the daily tab, then a switch to the main mission list.
    /// </summary>
    public void OnClickAchieveBtn()
    {
        if (IsKeyBackUsed == false)
        {
            return;
        }
        _missionKind = MISSION_KIND.MAIN;
        CheckMissionPopup();
    }

    /// <summary>
    /// _isStarUp is set before the coroutine starts, so it reads true as soon as this returns.
    /// </summary>
    public void PlayStarUp(int start, int count, Transform startTr)
    {
        _isStarUp = true;
        StartCoroutine(PlayStarUpProc(start, count, startTr));
    }
    
    /// <summary>
    /// Locks back and tab input, then takes one pooled effect per frame from startTr. The visual
    /// count is capped at 20 while the full amount is kept for the display: 35 stars make 20
    /// effects and a top bar lerp from start to start+35. After about 0.6 s of frame time it
    /// refreshes the bottom bar notices and unlocks input.
    /// </summary>
    IEnumerator PlayStarUpProc(int start, int count, Transform startTr)
    {
        IsKeyBackUsed = false;
        ComboStarGroup combo = null;

        int reward = count;
        count = Mathf.Min(count, 20);

        while (count > 0)
        {
            combo = (ComboStarGroup)ObjectPool.Instance.GetObject(POOL_NAME.COMBOSTARGROUP);
            combo.SetPosition(startTr, 0.5f);
            count--;
            yield return null;
        }

        float fs = 0f;
        while (fs < 0.6f)
        {
            fs += Time.deltaTime;
            yield return null;
        }

        // The top bar animates to start + reward, not to the capped count.
        TopUI.Instance.RefreshStarLerp(start, start + reward);

        BotUI.Instance.CheckCardNoti();
        BotUI.Instance.CheckMissionNoti();

        IsKeyBackUsed = true;
        _isStarUp = false;
    }

    /// <summary>
    /// While locked it returns false and leaves the popup open. Otherwise it clears the combo panel
    /// and ends the countdown, sets param 1 and shows the full banner if SetRewarded was called,
    /// then closes through the cancel path and returns true.
    /// </summary>
    public override bool OnKeyBack()
    {
        if (IsKeyBackUsed == false)
            return IsKeyBackUsed;


        TopUI.Instance.SwitchComboPanel(null);
        _isOpen = false;

        if (_isRewarded)
        {
            popupParam.param = 1;
            AdsManager.Instance.ShowFullBanner(true);
        }
        OnPopupCancel();
        return IsKeyBackUsed;
    }

    /// <summary>
    /// Same guard and cleanup as OnKeyBack, but closes through the custom path, so the opener gets
    /// a Custom result instead of a cancel.
    /// </summary>
    public void OnClickClose()
    {
        if (IsKeyBackUsed == false)
            return;


        TopUI.Instance.SwitchComboPanel(null);
        _isOpen = false;

        if (_isRewarded)
        {
            AdsManager.Instance.ShowFullBanner(true);
            popupParam.param = 1;
        }
        OnPopupCustom();
    }

    /// <summary>
    /// Only sets the flag read by the two close paths; nothing in this class clears it.
    /// </summary>
    public void SetRewarded()
    {
        _isRewarded = true;
    }
}
