using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The result screen after a game. RESULT (a won game) pays the game's coins plus the time,
/// three-card, deck and ribbon bonuses, and the combo stars plus the deck and winning streak stars, and
/// counts the win missions. EALRYRESULT (a game left with coins) pays only the coins; closing it
/// runs the action the leaving flow gave. The totals are first stored in EncryptedPlayerPrefs
/// (_N coins, _R stars, _M missions, _RUN combo runs, _E time, _EARLY 0 for a won game) and are
/// credited and deleted when the screen closes; if the app dies in between,
/// StageManager.CheckNotSavedResult credits them at the next start.
/// </summary>
public class UIResult : UnitySingleton<UIResult>
{
	// Main mission categories a won game adds one to: any win, a win in three-card mode, and each
	// combo run of the game.
	private const int _missionWin = 0;
	private const int _missionWin3Card = 2;
	private const int _missionCombo = 12;

	private const string _N = "_N";
	private const string _R = "_R";
	private const string _M = "_M";
	private const string _RUN = "_RUN";
	private const string _E = "_E";
	private const string _EARLY = "_EARLY";

	private Transform _transform;

	private GameObject _resultObj;
	private UILabel _titleLabel;
	private UILabel _coinLabel;
	private UILabel _bonusLabel;
	private UILabel _starLabel;
	private UILabel _timeLabel;
	private UILabel _streakLabel;
	private GameObject _adsBtn;

	private StageManager _stageManager;
	private AppManager _appManager;

	private Action<bool> _action;

	private bool _isOpen;
	private bool _isAdsPlaying;
	private bool _isAdsDone;

	private int _coin;
	private int _bonus;
	private int _star;
	private string _missions;

	public bool _isGameClear { get; private set; }

	/// <summary>
	/// Results closed in this session; the lobby runs the auto sync once there is one.
	/// </summary>
	public int ViewResultCount { get; private set; }

	protected override void Init()
	{
		_transform = transform;

		_resultObj = _transform.Find("Obj").gameObject;
		_titleLabel = _resultObj.transform.Find("Title").GetComponent<UILabel>();
		_coinLabel = _resultObj.transform.Find("Coin/Label").GetComponent<UILabel>();
		_bonusLabel = _resultObj.transform.Find("Bonus/Label").GetComponent<UILabel>();
		_starLabel = _resultObj.transform.Find("Star/Label").GetComponent<UILabel>();
		_timeLabel = _resultObj.transform.Find("Time/Label").GetComponent<UILabel>();
		_streakLabel = _resultObj.transform.Find("WinningStreak/Label").GetComponent<UILabel>();

		UIButtonEvent be = UIButtonEvent.Get(_resultObj.transform.Find("BtnOk").gameObject);
		be.AddClickEvent(be.PlaySoundClick);
		be.AddClickEvent(ClickEscOkButton);

		_adsBtn = _resultObj.transform.Find("BtnAds").gameObject;
		be = UIButtonEvent.Get(_adsBtn);
		be.AddClickEvent(be.PlaySoundClick);
		be.AddClickEvent(OnClickAds);

		_resultObj.SetActive(false);
	}

