/*
 * Tracks one player's daily missions: a refresh deadline, which three of twenty-eight missions are
 * active, each mission's target, and the progress toward it. InitDailyMission checks the deadline
 * against AppManager's clock. When the deadline has passed or was never set, it calls NewMission,
 * which picks a difficulty level, loads targets through SetLevelData, resets progress with
 * InitDailyMissionValue, and then draws two core missions and one pool mission. Callers report
 * events through the four UpdateDailyMission methods, which raise only active counters and cap
 * them at their targets. CanRewardDailyMission decides whether the reward may be claimed, and once
 * _isGetRewardDailyMission is set the four update methods stop changing progress until the next
 * refresh.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Unity serializes the public fields of a [Serializable] class, so this whole state is stored with
/// the user data; NewMission and SetLevelData call AppManager.UserInfoSave after changing it.
/// </summary>
[Serializable]
public class UserDailyMissionData
{
	/// <summary>
	/// DateTime ticks of the next refresh moment, always a midnight built from AppManager.Now; zero
	/// means no missions have been generated yet, and InitDailyMission treats that as due.
	/// </summary>
	public long _dailyMissionTime;
	/// <summary>
	/// The _daily* flags mark which missions are active; InitDailyMissionValue clears all
	/// twenty-eight and NewMission then sets three of them to true.
	/// </summary>
	public bool _dailyCoin;
	public bool _dailyContinueWin;
	public bool _dailyTimeAttack;
	public bool _dailyWinsInARow;
	public bool _dailyGetStar;
	public bool _dailyComboRun;
	public bool _dailyAds;
	public bool _dailyGamePlay;
	public bool _dailyMenuOpen;
	public bool _dailyMenuShare;
	public bool _dailyTowerShare;
	public bool _dailyStatShare;
	public bool _dailyShuffleUse;
	public bool _dailyHintUse;
	public bool _dailyUndoUse;
	public bool _dailyGetStarRestaurant;
	public bool _dailyPlay3Card;
	public bool _dailyPlay1Card;
	public bool _dailyChangeCardDeck;
	public bool _dailyTouchGuest;
	public bool _dailyVisitShop;
	public bool _dailyVisitMoreGame;
	public bool _dailyVisitFanpage;
	public bool _dailySaveData;
	public bool _dailyTableChange;
	public bool _dailyOneGameStar;
	public bool _dailyNoRetryWin;
	public bool _dailyTouchBear;
	/// <summary>
	/// The _desc* fields are targets loaded from the level table by SetLevelData. For time attack
	/// the value is a time limit that a single result must not exceed, not a count; see
	/// UpdateDailyMission.
	/// </summary>
	public int _descDailyCoin;
	public int _descDailyContinueWin;
	public int _descDailyTimeAttack;
	public int _descDailyWinsInARow;
	public int _descDailyGetStar;
	public int _descDailyComboRun;
	public int _descDailyAds;
	public int _descDailyGamePlay;
	public int _descDailyMenuOpen;
	public int _descDailyMenuShare;
	public int _descDailyTowerShare;
	public int _descDailyStatShare;
	public int _descDailyShuffleUse;
	public int _descDailyHintUse;
	public int _descDailyUndoUse;
	public int _descDailyStarRestaurant;
	public int _descDailyPlay3Card;
	public int _descDailyPlay1Card;
	public int _descDailyChangeCardDeck;
	public int _descDailyTouchGuest;
	public int _descDailyVisitShop;
	public int _descDailyVisitMoreGame;
	public int _descDailyVisitFanpage;
	public int _descDailySaveData;
	public int _descDailyTableChange;
	public int _descDailyOneGameStar;
	public int _descDailyNoRetryWin;
	public int _descDailyTouchBear;
	/// <summary>
	/// The _current* fields are progress counters. The update methods clamp each one to its _desc*
	/// target, except time attack, which counts qualifying runs up to a fixed 3.
	/// </summary>
	public int _currentDailyCoin;
	public int _currentDailyContinueWin;
	public int _currentDailyTimeAttack;
	public int _currentDailyWinsInARow;
	public int _currentDailyGetStar;
	public int _currentDailyComboRun;
	public int _currentDailyAds;
	public int _currentDailyGamePlay;
	public int _currentDailyMenuOpen;
	public int _currentDailyMenuShare;
	public int _currentDailyTowerShare;
	public int _currentDailyStatShare;
	public int _currentDailyShuffleUse;
	public int _currentDailyHintUse;
	public int _currentDailyUndoUse;
	public int _currentDailyStarRestaurant;
	public int _currentDailyPlay3Card;
	public int _currentDailyPlay1Card;
	public int _currentDailyChangeCardDeck;
	public int _currentDailyTouchGuest;
	public int _currentDailyVisitShop;
	public int _currentDailyVisitMoreGame;
	public int _currentDailyVisitFanpage;
	public int _currentDailySaveData;
	public int _currentDailyTableChange;
	public int _currentDailyOneGameStar;
	public int _currentDailyNoRetryWin;
	public int _currentDailyTouchBear;
	/// <summary>
	/// Last streak value passed to SetDailyWiningStreakPoint; wins-in-a-row progress is copied from
	/// it rather than accumulated.
	/// </summary>
	public int _dailyMissionWinningStreakPoint;
	/// <summary>
	/// Set once the reward has been claimed. It makes all four update methods return false and
	/// CanRewardDailyMission return false until InitDailyMissionValue clears it.
	/// </summary>
	public bool _isGetRewardDailyMission;
	/// <summary>
	/// Index into each ExportDailyMission row's level array, chosen by SetDailyMissionLevel.
	/// </summary>
	public int _dailyMissionLevel;

	/// <summary>
	/// Caps the level at 3 but sets no lower bound, so the caller must pass zero or more for
	/// SetLevelData's array lookup. NewMission passes the highest unlocked cook store ID minus one:
	/// ID 6 gives 5, which is capped to 3, and ID 2 gives 1.
	/// </summary>
	public void SetDailyMissionLevel(int value)
	{
		value = Mathf.Min(value, 3);
		_dailyMissionLevel = value;
	}

	public void SetGetRewardDailyMission(bool value)
	{
		_isGetRewardDailyMission = value;
	}

	public void SetDailyMissionTime(long time)
	{
		_dailyMissionTime = time;
	}

	/// <summary>
	/// The flag, progress and target setters below only store their value, with no clamping and no
	/// check of the claimed flag; bounds come from the methods that call them.
	/// </summary>
	public void SetDailyCoin(bool value)
	{
		_dailyCoin = value;
	}

	public void SetDailyContinueWin(bool value)
	{
		_dailyContinueWin = value;
	}

	public void SetDailyTimeAttack(bool value)
	{
		_dailyTimeAttack = value;
	}

	public void SetDailyWinsInARow(bool value)
	{
		_dailyWinsInARow = value;
	}

	public void SetDailyGetStar(bool value)
	{
		_dailyGetStar = value;
	}

	public void SetDailyComboRun(bool value)
	{
		_dailyComboRun = value;
	}

	public void SetDailyAds(bool value)
	{
		_dailyAds = value;
	}

	public void SetDailyGamePlay(bool value)
	{
		_dailyGamePlay = value;
	}

	public void SetDailyMenuOpen(bool value)
	{
		_dailyMenuOpen = value;
	}

	public void SetDailyMenuShare(bool value)
	{
		_dailyMenuShare = value;
	}

	public void SetDailyTowerShare(bool value)
	{
		_dailyTowerShare = value;
	}

	public void SetDailyStatShare(bool value)
	{
		_dailyStatShare = value;
	}

	public void SetDailyShuffle(bool value)
	{
		_dailyShuffleUse = value;
	}

	public void SetDailyHint(bool value)
	{
		_dailyHintUse = value;
	}

	public void SetDailyUndo(bool value)
	{
		_dailyUndoUse = value;
	}

	public void SetDailyGetStarRestaurant(bool value)
	{
		_dailyGetStarRestaurant = value;
	}

	public void SetDailyPlay3Card(bool value)
	{
		_dailyPlay3Card = value;
	}

	public void SetDailyPlay1Card(bool value)
	{
		_dailyPlay1Card = value;
	}

	public void SetDailyChangeCardDeck(bool value)
	{
		_dailyChangeCardDeck = value;
	}

	public void SetDailyTouchGuest(bool value)
	{
		_dailyTouchGuest = value;
	}

	public void SetDailyVisitShop(bool value)
	{
		_dailyVisitShop = value;
	}

	public void SetDailyVisitMoreGame(bool value)
	{
		_dailyVisitMoreGame = value;
	}

	public void SetDailyVisitFanpage(bool value)
	{
		_dailyVisitFanpage = value;
	}

	public void SetDailySaveData(bool value)
	{
		_dailySaveData = value;
	}

	public void SetDailyTableChange(bool value)
	{
		_dailyTableChange = value;
	}

	public void SetDailyOneGameStar(bool value)
	{
		_dailyOneGameStar = value;
	}

	public void SetDailyNoRetryWin(bool value)
	{
		_dailyNoRetryWin = value;
	}

	public void SetDailyTouchBear(bool value)
	{
		_dailyTouchBear = value;
	}

	/// <summary>
	/// Progress setters; the capping at each target is done by the UpdateDailyMission methods
	/// before they call these.
	/// </summary>
	public void SetCurrentDailyCoin(int value)
	{
		_currentDailyCoin = value;
	}

	public void SetCurrentDailyContinueWin(int value)
	{
		_currentDailyContinueWin = value;
	}

	public void SetCurrentDailyTimeAttack(int value)
	{
		_currentDailyTimeAttack = value;
	}

	public void SetCurrentDailyWinsInARow(int value)
	{
		_currentDailyWinsInARow = value;
	}

	public void SetCurrentDailyGetStar(int value)
	{
		_currentDailyGetStar = value;
	}

	public void SetCurrentDailyComboRun(int value)
	{
		_currentDailyComboRun = value;
	}

	public void SetCurrentDailyAds(int value)
	{
		_currentDailyAds = value;
	}

	public void SetCurrentDailyGamePlay(int value)
	{
		_currentDailyGamePlay = value;
	}

	public void SetCurrentDailyMenuOpen(int value)
	{
		_currentDailyMenuOpen = value;
	}

	public void SetCurrentDailyMenuShare(int value)
	{
		_currentDailyMenuShare = value;
	}

	public void SetCurrentDailyTowerShare(int value)
	{
		_currentDailyTowerShare = value;
	}

	public void SetCurrentDailyStatShare(int value)
	{
		_currentDailyStatShare = value;
	}

	public void SetCurrentDailyShuffle(int value)
	{
		_currentDailyShuffleUse = value;
	}

	public void SetCurrentDailyHint(int value)
	{
		_currentDailyHintUse = value;
	}

	public void SetCurrentDailyUndo(int value)
	{
		_currentDailyUndoUse = value;
	}

	/// <summary>
	/// Writes _currentDailyStarRestaurant, the counter CanRewardDailyMission compares with
	/// _descDailyStarRestaurant.
	/// </summary>
	public void SetCurrentDailyGetStarRestaurant(int value)
	{
		_currentDailyStarRestaurant = value;
	}

	public void SetCurrentDailyPlay3Card(int value)
	{
		_currentDailyPlay3Card = value;
	}

	public void SetCurrentDailyPlay1Card(int value)
	{
		_currentDailyPlay1Card = value;
	}

	public void SetCurrentDailyChangeCardDeck(int value)
	{
		_currentDailyChangeCardDeck = value;
	}

	public void SetCurrentDailyTouchGuest(int value)
	{
		_currentDailyTouchGuest = value;
	}

	public void SetCurrentDailyVisitShop(int value)
	{
		_currentDailyVisitShop = value;
	}

	public void SetCurrentDailyVisitMoreGame(int value)
	{
		_currentDailyVisitMoreGame = value;
	}

	public void SetCurrentDailyVisitFanPage(int value)
	{
		_currentDailyVisitFanpage = value;
	}

	public void SetCurrentDailySaveData(int value)
	{
		_currentDailySaveData = value;
	}

	public void SetCurrentDailyTableChange(int value)
	{
		_currentDailyTableChange = value;
	}

	public void SetCurrentDailyOneGameStar(int value)
	{
		_currentDailyOneGameStar = value;
	}

	public void SetCurrentDailyNoRetryWin(int value)
	{
		_currentDailyNoRetryWin = value;
	}

	public void SetCurrentDailyTouchBear(int value)
	{
		_currentDailyTouchBear = value;
	}

	/// <summary>
	/// Target setters, filled by SetLevelData from the level table for the current
	/// _dailyMissionLevel.
	/// </summary>
	public void SetDescDailyCoin(int value)
	{
		_descDailyCoin = value;
	}

	public void SetDescDailyContinueWin(int value)
	{
		_descDailyContinueWin = value;
	}

	public void SetDescDailyTimeAttack(int value)
	{
		_descDailyTimeAttack = value;
	}

	public void SetDescDailyWinsInARow(int value)
	{
		_descDailyWinsInARow = value;
	}

	public void SetDescDailyGetStar(int value)
	{
		_descDailyGetStar = value;
	}

	public void SetDescDailyComboRun(int value)
	{
		_descDailyComboRun = value;
	}

	public void SetDescDailyAds(int value)
	{
		_descDailyAds = value;
	}

	public void SetDescDailyGamePlay(int value)
	{
		_descDailyGamePlay = value;
	}

	public void SetDescDailyMenuOpen(int value)
	{
		_descDailyMenuOpen = value;
	}

	public void SetDescDailyMenuShare(int value)
	{
		_descDailyMenuShare = value;
	}

	public void SetDescDailyTowerShare(int value)
	{
		_descDailyTowerShare = value;
	}

	public void SetDescDailyStatShare(int value)
	{
		_descDailyStatShare = value;
	}

	public void SetDescDailyShuffle(int value)
	{
		_descDailyShuffleUse = value;
	}

	public void SetDescDailyHint(int value)
	{
		_descDailyHintUse = value;
	}

	public void SetDescDailyUndo(int value)
	{
		_descDailyUndoUse = value;
	}

	public void SetDescDailyGetStarRestaurant(int value)
	{
		_descDailyStarRestaurant = value;
	}

	public void SetDescDailyPlay3Card(int value)
	{
		_descDailyPlay3Card = value;
	}

	public void SetDescDailyPlay1Card(int value)
	{
		_descDailyPlay1Card = value;
	}

	public void SetDescDailyChangeCardDeck(int value)
	{
		_descDailyChangeCardDeck = value;
	}

	public void SetDescDailyTouchGuest(int value)
	{
		_descDailyTouchGuest = value;
	}

	public void SetDescDailyVisitShop(int value)
	{
		_descDailyVisitShop = value;
	}

	public void SetDescDailyVisitMoreGame(int value)
	{
		_descDailyVisitMoreGame = value;
	}

	public void SetDescDailyVisitFanpage(int value)
	{
		_descDailyVisitFanpage = value;
	}

	public void SetDescDailySaveData(int value)
	{
		_descDailySaveData = value;
	}

	public void SetDescDailyTableChange(int value)
	{
		_descDailyTableChange = value;
	}

	public void SetDescDailyOneGameStar(int value)
	{
		_descDailyOneGameStar = value;
	}

	public void SetDescDailyNoRetryWin(int value)
	{
		_descDailyNoRetryWin = value;
	}

	public void SetDescDailyTouchBear(int value)
	{
		_descDailyTouchBear = value;
	}

	/// <summary>
	/// Records the current win streak and mirrors it into wins-in-a-row progress. It runs whether
	/// or not that mission is active and whether or not the reward was claimed.
	/// </summary>
	public void SetDailyWiningStreakPoint(int value)
	{
		_dailyMissionWinningStreakPoint = value;
		// Progress follows the streak only while it is below the target, so reaching the target
		// locks it in. With a target of 3, streaks of 2, 0, 3, 0 leave progress at 2, 0, 3, 3.
		if (_currentDailyWinsInARow < _descDailyWinsInARow)
		{
			_currentDailyWinsInARow = value;
		}
	}

	/// <summary>
	/// Clears every active flag, every progress counter, the streak point and the claimed flag. It
	/// leaves targets, level and deadline untouched, so the targets just loaded by SetLevelData in
	/// NewMission survive.
	/// </summary>
	public void InitDailyMissionValue()
	{
		_dailyCoin = false;
		_dailyContinueWin = false;
		_dailyTimeAttack = false;
		_dailyWinsInARow = false;
		_dailyGetStar = false;
		_dailyComboRun = false;
		_dailyAds = false;
		_dailyGamePlay = false;
		_dailyMenuOpen = false;
		_dailyMenuShare = false;
		_dailyTowerShare = false;
		_dailyStatShare = false;
		_dailyShuffleUse = false;
		_dailyHintUse = false;
		_dailyUndoUse = false;
		_dailyGetStarRestaurant = false;
		_dailyPlay3Card = false;
		_dailyPlay1Card = false;
		_dailyChangeCardDeck = false;
		_dailyTouchGuest = false;
		_dailyVisitShop = false;
		_dailyVisitMoreGame = false;
		_dailyVisitFanpage = false;
		_dailySaveData = false;
		_dailyTableChange = false;
		_dailyOneGameStar = false;
		_dailyNoRetryWin = false;
		_dailyTouchBear = false;
		_currentDailyCoin = 0;
		_currentDailyContinueWin = 0;
		_currentDailyTimeAttack = 0;
		_currentDailyWinsInARow = 0;
		_currentDailyGetStar = 0;
		_currentDailyComboRun = 0;
		_currentDailyAds = 0;
		_currentDailyGamePlay = 0;
		_currentDailyMenuOpen = 0;
		_currentDailyMenuShare = 0;
		_currentDailyTowerShare = 0;
		_currentDailyStatShare = 0;
		_currentDailyShuffleUse = 0;
		_currentDailyHintUse = 0;
		_currentDailyUndoUse = 0;
		_currentDailyStarRestaurant = 0;
		_currentDailyPlay3Card = 0;
		_currentDailyPlay1Card = 0;
		_currentDailyChangeCardDeck = 0;
		_currentDailyTouchGuest = 0;
		_currentDailyVisitShop = 0;
		_currentDailyVisitMoreGame = 0;
		_currentDailyVisitFanpage = 0;
		_currentDailySaveData = 0;
		_currentDailyTableChange = 0;
		_currentDailyOneGameStar = 0;
		_currentDailyNoRetryWin = 0;
		_currentDailyTouchBear = 0;
		_dailyMissionWinningStreakPoint = 0;
		_isGetRewardDailyMission = false;
	}

	/// <summary>
	/// Returns true when it generated a fresh mission set and false when the current set is still
	/// valid. It relies on AppManager.Now for the current time.
	/// </summary>
	public bool InitDailyMission()
	{
		DateTime dateTime = UnitySingleton<AppManager>.Instance.Now;
		// Never initialised: schedule the first refresh and build missions right away.
		if (_dailyMissionTime == 0L)
		{
			dateTime = dateTime.AddDays(1.0);
			// Truncating tomorrow to its date gives the next midnight. A check at 14:30 sets the
			// deadline to 00:00 of the following day, so sets roll over at midnight no matter when
			// they were made.
			dateTime = new DateTime(dateTime.Year, dateTime.Month, dateTime.Day);
			SetDailyMissionTime(dateTime.Ticks);
			NewMission();
			return true;
		}
		// The comparison is strict, so a check at exactly the deadline tick keeps the current set;
		// any later check rebuilds it with the same next-midnight rule.
		if (dateTime.Ticks > _dailyMissionTime)
		{
			dateTime = dateTime.AddDays(1.0);
			dateTime = new DateTime(dateTime.Year, dateTime.Month, dateTime.Day);
			SetDailyMissionTime(dateTime.Ticks);
			NewMission();
			return true;
		}
		return false;
	}

	/// <summary>
	/// Builds a new day's missions. Level must be set before SetLevelData, which indexes by it, and
	/// SetLevelData must run before the three picks, because InitDailyMissionValue resets flags and
	/// progress but keeps targets.
	/// </summary>
	public void NewMission()
	{
		SetDailyMissionLevel(UnitySingleton<DataManager>.Instance.GetCookStoreUnlockMaxID() - 1);
		SetLevelData();
		InitDailyMissionValue();
		List<int> coreIds = new List<int>();
		List<int> poolIds = new List<int>();
		// Ids 0 to 5 form the core set, handled by the first switch below, from which two missions
		// are drawn.
		for (int i = 0; i < 6; i++)
		{
			coreIds.Add(i);
		}
		// Ids 6 to 27 are candidates for the single pool slot. Each case below skips an id that
		// the current state rules out, and any id without a case is kept.
		for (int j = 6; j < 28; j++)
		{
			switch ((DAILY_MISSION)j)
			{
			case DAILY_MISSION.SHOW_ADS:
				// The ad mission is left out when the player owns the no-ads item or there is no
				// next restaurant.
				if (UnitySingleton<AppManager>.Instance.UserOption.hasNoAdsItem || !UICookingTower.Instance.IsExistNextRestaurant)
				{
					continue;
				}
				break;
			// These two ids are never added to the pool.
			case DAILY_MISSION.MENUOPEN:
			case DAILY_MISSION.MENUSHARE:
				continue;
			case DAILY_MISSION.TOWERSHARE:
			case DAILY_MISSION.STATSHARE:
			case DAILY_MISSION.VISIT_MOREGAME:
			case DAILY_MISSION.VISIT_FANPAGE:
				// Share and visit missions are offered only while the highest unlocked store ID is
				// 2 or less, and the restaurant star mission only above that, so the two groups
				// are never eligible together.
				if (UnitySingleton<DataManager>.Instance.GetCookStoreUnlockMaxID() > 2)
				{
					continue;
				}
				break;
			case DAILY_MISSION.GETSTAR_RESTAURANT:
				if (UnitySingleton<DataManager>.Instance.GetCookStoreUnlockMaxID() <= 2)
				{
					continue;
				}
				break;
			case DAILY_MISSION.SAVE_DATA:
				// Not offered while autoSync is on.
				if (UnitySingleton<AppManager>.Instance.UserOption.autoSync)
				{
					continue;
				}
				break;
			}
			poolIds.Add(j);
		}
		int index = 0;
		// Three draws in total: k = 0 and 1 take from coreIds, and k = 2 takes from poolIds.
		for (int k = 0; k < 3; k++)
		{
			if (k < 2)
			{
				// Random.Range with int arguments excludes the upper bound, so the first core draw
				// picks an index from 0 to 5 and the second from 0 to 4.
				index = UnityEngine.Random.Range(0, coreIds.Count);
				switch ((DAILY_MISSION)coreIds[index])
				{
				case DAILY_MISSION.GET_COIN:
					SetDailyCoin(value: true);
					break;
				case DAILY_MISSION.CONTINUE_WIN:
					SetDailyContinueWin(value: true);
					break;
				case DAILY_MISSION.TIMEATTACK:
					SetDailyTimeAttack(value: true);
					break;
				case DAILY_MISSION.WINS_IN_A_ROW:
					SetDailyWinsInARow(value: true);
					break;
				case DAILY_MISSION.GET_STAR:
					SetDailyGetStar(value: true);
					break;
				case DAILY_MISSION.COMBO_RUN:
					SetDailyComboRun(value: true);
					break;
				}
				// Removing the drawn id keeps the two core missions distinct.
				coreIds.RemoveAt(index);
			}
			else
			{
				// poolIds must hold at least one id here; with an empty list Range returns 0 and
				// the indexer throws.
				index = UnityEngine.Random.Range(0, poolIds.Count);
				switch ((DAILY_MISSION)poolIds[index])
				{
				case DAILY_MISSION.SHOW_ADS:
					SetDailyAds(value: true);
					break;
				case DAILY_MISSION.GAMEPLAY:
					SetDailyGamePlay(value: true);
					break;
				case DAILY_MISSION.MENUOPEN:
					SetDailyMenuOpen(value: true);
					break;
				case DAILY_MISSION.MENUSHARE:
					SetDailyMenuShare(value: true);
					break;
				case DAILY_MISSION.TOWERSHARE:
					SetDailyTowerShare(value: true);
					break;
				case DAILY_MISSION.STATSHARE:
					SetDailyStatShare(value: true);
					break;
				case DAILY_MISSION.SHUFFLE_USE:
					SetDailyShuffle(value: true);
					break;
				case DAILY_MISSION.HINT_USE:
					SetDailyHint(value: true);
					break;
				case DAILY_MISSION.UNDO_USE:
					SetDailyUndo(value: true);
					break;
				case DAILY_MISSION.GETSTAR_RESTAURANT:
					SetDailyGetStarRestaurant(value: true);
					break;
				case DAILY_MISSION.PLAY_3CARD:
					SetDailyPlay3Card(value: true);
					break;
				case DAILY_MISSION.PLAY_1CARD:
					SetDailyPlay1Card(value: true);
					break;
				case DAILY_MISSION.CHANGE_CARDDECK:
					SetDailyChangeCardDeck(value: true);
					break;
				case DAILY_MISSION.TOUCH_GUEST:
					SetDailyTouchGuest(value: true);
					break;
				case DAILY_MISSION.VISIT_SHOP:
					SetDailyVisitShop(value: true);
					break;
				case DAILY_MISSION.VISIT_MOREGAME:
					SetDailyVisitMoreGame(value: true);
					break;
				case DAILY_MISSION.VISIT_FANPAGE:
					SetDailyVisitFanpage(value: true);
					break;
				case DAILY_MISSION.SAVE_DATA:
					SetDailySaveData(value: true);
					break;
				case DAILY_MISSION.TABLE_CHANGE:
					SetDailyTableChange(value: true);
					break;
				case DAILY_MISSION.ONE_GAME_STAR:
					SetDailyOneGameStar(value: true);
					break;
				case DAILY_MISSION.NO_RETRY_WIN:
					SetDailyNoRetryWin(value: true);
					break;
				case DAILY_MISSION.TOUCH_BEAR:
					SetDailyTouchBear(value: true);
					break;
				}
				poolIds.RemoveAt(index);
			}
		}
		// Saves the new selection; SetLevelData has already saved once with the new targets but
		// old flags.
		UnitySingleton<AppManager>.Instance.UserInfoSave();
	}

	/// <summary>
	/// Copies each mission's target for _dailyMissionLevel out of DataManager's ExportDailyMission
	/// table, matching rows by id. Rows whose id has no case are ignored, and a mission missing
	/// from the table keeps whatever target it had before. A level index beyond a row's array
	/// throws.
	/// </summary>
	public void SetLevelData()
	{
		List<ExportDailyMission> exportDailyMission = UnitySingleton<DataManager>.Instance.ExportDailyMission;
		for (int i = 0; i < exportDailyMission.Count; i++)
		{
			int id = exportDailyMission[i].id;
			switch ((DAILY_MISSION)id)
			{
			case DAILY_MISSION.GET_COIN:
				SetDescDailyCoin(exportDailyMission[i].level[_dailyMissionLevel]);
				break;
			case DAILY_MISSION.CONTINUE_WIN:
				SetDescDailyContinueWin(exportDailyMission[i].level[_dailyMissionLevel]);
				break;
			case DAILY_MISSION.TIMEATTACK:
				SetDescDailyTimeAttack(exportDailyMission[i].level[_dailyMissionLevel]);
				break;
			case DAILY_MISSION.WINS_IN_A_ROW:
				SetDescDailyWinsInARow(exportDailyMission[i].level[_dailyMissionLevel]);
				break;
			case DAILY_MISSION.GET_STAR:
				SetDescDailyGetStar(exportDailyMission[i].level[_dailyMissionLevel]);
				break;
			case DAILY_MISSION.COMBO_RUN:
				SetDescDailyComboRun(exportDailyMission[i].level[_dailyMissionLevel]);
				break;
			case DAILY_MISSION.SHOW_ADS:
				SetDescDailyAds(exportDailyMission[i].level[_dailyMissionLevel]);
				break;
			case DAILY_MISSION.GAMEPLAY:
				SetDescDailyGamePlay(exportDailyMission[i].level[_dailyMissionLevel]);
				break;
			case DAILY_MISSION.MENUOPEN:
				SetDescDailyMenuOpen(exportDailyMission[i].level[_dailyMissionLevel]);
				break;
			case DAILY_MISSION.MENUSHARE:
				SetDescDailyMenuShare(exportDailyMission[i].level[_dailyMissionLevel]);
				break;
			case DAILY_MISSION.TOWERSHARE:
				SetDescDailyTowerShare(exportDailyMission[i].level[_dailyMissionLevel]);
				break;
			case DAILY_MISSION.STATSHARE:
				SetDescDailyStatShare(exportDailyMission[i].level[_dailyMissionLevel]);
				break;
			case DAILY_MISSION.SHUFFLE_USE:
				SetDescDailyShuffle(exportDailyMission[i].level[_dailyMissionLevel]);
				break;
			case DAILY_MISSION.HINT_USE:
				SetDescDailyHint(exportDailyMission[i].level[_dailyMissionLevel]);
				break;
			case DAILY_MISSION.UNDO_USE:
				SetDescDailyUndo(exportDailyMission[i].level[_dailyMissionLevel]);
				break;
			case DAILY_MISSION.GETSTAR_RESTAURANT:
				SetDescDailyGetStarRestaurant(exportDailyMission[i].level[_dailyMissionLevel]);
				break;
			case DAILY_MISSION.PLAY_3CARD:
				SetDescDailyPlay3Card(exportDailyMission[i].level[_dailyMissionLevel]);
				break;
			case DAILY_MISSION.PLAY_1CARD:
				SetDescDailyPlay1Card(exportDailyMission[i].level[_dailyMissionLevel]);
				break;
			case DAILY_MISSION.CHANGE_CARDDECK:
				SetDescDailyChangeCardDeck(exportDailyMission[i].level[_dailyMissionLevel]);
				break;
			case DAILY_MISSION.TOUCH_GUEST:
				SetDescDailyTouchGuest(exportDailyMission[i].level[_dailyMissionLevel]);
				break;
			case DAILY_MISSION.VISIT_SHOP:
				SetDescDailyVisitShop(exportDailyMission[i].level[_dailyMissionLevel]);
				break;
			case DAILY_MISSION.VISIT_MOREGAME:
				SetDescDailyVisitMoreGame(exportDailyMission[i].level[_dailyMissionLevel]);
				break;
			case DAILY_MISSION.VISIT_FANPAGE:
				SetDescDailyVisitFanpage(exportDailyMission[i].level[_dailyMissionLevel]);
				break;
			case DAILY_MISSION.SAVE_DATA:
				SetDescDailySaveData(exportDailyMission[i].level[_dailyMissionLevel]);
				break;
			case DAILY_MISSION.TABLE_CHANGE:
				SetDescDailyTableChange(exportDailyMission[i].level[_dailyMissionLevel]);
				break;
			case DAILY_MISSION.ONE_GAME_STAR:
				SetDescDailyOneGameStar(exportDailyMission[i].level[_dailyMissionLevel]);
				break;
			case DAILY_MISSION.NO_RETRY_WIN:
				SetDescDailyNoRetryWin(exportDailyMission[i].level[_dailyMissionLevel]);
				break;
			case DAILY_MISSION.TOUCH_BEAR:
				SetDescDailyTouchBear(exportDailyMission[i].level[_dailyMissionLevel]);
				break;
			}
		}
		// Saves right away, so targets are stored even if the caller saves nothing afterwards.
		UnitySingleton<AppManager>.Instance.UserInfoSave();
	}

	/// <summary>
	/// Counts active missions whose progress has reached the target. Inactive missions never count,
	/// even when their progress and target are both 0.
	/// </summary>
	public bool CanRewardDailyMission()
	{
		int doneCount = 0;
		if (_dailyCoin && _currentDailyCoin >= _descDailyCoin)
		{
			doneCount++;
		}
		if (_dailyContinueWin && _currentDailyContinueWin >= _descDailyContinueWin)
		{
			doneCount++;
		}
		// Time attack uses a fixed 3 because its _desc value is a time limit, and
		// UpdateDailyMission caps this counter at 3.
		if (_dailyTimeAttack && _currentDailyTimeAttack >= 3)
		{
			doneCount++;
		}
		if (_dailyWinsInARow && _currentDailyWinsInARow >= _descDailyWinsInARow)
		{
			doneCount++;
		}
		if (_dailyGetStar && _currentDailyGetStar >= _descDailyGetStar)
		{
			doneCount++;
		}
		if (_dailyComboRun && _currentDailyComboRun >= _descDailyComboRun)
		{
			doneCount++;
		}
		if (_dailyAds && _currentDailyAds >= _descDailyAds)
		{
			doneCount++;
		}
		if (_dailyGamePlay && _currentDailyGamePlay >= _descDailyGamePlay)
		{
			doneCount++;
		}
		if (_dailyMenuOpen && _currentDailyMenuOpen >= _descDailyMenuOpen)
		{
			doneCount++;
		}
		if (_dailyMenuShare && _currentDailyMenuShare >= _descDailyMenuShare)
		{
			doneCount++;
		}
		if (_dailyTowerShare && _currentDailyTowerShare >= _descDailyTowerShare)
		{
			doneCount++;
		}
		if (_dailyStatShare && _currentDailyStatShare >= _descDailyStatShare)
		{
			doneCount++;
		}
		if (_dailyShuffleUse && _currentDailyShuffleUse >= _descDailyShuffleUse)
		{
			doneCount++;
		}
		if (_dailyHintUse && _currentDailyHintUse >= _descDailyHintUse)
		{
			doneCount++;
		}
		if (_dailyUndoUse && _currentDailyUndoUse >= _descDailyUndoUse)
		{
			doneCount++;
		}
		if (_dailyGetStarRestaurant && _currentDailyStarRestaurant >= _descDailyStarRestaurant)
		{
			doneCount++;
		}
		if (_dailyPlay3Card && _currentDailyPlay3Card >= _descDailyPlay3Card)
		{
			doneCount++;
		}
		if (_dailyPlay1Card && _currentDailyPlay1Card >= _descDailyPlay1Card)
		{
			doneCount++;
		}
		if (_dailyChangeCardDeck && _currentDailyChangeCardDeck >= _descDailyChangeCardDeck)
		{
			doneCount++;
		}
		if (_dailyTouchGuest && _currentDailyTouchGuest >= _descDailyTouchGuest)
		{
			doneCount++;
		}
		if (_dailyVisitShop && _currentDailyVisitShop >= _descDailyVisitShop)
		{
			doneCount++;
		}
		if (_dailyVisitMoreGame && _currentDailyVisitMoreGame >= _descDailyVisitMoreGame)
		{
			doneCount++;
		}
		if (_dailyVisitFanpage && _currentDailyVisitFanpage >= _descDailyVisitFanpage)
		{
			doneCount++;
		}
		if (_dailySaveData && _currentDailySaveData >= _descDailySaveData)
		{
			doneCount++;
		}
		if (_dailyTableChange && _currentDailyTableChange >= _descDailyTableChange)
		{
			doneCount++;
		}
		if (_dailyOneGameStar && _currentDailyOneGameStar >= _descDailyOneGameStar)
		{
			doneCount++;
		}
		if (_dailyNoRetryWin && _currentDailyNoRetryWin >= _descDailyNoRetryWin)
		{
			doneCount++;
		}
		if (_dailyTouchBear && _currentDailyTouchBear >= _descDailyTouchBear)
		{
			doneCount++;
		}
		// NewMission activates three missions, so with that selection all three must be complete;
		// the claimed flag then blocks a second reward for the same set.
		if (doneCount >= 3 && !_isGetRewardDailyMission)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Feeds table change, single-game star, no-retry win and bear touch events. Like the other
	/// update methods, it returns false once the reward is claimed, and otherwise true if any
	/// active counter was fed, even one already at its target.
	/// </summary>
	public bool UpdateDailyMission4(int tableChange = 0, int oneGameStar = 0, int noRetryWin = 0, int touchBear = 0)
	{
		int touchedCount = 0;
		if (_isGetRewardDailyMission)
		{
			return false;
		}
		if (tableChange > 0 && _dailyTableChange)
		{
			// Amounts add up but stop at the target: current 4, target 5, adding 3 gives min(7, 5)
			// = 5.
			SetCurrentDailyTableChange(Mathf.Min(_currentDailyTableChange + tableChange, _descDailyTableChange));
			touchedCount++;
		}
		// Unlike the other counters, one game's stars must reach the target on their own; smaller
		// amounts are dropped, not added. A qualifying amount fills the counter at once: target 3
		// and a 4-star game give min(0 + 4, 3) = 3.
		if (oneGameStar >= _descDailyOneGameStar && _dailyOneGameStar)
		{
			SetCurrentDailyOneGameStar(Mathf.Min(_currentDailyOneGameStar + oneGameStar, _descDailyOneGameStar));
			touchedCount++;
		}
		if (noRetryWin > 0 && _dailyNoRetryWin)
		{
			SetCurrentDailyNoRetryWin(Mathf.Min(_currentDailyNoRetryWin + noRetryWin, _descDailyNoRetryWin));
			touchedCount++;
		}
		if (touchBear > 0 && _dailyTouchBear)
		{
			SetCurrentDailyTouchBear(Mathf.Min(_currentDailyTouchBear + touchBear, _descDailyTouchBear));
			touchedCount++;
		}
		return touchedCount > 0;
	}

	/// <summary>
	/// Same add-and-cap pattern for restaurant stars, card modes, deck change, guest touch, visits
	/// and save. Each argument is an amount to add, and zero or negative amounts are ignored.
	/// </summary>
	public bool UpdateDailyMission3(int getStarRestaurant = 0, int play3Card = 0, int play1Card = 0, int changeCardDeck = 0, int touchGuest = 0, int visitShop = 0, int visitMoreGame = 0, int visitFanPage = 0, int saveData = 0)
	{
		int touchedCount = 0;
		if (_isGetRewardDailyMission)
		{
			return false;
		}
		if (getStarRestaurant > 0 && _dailyGetStarRestaurant)
		{
			SetCurrentDailyGetStarRestaurant(Mathf.Min(_currentDailyStarRestaurant + getStarRestaurant, _descDailyStarRestaurant));
			touchedCount++;
		}
		if (play3Card > 0 && _dailyPlay3Card)
		{
			SetCurrentDailyPlay3Card(Mathf.Min(_currentDailyPlay3Card + play3Card, _descDailyPlay3Card));
			touchedCount++;
		}
		if (play1Card > 0 && _dailyPlay1Card)
		{
			SetCurrentDailyPlay1Card(Mathf.Min(_currentDailyPlay1Card + play1Card, _descDailyPlay1Card));
			touchedCount++;
		}
		if (changeCardDeck > 0 && _dailyChangeCardDeck)
		{
			SetCurrentDailyChangeCardDeck(Mathf.Min(_currentDailyChangeCardDeck + changeCardDeck, _descDailyChangeCardDeck));
			touchedCount++;
		}
		if (touchGuest > 0 && _dailyTouchGuest)
		{
			SetCurrentDailyTouchGuest(Mathf.Min(_currentDailyTouchGuest + touchGuest, _descDailyTouchGuest));
			touchedCount++;
		}
		if (visitShop > 0 && _dailyVisitShop)
		{
			SetCurrentDailyVisitShop(Mathf.Min(_currentDailyVisitShop + visitShop, _descDailyVisitShop));
			touchedCount++;
		}
		if (visitMoreGame > 0 && _dailyVisitMoreGame)
		{
			SetCurrentDailyVisitMoreGame(Mathf.Min(_currentDailyVisitMoreGame + visitMoreGame, _descDailyVisitMoreGame));
			touchedCount++;
		}
		if (visitFanPage > 0 && _dailyVisitFanpage)
		{
			SetCurrentDailyVisitFanPage(Mathf.Min(_currentDailyVisitFanpage + visitFanPage, _descDailyVisitFanpage));
			touchedCount++;
		}
		if (saveData > 0 && _dailySaveData)
		{
			SetCurrentDailySaveData(Mathf.Min(_currentDailySaveData + saveData, _descDailySaveData));
			touchedCount++;
		}
		return touchedCount > 0;
	}

	/// <summary>
	/// Same add-and-cap pattern for ads, play count, menu actions, shares and item uses. NewMission
	/// never selects MENUOPEN or MENUSHARE, so those branches act only if the flags were set
	/// through their setters.
	/// </summary>
	public bool UpdateDailyMission2(int ads = 0, int gamePlay = 0, int menuOpen = 0, int menuShare = 0, int towerShare = 0, int statShare = 0, int shuffleUse = 0, int hintUse = 0, int undoUse = 0)
	{
		int touchedCount = 0;
		if (_isGetRewardDailyMission)
		{
			return false;
		}
		if (ads > 0 && _dailyAds)
		{
			SetCurrentDailyAds(Mathf.Min(_currentDailyAds + ads, _descDailyAds));
			touchedCount++;
		}
		if (gamePlay > 0 && _dailyGamePlay)
		{
			SetCurrentDailyGamePlay(Mathf.Min(_currentDailyGamePlay + gamePlay, _descDailyGamePlay));
			touchedCount++;
		}
		if (menuOpen > 0 && _dailyMenuOpen)
		{
			SetCurrentDailyMenuOpen(Mathf.Min(_currentDailyMenuOpen + menuOpen, _descDailyMenuOpen));
			touchedCount++;
		}
		if (menuShare > 0 && _dailyMenuShare)
		{
			SetCurrentDailyMenuShare(Mathf.Min(_currentDailyMenuShare + menuShare, _descDailyMenuShare));
			touchedCount++;
		}
		if (towerShare > 0 && _dailyTowerShare)
		{
			SetCurrentDailyTowerShare(Mathf.Min(_currentDailyTowerShare + towerShare, _descDailyTowerShare));
			touchedCount++;
		}
		if (statShare > 0 && _dailyStatShare)
		{
			SetCurrentDailyStatShare(Mathf.Min(_currentDailyStatShare + statShare, _descDailyStatShare));
			touchedCount++;
		}
		if (shuffleUse > 0 && _dailyShuffleUse)
		{
			SetCurrentDailyShuffle(Mathf.Min(_currentDailyShuffleUse + shuffleUse, _descDailyShuffleUse));
			touchedCount++;
		}
		if (hintUse > 0 && _dailyHintUse)
		{
			SetCurrentDailyHint(Mathf.Min(_currentDailyHintUse + hintUse, _descDailyHintUse));
			touchedCount++;
		}
		if (undoUse > 0 && _dailyUndoUse)
		{
			SetCurrentDailyUndo(Mathf.Min(_currentDailyUndoUse + undoUse, _descDailyUndoUse));
			touchedCount++;
		}
		return touchedCount > 0;
	}

	/// <summary>
	/// Feeds the six core missions from a game result. coin, star, combo and continueWin are
	/// amounts to add, time is a single run's duration, and winsInARow only triggers a resync with
	/// the stored streak.
	/// </summary>
	public bool UpdateDailyMission(int coin = 0, int star = 0, int combo = 0, float time = 0f, int continueWin = 0, int winsInARow = 0)
	{
		int touchedCount = 0;
		if (_isGetRewardDailyMission)
		{
			return false;
		}
		if (coin > 0 && _dailyCoin)
		{
			SetCurrentDailyCoin(Mathf.Min(_currentDailyCoin + coin, _descDailyCoin));
			touchedCount++;
		}
		if (continueWin > 0 && _dailyContinueWin)
		{
			SetCurrentDailyContinueWin(Mathf.Min(_currentDailyContinueWin + continueWin, _descDailyContinueWin));
			touchedCount++;
		}
		// A run counts only when its time is positive and within the limit, and each run adds 1 up
		// to 3. With a limit of 60, a time of 45 counts, while 75 or 0 does not.
		if (time > 0f && _dailyTimeAttack && time <= (float)_descDailyTimeAttack)
		{
			SetCurrentDailyTimeAttack(Mathf.Min(_currentDailyTimeAttack + 1, 3));
			touchedCount++;
		}
		if (winsInARow > 0 && _dailyWinsInARow)
		{
			// The argument's value is not used; progress becomes the larger of the stored streak
			// and current progress, capped at the target. With streak 4, progress 2 and target 3,
			// the result is min(max(4, 2), 3) = 3.
			SetCurrentDailyWinsInARow(Mathf.Min(Mathf.Max(_dailyMissionWinningStreakPoint, _currentDailyWinsInARow), _descDailyWinsInARow));
			touchedCount++;
		}
		if (star > 0 && _dailyGetStar)
		{
			SetCurrentDailyGetStar(Mathf.Min(_currentDailyGetStar + star, _descDailyGetStar));
			touchedCount++;
		}
		if (combo > 0 && _dailyComboRun)
		{
			SetCurrentDailyComboRun(Mathf.Min(_currentDailyComboRun + combo, _descDailyComboRun));
			touchedCount++;
		}
		return touchedCount > 0;
	}
}