	/// <summary>
	/// action is null for a won game (RESULT) and the leaving flow's next step for EALRYRESULT.
	/// </summary>
	public void OpenResultUI(Action<bool> action)
	{
		if (_isOpen)
			return;

		if (null == _stageManager)
		{
			_stageManager = GameObject.Find("StageManager").GetComponent<StageManager>();
			_appManager = UnitySingleton<AppManager>.Instance;
		}

		_action = action;
		_isGameClear = (null == action);
		_isOpen = true;
		_isAdsDone = false;

		int gameTime = (int)_stageManager._gameTime;

		_coin = _stageManager._coin;
		_bonus = 0;
		_star = 0;
		_missions = string.Empty;

		if (_isGameClear)
		{
			FirebaseDatabaseManager config = UnitySingleton<FirebaseDatabaseManager>.Instance;
			ResultCoinStar deck = _appManager.GetResultCardEffect();

			_bonus = GetTimeBonus(_coin, gameTime) + deck._coin + UICookingTower.Instance.TowerRibbonBonus;

			// The lucky card's coins, when this game was played with the lucky deck.
			CardManager cardManager = UnitySingleton<CardManager>.Instance;
			if (cardManager._isLuckyBonus && cardManager._luckyBonusKind == LUCKY_CARD_ITEM.Coin)
			{
				_bonus += cardManager._luckyBonusCount;
			}

			_star = _stageManager._comboStar + deck._star + GetStreakStar();
			_missions = _missionWin.ToString();

			if (_appManager.UserOption.game_mode == GameMode.Three)
			{
				_bonus += (int)(_coin * config._threeCardBonus);
				_missions = string.Format("{0},{1}", _missions, _missionWin3Card);
			}

			for (int i = 0; i < _stageManager._comboRun; i++)
			{
				_missions = string.Format("{0},{1}", _missions, _missionCombo);
			}
		}

		SaveNotSavedResult();

		DataManager dataManager = UnitySingleton<DataManager>.Instance;
		_titleLabel.text = dataManager.GetGameText(_isGameClear ? "gameclear" : "gameover");
		_bonusLabel.text = string.Format("+{0:#,##0}", _bonus);
		_starLabel.text = string.Format("{0:#,##0}", _star);
		_timeLabel.text = string.Format("{0:00}:{1:00}", gameTime / 60, gameTime % 60);
		_streakLabel.text = string.Format("{0:#,##0}", _appManager.UserPlay.winningStreak);
		RefreshCoinLabel();

		// A won game hides the item buttons too; a left game keeps them for the flow that follows.
		if (_isGameClear)
		{
			UnitySingleton<BotUI>.Instance.SetResultUi();
		}
		else
		{
			UnitySingleton<TopUI>.Instance.SetResultUI(false);
		}

		UnitySingleton<AdsManager>.Instance.SetUiresultAdCallback(RefreshAdsBtn);
		RefreshAdsBtn();

		_resultObj.SetActive(true);
	}

	/// <summary>
	/// The OK button and the back key: credits the result, closes the screen and goes on, to the
	/// lobby after a won game or to the leaving flow's action.
	/// </summary>
	public void ClickEscOkButton()
	{
		if (!_isOpen || _isAdsPlaying)
			return;

		_isOpen = false;

		SettleResult();

		_resultObj.SetActive(false);
		UnitySingleton<AdsManager>.Instance.SetUiresultAdCallback(null);
		UnitySingleton<TopUI>.Instance.SetResultUI(true);

		if (null != _action)
		{
			Action<bool> action = _action;
			_action = null;
			action(true);
			return;
		}

		CardManager cardManager = UnitySingleton<CardManager>.Instance;
		cardManager.RefreshAllBackCard(true);
		cardManager.InitCardManagerPos();

		_stageManager.SetGameStatus(GAME_STATUS.LOBBY);

		BotUI botUi = UnitySingleton<BotUI>.Instance;
		botUi.SwitchItemIcons(false);
		botUi.SiwtchBtnBg(true);

		cardManager._ingameUiController.SwitchTabToPlay(true);
	}

	/// <summary>
	/// A rewarded video doubles the coins once; owning the ad skip doubles them without the video.
	/// </summary>
	public void OnClickAds()
	{
		if (!_isOpen || _isAdsDone || _isAdsPlaying)
			return;

		if (_appManager.UserOption.hasAdsSkip)
		{
			DoubleCoin();
			return;
		}

		_isAdsPlaying = true;
		UnitySingleton<AdsManager>.Instance.ShowAds(value => {
			_isAdsPlaying = false;
			if (value)
			{
				DoubleCoin();
			}
		});
	}

	private void DoubleCoin()
	{
		_isAdsDone = true;
		_bonus += _coin + _bonus;

		EncryptedPlayerPrefs.SetInt(_N, _coin + _bonus);
		PlayerPrefs.Save();

		UnitySingleton<AppsFlyerManager>.Instance.SendEvent(APPSFLYER_EVENT.ADS_DOUBLECOIN);

		RefreshCoinLabel();
		RefreshAdsBtn();
	}

	private void RefreshAdsBtn()
	{
		bool canShow = _isOpen && !_isAdsDone && (_coin + _bonus) > 0;
		if (canShow && !_appManager.UserOption.hasAdsSkip)
		{
			canShow = UnitySingleton<AdsManager>.Instance.GetAdReady();
		}

		_adsBtn.SetActive(canShow);
	}

	private void RefreshCoinLabel()
	{
		_coinLabel.text = string.Format("{0:#,##0}", _coin + _bonus);
	}

	/// <summary>
	/// Firebase TimeBonusMin and TimeBonusPercent are paired tiers of game seconds, slowest first
	/// (defaults 2000, 800, 350, 150, 60 and 25 s, each 0.85). A win within a tier's seconds earns
	/// that tier's share of the game's coins; the fastest tier reached counts. Example: 300 coins
	/// in 120 s reach the 150 s tier, which adds 255 coins.
	/// </summary>
	private int GetTimeBonus(int coin, int time)
	{
		FirebaseDatabaseManager config = UnitySingleton<FirebaseDatabaseManager>.Instance;
		List<int> mins = config._timeBonusMin;
		List<float> percents = config._timeBonusPercent;

		float percent = 0f;
		for (int i = 0; i < mins.Count && i < percents.Count; i++)
		{
			if (time <= mins[i])
			{
				percent = percents[i];
			}
		}

		return (int)(coin * percent);
	}

	/// <summary>
	/// Reaching a step of DataManager's streak range (5, 10, 15...) pays Firebase's
	/// WInsInARowReward stars. The streak already counts this win.
	/// </summary>
	private int GetStreakStar()
	{
		int streak = _appManager.UserPlay.winningStreak;
		if (streak > 0 && Array.IndexOf(UnitySingleton<DataManager>.Instance._winningStreakRange, streak) > 0)
		{
			return UnitySingleton<FirebaseDatabaseManager>.Instance._winsInARowRewardCount;
		}

		return 0;
	}

	/// <summary>
	/// Writes exactly what CheckNotSavedResult reads, and saves it at once.
	/// </summary>
	private void SaveNotSavedResult()
	{
		EncryptedPlayerPrefs.SetInt(_N, _coin + _bonus);
		EncryptedPlayerPrefs.SetInt(_R, _star);
		if (!string.IsNullOrEmpty(_missions))
		{
			EncryptedPlayerPrefs.SetString(_M, _missions);
		}
		EncryptedPlayerPrefs.SetInt(_RUN, _stageManager._comboRun);
		EncryptedPlayerPrefs.SetFloat(_E, _stageManager._gameTime);
		EncryptedPlayerPrefs.SetInt(_EARLY, _isGameClear ? 0 : 1);

		PlayerPrefs.Save();
	}

	/// <summary>
	/// Credits the result the way CheckNotSavedResult does, saves the user data, then deletes the
	/// keys, so a crash in between credits the result again but never loses it.
	/// </summary>
	private void SettleResult()
	{
		int coin = _coin + _bonus;
		int comboRun = _stageManager._comboRun;
		float time = _stageManager._gameTime;

		_appManager.SetCoinAdd(coin, false);
		_appManager.SetBestCoinCount(coin);

		if (_isGameClear)
		{
			_appManager.SetStarAdd(_star, false);

			string[] missions = _missions.Split(',');
			for (int i = 0; i < missions.Length; i++)
			{
				_appManager.UserMission.UpdateCount(Convert.ToInt32(missions[i]), 1);
			}

			_appManager.UserDailyMission.UpdateDailyMission(coin, _star, comboRun, time, 1, 1);
			_appManager.UserDailyMission.UpdateDailyMission4(0, _star, 0, 0);
		}
		else
		{
			_appManager.UserDailyMission.UpdateDailyMission(coin, 0, comboRun, 0f, 0, 0);
		}

		_appManager.UserInfoSave();

		EncryptedPlayerPrefs.DeleteKey(_N);
		EncryptedPlayerPrefs.DeleteKey(_R);
		EncryptedPlayerPrefs.DeleteKey(_M);
		EncryptedPlayerPrefs.DeleteKey(_RUN);
		EncryptedPlayerPrefs.DeleteKey(_E);
		EncryptedPlayerPrefs.DeleteKey(_EARLY);
		PlayerPrefs.Save();

		++ViewResultCount;
	}
}
