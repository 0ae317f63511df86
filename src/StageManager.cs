/*
 * Drives one card-game stage through a state machine of GAME_STATUS values. Each transition goes
 * through SetGameStatus, which assigns CurrentState, and the private coroutines and update methods
 * are named after those states (PREPLAYEnter, LOBBYEnter, GAMEPLAYUpdate and so on). On start it
 * applies results that were written to EncryptedPlayerPrefs but not yet counted, sets up the UI
 * singletons, and either resumes a saved game or enters the lobby. In the lobby a long chain of
 * popups runs one at a time, each waiting for the last to close, before play is allowed. It also
 * tracks the current run's coins, combo and time, handles the pause menu, shakes the camera and
 * renders share screenshots.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class StageManager : StateMachineBase
{
	private string[] _directSprNames = new string[]
	{
		"Direct_df",
		"Direct_ja"
	};

	/// <summary>
	/// Background camera colours chosen by CheckBgCameraColor: index 1 for the Halloween theme,
	/// index 0 for every other theme.
	/// </summary>
	private Color[] _bgCamColors = new Color[]
	{
		new Color(0.753f, 0.788f, 0.757f, 0f),
		new Color(0.157f, 0.094f, 0.012f, 0f)
	};

	private Ray _ray;

	private RaycastHit _hit;

	private Vector3 _mousePosition;

	public bool _isAdShow;

	/// <summary>
	/// Set by a shake that must not be interrupted; while true, MainCameraShaking ignores every new
	/// request until CamShake ends and clears it.
	/// </summary>
	private bool _isDontStop;

	public int renderx = 720;

	public int rendery = 720;

	/// <summary>
	/// The running CamShake coroutine, kept so that a newer shake can stop it first; null when no
	/// shake is running.
	/// </summary>
	private IEnumerator _camShaking;

	private Vector3 _originalMainCamPos;

	/// <summary>
	/// Collects seconds of play in GAMEPLAYUpdate; whole seconds are moved into _gameTime and the
	/// fraction carries over.
	/// </summary>
	private float _timeCheckFs;

	private bool _canGameSave;

	private UIPopupBase _pausePopup;

	private AppManager _appManager;

	/// <summary>
	/// Callback passed to the result UI on an early exit from the pause menu; ExitGameOnPausePopup
	/// and NewGmaeOnPausePopup clear it again when they run.
	/// </summary>
	private Action<bool> _ealryAction;

	private TimeSpan _span;

	public GAME_STATUS _preGameStatus { get; private set; }

	public Camera _mainCamera { get; private set; }

	public Camera _particleCamera { get; private set; }

	public Camera _shareCamera { get; private set; }

	public Camera _shareCamera2 { get; private set; }

	public UITexture _screenShot;

	public UISprite _directSpr;

	public int _coin { get; private set; }

	public int _combo { get; private set; }

	public int _comboStar { get; private set; }

	public bool _isGameOver { get; private set; }

	public bool _isPause { get; private set; }

	public int _isShareClick { get; private set; }

	public float _gameTime { get; private set; }

	public int _comboRun { get; private set; }

	public GameSaveData _gameSaveData { get; private set; }

	public bool _gameGiveUp { get; private set; }

	public bool _onFocus { get; private set; }

	public AdsBalloon _adsBalloon { get; private set; }

	public bool _screenShotComplete { get; private set; }

	public bool _canStart { get; private set; }

	public bool _ceheckDailyReward { get; private set; }

	public CCard _tutorialComboCard { get; set; }

	protected override void OnAwake()
	{
		base.OnAwake();

		// Registers with AppManager before anything else, so that code reaching the stage through
		// AppManager finds it from Awake onward.
		_appManager = UnitySingleton<AppManager>.Instance;

		_appManager.SetStageManager(this);

		_gameSaveData = new GameSaveData();

		// Looked up by object name; the BGCamera object must exist in the scene, because
		// CheckBgCameraColor in PREPLAYEnter writes to this camera.
		_bgCamera = GameObject.Find("BGCamera").GetComponent<Camera>();

		_onFocus = true;
	}

	private bool _isTutorialPopupOn;

	/// <summary>
	/// Card index found by BotUI.CheckCardNoti in the lobby; -1 means there is no card to offer,
	/// and PopupOpenProc resets it to -1 after each run.
	/// </summary>
	private int _canPurchaseCardIndex;

	/// <summary>
	/// Counts lobby popup runs since the card shop was last offered; compared with the remote
	/// _cardShopOpen threshold.
	/// </summary>
	private int _cardShopOpenCount;

	private CardManager _cardManager;

	private TopUI _topUi;

	private IngameUIController _ingameUiController;

	private BotUI _botUi;

	private UIWinningStreak _winningStreak;

	private Camera _bgCamera;

	/// <summary>
	/// Each reference is fetched only if it is still null, so a value assigned earlier is kept; the
	/// state machine then starts in PREPLAY, which needs these references.
	/// </summary>
	private void Start()
	{
		if (null == _cardManager)
		{
			_cardManager = UnitySingleton<CardManager>.Instance;
		}

		if (null == _topUi)
		{
			_topUi = UnitySingleton<TopUI>.Instance;
		}

		if (null == _ingameUiController)
		{
			_ingameUiController = GameObject.Find("UI Root/IngameUI").GetComponent<IngameUIController>();
		}

		if (null == _botUi)
		{
			_botUi = UnitySingleton<BotUI>.Instance;
		}

		if (null == _winningStreak)
		{
			_winningStreak = UnitySingleton<UIWinningStreak>.Instance;
		}

		CurrentState = GAME_STATUS.PREPLAY;

		NativeManager native = UnitySingleton<NativeManager>.Instance;
	}

	/// <summary>
	/// Applies the result of a run that was saved to prefs but not counted, then deletes the keys
	/// so it cannot be counted twice.
	/// </summary>
	private void CheckNotSavedResult()
	{
		bool isResult = false;
		if (EncryptedPlayerPrefs.HasKey("_EARLY"))
		{
			// The run counts as a full result only when _EARLY holds 0. Any other value, or a
			// missing key, leaves isResult false, so stars, missions and the play-count arguments
			// are skipped.
			isResult = EncryptedPlayerPrefs.GetInt("_EARLY") == 0 ? true : false;
		}

		int coin = 0;
		if (EncryptedPlayerPrefs.HasKey("_N"))
		{
			coin = EncryptedPlayerPrefs.GetInt("_N");
			// Coins are always granted when _N exists, even for an early exit, and the same value
			// is offered as a best coin count.
			_appManager.SetCoinAdd(coin,false);
			_appManager.SetBestCoinCount(coin);
		}

		int star = 0;
		if (isResult && EncryptedPlayerPrefs.HasKey("_R"))
		{
			star = EncryptedPlayerPrefs.GetInt("_R");
			_appManager.SetStarAdd(star,false);
		}

		if (isResult && EncryptedPlayerPrefs.HasKey("_M"))
		{
			// _M holds comma-separated mission ids; each id is counted once. An id that is not a
			// number makes Convert.ToInt32 throw.
			string[] missionIds = EncryptedPlayerPrefs.GetString("_M").Split(',');
			for (int i = 0; i < missionIds.Length; i++)
			{
				int id = Convert.ToInt32(missionIds[i]);
				_appManager.UserMission.UpdateCount(id, 1);
			}
		}

		int comboRuningCount = 0;
		float time = 0;
		if (EncryptedPlayerPrefs.HasKey("_RUN"))
		{
			comboRuningCount = EncryptedPlayerPrefs.GetInt("_RUN");
		}

		if (EncryptedPlayerPrefs.HasKey("_E"))
		{
			time = EncryptedPlayerPrefs.GetFloat("_E");
		}

		// With a full result, stars, time and both trailing 1 arguments go to the daily missions.
		// An early exit passes only coins and combo runs, with zeros elsewhere.
		if (isResult)
		{
			_appManager.UserDailyMission.UpdateDailyMission(coin, star, comboRuningCount, time, 1, 1);

			_appManager.UserDailyMission.UpdateDailyMission4(0, star, 0, 0);
		}
		else
		{
			_appManager.UserDailyMission.UpdateDailyMission(coin, 0, comboRuningCount, 0f, 0, 0);
		}

		_appManager.UserInfoSave();

		// Deletion comes after UserInfoSave, so if saving is interrupted the keys stay and are
		// counted on the next launch.
		DeletePreCalc();
	}

	private void DeletePreCalc()
	{
		if (EncryptedPlayerPrefs.HasKey("_N"))
		{
			EncryptedPlayerPrefs.DeleteKey("_N");
		}

		if (EncryptedPlayerPrefs.HasKey("_R"))
		{
			EncryptedPlayerPrefs.DeleteKey("_R");
		}

		if (EncryptedPlayerPrefs.HasKey("_M"))
		{
			EncryptedPlayerPrefs.DeleteKey("_M");
		}

		if (EncryptedPlayerPrefs.HasKey("_RUN"))
		{
			EncryptedPlayerPrefs.DeleteKey("_RUN");
		}

		if (EncryptedPlayerPrefs.HasKey("_E"))
		{
			EncryptedPlayerPrefs.DeleteKey("_E");
		}

		if (EncryptedPlayerPrefs.HasKey("_EARLY"))
		{
			EncryptedPlayerPrefs.DeleteKey("_EARLY");
		}
	}

	/// <summary>
	/// Order matters: pending results are applied before the UI reads any totals, and StageInit
	/// runs last because it picks GAMEPLAY or LOBBY and so starts the next state.
	/// </summary>
	private IEnumerator PREPLAYEnter()
	{
		CheckBgCameraColor();

		CheckNotSavedResult();

		UICamera ui_camera = UICamera.FindCameraForLayer(5);

		UICookingTower.CreateCookingTown(ui_camera.cachedCamera);

		_ingameUiController.IngameUiInit();


		_botUi.BotUIInit();


		_topUi.TopUiInit();


		_winningStreak.WinningObjInit();

		_cardManager.CardManagerAwake();

		_botUi.SwitchItemIcons(false);

		_appManager.InitGraphData();

		UnitySingleton<MenuPurchase>.Instance.MenuPurchaseInit();

		_cardManager.DownCardPos(true);

		StageInit();

		// Waits without limit until FirebaseDatabaseManager reports its config loaded, then
		// refreshes the data.
		while (!UnitySingleton<FirebaseDatabaseManager>.Instance._getConfigData)
		{
			yield return null;
		}

		UnitySingleton<FirebaseDatabaseManager>.Instance.RefreshData();

		yield return null;
	}

	/// <summary>
	/// Enters the lobby. Starting play is blocked until the popup chain or the menu purchase flow
	/// calls SetCanStart(true).
	/// </summary>
	private IEnumerator LOBBYEnter()
	{
		CanSaveGame(false);

		_topUi.SetCoinIcon(true);

		SetCanStart(false);

		while (!_ingameUiController._isInit)
		{
			yield return null;
		}

		UnitySingleton<SoundManager>.Instance.StopEtcBgm();

		// The first lobby entry only counts up; every later entry raises the lobby icon. StageInit
		// also counts up when it resumes a saved game, so the first lobby after that resume raises
		// the icon too.
		if (lobbyIconUpCount > 0)
		{
			_botUi.UpLobbyIcon(false, 3);
		}
		else
		{
			++lobbyIconUpCount;
		}

		_topUi.SwitchTopBtns(false);

		_topUi.InitComboGuage();

		InitGameVariable();

		_topUi.InitCoin();

		CheckContinueDayRunningGame();

		_botUi.CheckAlmanacNoti();

		_cardManager.InitDropDownBtn();

		// On the first call the card positioning and popups are left to FirstCallLobbyProc, which
		// first plays the tower title animation.
		if (!_appManager._isFirstCallLobby)
		{
			// 持ち越しゲスト確認
			_appManager.GuestCollectAllCheck();

			// In Christmas and Halloween themes the cards go to the middle only if another
			// restaurant exists; otherwise they go down and the UI returns home.
			switch (_appManager.ThemeID)
			{
				case (int)THEME_ID.CHRISTMAS:
				case (int)THEME_ID.HALLOWEEN:
					if (UICookingTower.Instance.IsExistNextRestaurant)
					{
						_cardManager.MidCardPos(false);
					}
					else
					{
						_cardManager.DownCardPos(false);
						_ingameUiController.OnReturnToHome();

						_topUi.RefreshCoinIcon();
					}
					break;
				default:
					_cardManager.MidCardPos(false);
					break;
			}

			UICookingTower.Instance.SetCameraZoomIn(true, false, 0.25f);

			_cardManager.LobbyEnterDropDown();

			_canPurchaseCardIndex = _botUi.CheckCardNoti();

			_botUi.CheckMissionNoti();
			_cardManager.SetIsIngame(false);

			bool is_cooking_buy = false;

			UICookingTower cookingTower = UICookingTower.Instance;

			if (null != cookingTower)
			{
				cookingTower.IsGamePlay = false;

				// A pending menu purchase replaces the popup chain. For non-normal themes it first
				// waits for the pumpkin graph animation, then switches to MENU_PURCHASE and waits
				// for UserMenuBuyCheck.
				if (cookingTower.IsUserMenuBuyCheck())
				{
					if (UnitySingleton<AppManager>.Instance.ThemeID != (int)THEME_ID.NORMAL)
					{
						while (_ingameUiController._isPumpkinGraphProc)
						{
							yield return null;
						}
					}

					is_cooking_buy = true;
					cookingTower.IsEnableTouch = false;

					SetGameStatus(GAME_STATUS.MENU_PURCHASE);
					yield return cookingTower.UserMenuBuyCheck();

					cookingTower.ShowGeustCeremonyAll(true);

					UnitySingleton<MenuPurchase>.Instance.OnNextBtn();
					UnitySingleton<MenuPurchase>.Instance.SetCanBtnClick(true);
				}
			}

			// PopupOpenProc enables play at its end; the purchase path enables it here at once.
			if (!is_cooking_buy)
			{
				cookingTower.IsEnableTouch = true;

				CheckDailyReward();
			}
			else
			{
				SetCanStart(true);
			}
		}
		else
		{
			StartCoroutine(FirstCallLobbyProc());
		}
	}

	/// <summary>
	/// Runs once per app session for the first lobby entry. After the title animation it waits one
	/// second of scaled time, then places the cards like LOBBYEnter does.
	/// </summary>
	private IEnumerator FirstCallLobbyProc()
	{
		UICookingTower cookingTower = UICookingTower.Instance;

		if (cookingTower != null)
		{
			yield return cookingTower.TowerTitleAniamtion();
		}

		float fs = 0f;
		while (fs < 1f)
		{
			fs += Time.deltaTime;
			yield return null;
		}

		switch (_appManager.ThemeID)
		{
			case (int)THEME_ID.CHRISTMAS:
			case (int)THEME_ID.HALLOWEEN:
				if (UICookingTower.Instance.IsExistNextRestaurant)
				{
					_cardManager.MidCardPos(false);
				}
				else
				{
					_ingameUiController.OnReturnToHome();
				}
				break;
			default:
				_cardManager.MidCardPos(false);
				break;
		}

        // _upDownProc is non-null while the cards are sliding; notification checks wait until the
        // slide has finished.
        while (_cardManager._upDownProc != null)
        {
            yield return null;
        }

        _botUi.CheckCardNoti();
		_botUi.CheckMissionNoti();

		_cardManager.SetIsIngame(false);

		_appManager.SetFirstCallLobby(false);


		bool is_cooking_buy = false;
		if (null != cookingTower && cookingTower.IsUserMenuBuyCheck())
		{
			is_cooking_buy = true;
			cookingTower.IsEnableTouch = false;


			SetGameStatus(GAME_STATUS.MENU_PURCHASE);
			yield return cookingTower.UserMenuBuyCheck();

			cookingTower.ShowGeustCeremonyAll(true);

			UnitySingleton<MenuPurchase>.Instance.OnNextBtn();
			UnitySingleton<MenuPurchase>.Instance.SetCanBtnClick(true);
		}

		// With tutorialIndex 0 the install restaurant screen opens, and neither sign-in nor the
		// popup chain runs on this path.
		if (_appManager.UserPlay.tutorialIndex == 0)
		{
			UnitySingleton<MenuPurchase>.Instance.AppInstallRestaurantOpen();
		}
		else
		{

			if (!_appManager.UserSystem.isGpgsSingInNo)
			{
				UnitySingleton<SocialManager>.Instance.SignIn(value =>
				{

				});
			}

			if (!is_cooking_buy)
			{
				cookingTower.IsEnableTouch = true;

				CheckDailyReward();
			}
			else
			{
				SetCanStart(true);
			}
		}
	}

	/// <summary>
	/// Opens the menu purchase screen only after any card slide has finished.
	/// </summary>
	private IEnumerator MENU_PURCHASEEnter()
	{
        while (_cardManager._upDownProc != null)
        {
            yield return null;
        }

        UnitySingleton<MenuPurchase>.Instance.MenuPurchaseOpen();

		yield return null;
	}

	/// <summary>
	/// Leaving menu purchase restores the bottom UI, cards and in-game UI, and shows the winning
	/// streak object.
	/// </summary>
	private IEnumerator MENU_PURCHASEExit()
	{
		_botUi.MenuProc(true);

		_cardManager.MenuProc(true, 10f);

		_ingameUiController.MenuProc(true, 10f);

		_winningStreak.OnWinningStreakObj();

		yield return null;
	}

	/// <summary>
	/// Counts consecutive days for CHECK_ATTEND. Each counted launch stores the next midnight.
	/// Example: counted on day D at 15:00, stored D+1 00:00. Another launch on D returns early. A
	/// launch on D+1 adds 1 and stores D+2. A launch on D+3 does not match D+2, so the count resets
	/// to 1.
	/// </summary>
	private void CheckContinueDayRunningGame()
	{
		if (_appManager.UserMission._appRunningDayTime.Equals(0))
		{
			_appManager.UserMission.UpdateCount((int)MISSION_ID.CHECK_ATTEND, 1);

			DateTime tomorrow = new DateTime(_appManager.Now.Ticks).AddDays(1);

			// Drops the time of day, so the stored value is exactly midnight of the following day.
			tomorrow = new DateTime(tomorrow.Year, tomorrow.Month, tomorrow.Day);

			_appManager.UserMission.SetAppRunningDayTime(tomorrow.Ticks);
			_appManager.UserInfoSave();
		}
		else
		{
			DateTime missionDate = new DateTime(_appManager.UserMission._appRunningDayTime);

			// The stored midnight is still ahead, so today was already counted.
			if (missionDate.Ticks > _appManager.Now.Ticks)
			{
				return;
			}

			if (missionDate.Year.Equals(_appManager.Now.Year) == true && missionDate.Month.Equals(_appManager.Now.Month) == true && missionDate.Day.Equals(_appManager.Now.Day) == true)
			{
				_appManager.UserMission.UpdateCount((int)MISSION_ID.CHECK_ATTEND, 1);

				DateTime tomorrow = new DateTime(_appManager.Now.Ticks).AddDays(1);
				tomorrow = new DateTime(tomorrow.Year, tomorrow.Month, tomorrow.Day);

				_appManager.UserMission.SetAppRunningDayTime(tomorrow.Ticks);
				_appManager.UserInfoSave();
			}
			else
			{
				// A day was skipped: the count restarts and today counts as the first day.
				_appManager.UserMission.InitCount((int)MISSION_ID.CHECK_ATTEND);
				_appManager.UserMission.UpdateCount((int)MISSION_ID.CHECK_ATTEND, 1);

				DateTime tomorrow = new DateTime(_appManager.Now.Ticks).AddDays(1);
				tomorrow = new DateTime(tomorrow.Year, tomorrow.Month, tomorrow.Day);

				_appManager.UserMission.SetAppRunningDayTime(tomorrow.Ticks);
				_appManager.UserInfoSave();
			}
		}
	}

	/// <summary>
	/// Before the tutorial reaches index 1, play is enabled at once, and the popup chain runs with
	/// isFirstOpen set, which skips the daily reward.
	/// </summary>
	private void CheckDailyReward()
	{
		if (_appManager.UserPlay.tutorialIndex < 1)
		{
			SetCanStart(true);

			StartCoroutine(PopupOpenProc(true));
		}
		else
		{
			StartCoroutine(PopupOpenProc());
		}
	}

	/// <summary>
	/// Shows lobby popups in a fixed order: daily reward, mission, review, attendance, tower star,
	/// guest book, card shop, mailbox, welcome card, tutorial steps, sale and theme event. Most
	/// steps wait until no popup is open before the next one, so only one popup shows at a time.
	/// Play is enabled at the end.
	/// </summary>
	private IEnumerator PopupOpenProc(bool isFirstOpen = false)
	{
		// While this flag is true, CheckMenuEvent does not start its own CheckMenuProc, so the two
		// flows do not overlap.
		_ceheckDailyReward = true;
		if (UnitySingleton<AppManager>.Instance.ThemeID != (int)THEME_ID.NORMAL)
		{
			while (_ingameUiController._isPumpkinGraphProc)
			{
				yield return null;
			}
		}

		bool canopen = true;
		float fs = 0f;
		// The daily reward shows only after all attendance is complete and its time is unset (0)
		// or has passed.
		if(!isFirstOpen && _appManager.UserEvent.CheckAttendAllComplete())
		{
			if(_appManager.UserPlay.dailyRewardTime == 0 || _appManager.Now.Ticks >= _appManager.UserPlay.dailyRewardTime)
			{
				canopen = false;

				fs = 0f;

				if(_appManager.ThemeID != (int)THEME_ID.NORMAL)
				{
					bool themeChangeComplete = false;
					// The theme switches back to normal before the reward. The callback's -1 ends
					// the wait below; its 0 branch resets the coin icon, tab, cards, BGM and
					// background.
					UICookingTower.Instance.TowerThemeChange((int)THEME_ID.NORMAL, value =>
					{
						switch (value)
						{
							case -1:
								themeChangeComplete = true;
								_cardManager.MidCardPos(false);
								break;
							case 0:
								_topUi.RefreshCoinIcon();
								_ingameUiController.SwitchTabToPlay(true);
								_cardManager.RefreshAllBackCard(true);
								_winningStreak.OnWinningStreakObj();
								UnitySingleton<SoundManager>.Instance.MainBgmStart();
								_cardManager.SwitchBgColor();
								_cardManager.DownCardPos(true);
								_cardManager.InitDropDownBtn();
								break;
						}
					});

					while (!themeChangeComplete)
					{
						yield return null;
					}
				}

				// Adds a 0.8 second scaled-time gap before the reward popup appears.
				while (fs < 0.8f)
				{
					fs += Time.deltaTime;
					yield return null;
				}

				UIPopupBase dailyReward = UIPopupBase.Push("ui_popup_daily", true);
				dailyReward.IsKeyBackUsed = false;
				dailyReward.popupTween = UIPopupTween.Tween;
				dailyReward.onPopupMessage = delegate (UIPopupBase popupBase)
				{
					UIPopupBase.Pop(popupBase);
					canopen = true;
				};
			}

			while (!canopen)
			{
				yield return null;
			}
		}

		// 受け取りってないアイテムが有るのかチェックする
		UnitySingleton<FirebaseMessageManager>.Instance.CheckRecieveItem();

		// CheckRecieveItem runs first, and the chain waits here while _isProcEnd is true.
		while (UnitySingleton<FirebaseMessageManager>.Instance._isProcEnd)
		{
			yield return null;
		}

		// The mission popup opens when a daily mission reward is ready, or when the daily missions
		// were reset or this is the first mission call of the session.
		if (_appManager.UserDailyMission.CanRewardDailyMission())
		{
			canopen = false;

			UIPopupMission dailyMissionPopup = (UIPopupMission)UIPopupBase.Push("ui_popup_mission", true);
			dailyMissionPopup.SetMissionKind(MISSION_KIND.DAILY);
			dailyMissionPopup.onPopupMessage = delegate (UIPopupBase popupBaseDaily)
			{
				UIPopupBase.Pop(popupBaseDaily);
				canopen = true;
			};
		}
		else if (_appManager.UserDailyMission.InitDailyMission() || _appManager._isFirstCallDailyMission)
		{
			canopen = false;

			_appManager.SetFirstDailyMissionCall(false);

			UIPopupMission dailyMissionPopup = (UIPopupMission)UIPopupBase.Push("ui_popup_mission", true);
			dailyMissionPopup.SetMissionKind(MISSION_KIND.DAILY);
			dailyMissionPopup.onPopupMessage = delegate (UIPopupBase popupBaseDaily)
			{
				UIPopupBase.Pop(popupBaseDaily);
				canopen = true;
			};
		}

		while (!canopen)
		{
			yield return null;
		}

		// OpenReview also records the cleared menu, so one cleared menu is evaluated only once.
		if(OpenReview())
		{
			canopen = false;

			UIPopupBase reviewPopup = UIPopupBase.Push("ui_popup_review", true);
			reviewPopup.popupTween = UIPopupTween.Tween;
			reviewPopup.onPopupMessage = delegate (UIPopupBase popupBase) {
				UIPopupBase.Pop(popupBase);
				// In the review popup, custom param 1 opens the market and marks the review done,
				// 2 does nothing, and 3 marks it done without opening.
				if (popupBase.popupParam.msg == UIPopupMsg.Custom)
				{
					_isPause = false;

					switch (popupBase.popupParam.param)
					{
						case 1:
							_isRevewPopupOn = true;
							Application.OpenURL( _appManager.MarketUrl );
							_appManager.SetReviewCoplete();
							_appManager.UserInfoSave();
							break;
						case 2:
							break;
						case 3:
							_appManager.SetReviewCoplete();
							_appManager.UserInfoSave();
							break;
					}					
					canopen = true;
				}
				else
				{
					_isPause = false;
					canopen = true;
				}
			};
		}

		// After the market opens, the chain waits until focus comes back, where OnApplicationFocus
		// clears _isRevewPopupOn.
		while (!canopen || _isRevewPopupOn)
		{
			yield return null;
		}

		if (_appManager.UserEvent.IsAttendReward())
		{
			canopen = false;
			UIPopupAttendance attendReward = (UIPopupAttendance)UIPopupBase.Push("ui_popup_attendance", true);
			attendReward.onPopupMessage = delegate (UIPopupBase popupBase)
			{
				UIPopupBase.Pop(popupBase);
			};
		}

		while (UIPopupBase.PopupCount > 0)
		{
			yield return null;
		}

		// The tower star popup opens only when the current store time reward count is positive and
		// differs from the last one shown; pressing Ok resets the stored count to 0.
		UICookingTower cookingTower = UICookingTower.Instance;
		if (cookingTower != null)
		{
			int _count = cookingTower.CurrentStoreTimeRewardCount();

			if(cookingTower.LastStoreTimeRewardCount != _count && _count > 0)
			{
				cookingTower.LastStoreTimeRewardCount = _count;

				UIPopupBase starPopup = UIPopupBase.Push("ui_popup_towerstar", true);
				starPopup.onPopupMessage = delegate (UIPopupBase popupBase)
				{
					UIPopupBase.Pop(popupBase);

					if (popupBase.popupParam.msg == UIPopupMsg.Ok)
					{
						cookingTower.LastStoreTimeRewardCount = 0;
					}
				};
			}
		}

		while (UIPopupBase.PopupCount > 0)
		{
			yield return null;
		}

		if (_appManager.UserGuestCollectAddCount > 0)
		{
			UIPopupGuestBook popup = (UIPopupGuestBook)UIPopupBase.Push("ui_popup_guestbook", true);
			// Opens the guest book at the first guest that is both collected and newly owned.
			ExportCookGuest _cookGuestData = popup.guestDataListAll.Find(guest => { return guest.IsCollected() && guest.IsNewGuestOwner(); });
			popup.SetViewDetailItem(_cookGuestData);
			popup.onPopupMessage = delegate (UIPopupBase popupBase)
			{
				UIPopupBase.Pop(popupBase);
			};
		}

		while (UIPopupBase.PopupCount > 0)
		{
			yield return null;
		}
	
		// カード購入ポップアップ確認
		_cardShopOpenCount++;

		// Example: with _cardShopOpen at 2, the shop opens on the third lobby run that has a card
		// to offer; the counter then goes back to 0.
		if (_cardShopOpenCount > UnitySingleton<FirebaseDatabaseManager>.Instance._cardShopOpen && _canPurchaseCardIndex != -1)
		{
			canopen = false;

			fs = 0f;
			while (fs < 0.5f)
			{
				fs += Time.deltaTime;
				yield return null;
			}

			UIPopupShop popup = (UIPopupShop)UIPopupBase.Push("ui_popup_shop", true);

			popup.CanPurchaseCardOpden(_canPurchaseCardIndex);

			popup.onPopupMessage = delegate (UIPopupBase popupBase)
			{
				UIPopupBase.Pop(popupBase);
				canopen = true;
			};

			_cardShopOpenCount = 0;
		}

		_canPurchaseCardIndex = -1;
		// 持ち越しチェック
		if (null != cookingTower && cookingTower.IsUserMenuBuyCheck())
		{
            // A pending menu purchase hands off to CheckMenuProc and ends the chain here, so the
            // steps below and the final SetCanStart(true) do not run.
            StartCoroutine(CheckMenuProc());
            yield break;
		}

		while (UIPopupBase.PopupCount > 0)
		{
			yield return null;
		}

		// A mailbox item grants each positive amount of coins, stars, hints, undos and shuffles
		// when its popup is closed, then saves.
		CRecieveItem mailBoxItem = UnitySingleton<FirebaseDatabaseManager>.Instance.CheckMailBox();

		if (mailBoxItem != null)
		{
			UIPopupPushMessage popup = (UIPopupPushMessage)UIPopupBase.Push("ui_popup_pushmessage", true);
			popup.IsKeyBackUsed = false;
			popup.Init(mailBoxItem);
			popup.onPopupMessage = delegate (UIPopupBase popupBase)
			{
				UIPopupBase.Pop(popupBase);

				if (mailBoxItem._coin > 0)
				{
					_appManager.SetCoinAdd(mailBoxItem._coin, true);
				}

				if (mailBoxItem._star > 0)
				{
					_appManager.SetStarAdd(mailBoxItem._star, true);
				}

				if (mailBoxItem._hint > 0)
				{
					_appManager.SetHintItem(mailBoxItem._hint);
					_botUi.SetHint();
				}

				if (mailBoxItem._undo > 0)
				{
					_appManager.SetUndoItem(mailBoxItem._undo);
					_botUi.SetUndo();
				}

				if (mailBoxItem._shuffle > 0)
				{
					_appManager.SetShuffleItem(mailBoxItem._shuffle);
					_botUi.SetShuffle();
				}

				_appManager.UserInfoSave();
			};

			while (UIPopupBase.PopupCount > 0)
			{
				yield return null;
			}
		}

		// After a cleared game, if the WELCOME deck is not owned yet, the welcome popup opens; the
		// chain then waits for the flying card started by SetWelcomeCard to land.
		if (UnitySingleton<UIResult>.Instance._isGameClear
			&& !UnitySingleton<AppManager>.Instance.IsOwnCard((int)CARD_DECK_KIND.WELCOME))
		{
			UIPopupWelcome popup = (UIPopupWelcome)UIPopupBase.Push("ui_popup_welcome", true);
			popup.IsKeyBackUsed = true;
			popup.popupTween = UIPopupTween.Tween;
			popup.onPopupMessage = delegate (UIPopupBase popupBase)
			{
				UIPopupBase.Pop(popupBase);
			};

			while (UIPopupBase.PopupCount > 0)
			{
				yield return null;
			}

			while (_welcomCardStart)
			{
				yield return null;
			}
		}

		// Tutorial index 1 enables play after one second and runs the backup tutorial. Index 2
		// runs the ribbon tutorial only when the first store's ribbon plate is open at level 0; at
		// a higher level it only advances the tutorial index.
		if (_appManager.UserPlay.tutorialIndex == 1)
		{
			yield return new WaitForSeconds(1);

			SetCanStart(true);

			yield return _cardManager._tutorialManager.TutorialBackupProc();
		}
		else if (_appManager.UserPlay.tutorialIndex == 2)
		{
			UICookStore firstCookStore = cookingTower.FirstCookeStore;

			if (firstCookStore != null && firstCookStore.cookStoreData.IsRibbonPlateOpen())
			{
				if(firstCookStore.cookStoreData.GetRibbonLevel() > 0)
				{
					_appManager.SetTutorialIndex();
				}
				else
				{
					SetCanStart(true);

					yield return _cardManager._tutorialManager.TutorialRibbonProc();
				}
			}
		}

		while (UIPopupBase.PopupCount > 0)
		{
			yield return null;
		}

		// The sale check runs only while play is still disabled and in-app purchasing is
		// initialized. A newly opened event package gets an expiry time now plus its minutes, is
		// saved, and is shown.
		if(!_canStart && UnitySingleton<InappManager>.Instance.IsInitialized())
		{
			EVENT_PACKAGE_ID newPackId = _appManager.UserEvent.GetNewOpenEventPackageIdCheck();

			if(newPackId != EVENT_PACKAGE_ID.NONE)
			{
				_appManager.UserEvent.SetEventPackage_MaxId(newPackId);

				ExportIABEvent _iabEvent = UnitySingleton<DataManager>.Instance.GetIabEvent(newPackId);

				_appManager.UserEvent.SetEventPackage_CurrentId(_iabEvent.eid);
				_appManager.UserEvent.SetEventPackage_CurrentExpireTime(_appManager.Now.AddMinutes(_iabEvent.time).Ticks);

				_appManager.UserInfoSave();

				UIPopupSupersale popup = (UIPopupSupersale)UIPopupBase.Push("ui_popup_supersale", true);
				popup.Init(newPackId);
				popup.onPopupMessage = delegate (UIPopupBase popupBase)
				{
					UIPopupBase.Pop(popupBase);
				};
			}

			while (UIPopupBase.PopupCount > 0)
			{
				yield return null;
			}
		}

		// User data is synced only after at least one result has been viewed.
		if (UnitySingleton<UIResult>.Instance.ViewResultCount > 0)
		{
			_appManager.AutoSyncUserDataProc(true);
		}
		// The Christmas sale popup opens once, because the CHRISTMAS_PACKAGE key written here
		// blocks it later.
		if(_ingameUiController.CheckChristmasSale() && _ingameUiController.CheckhalloweenBtn() && !EncryptedPlayerPrefs.HasKey("CHRISTMAS_PACKAGE"))
		{
			EncryptedPlayerPrefs.SetInt("CHRISTMAS_PACKAGE", 0);
			UIPopupBase popup = UIPopupBase.Push("ui_popup_christmassale", true);
			((UIPopupChristmassale)popup).Init();
			popup.onPopupMessage = delegate (UIPopupBase popupBase)
			{
				UIPopupBase.Pop(popupBase);
			};
			while (UIPopupBase.PopupCount > 0)
			{
				yield return null;
			}
		}
		// In the normal theme, the current theme event popup opens once per theme id; this is
		// stored in UserSystem before it shows.
		switch (_appManager.ThemeID)
		{
			case (int)THEME_ID.NORMAL:
				ExportCookTheme _ect = UnitySingleton<DataManager>.Instance.GetCookThemeCurrentEvent();

				if (_ect != null && !UnitySingleton<AppManager>.Instance.UserSystem.IsShowThemePopup(_ect.theme_id))
				{
					UnitySingleton<AppManager>.Instance.UserSystem.SetShowThemePopup(_ect.theme_id);
					UnitySingleton<AppManager>.Instance.UserSystemSave();

					UIPopupEvent popup = (UIPopupEvent)UIPopupBase.Push("ui_popup_christmas_event", true);
					popup.Init(_ect);
					popup.onPopupMessage = delegate (UIPopupBase popupBase)
					{
						UIPopupBase.Pop(popupBase);
					};
				}
				break;
		}

		// Nothing waits for the theme event popup, so play is enabled while it may still be open.
		SetCanStart(true);

		_ceheckDailyReward = false;
	}

	/// <summary>
	/// True from SetWelcomeCard until the flying card calls CompleteWelcomeCard; PopupOpenProc
	/// waits on it.
	/// </summary>
	private bool _welcomCardStart = false;

	private FlyingWelcomeCard _welcomeCard;

	/// <summary>
	/// Creates the flying card from the object pool prefab, flying from tr to the deck shop
	/// position; CompleteWelcomeCard is its completion callback.
	/// </summary>
	public void SetWelcomeCard(Transform tr)
	{
		_welcomCardStart = true;
		_welcomeCard = Instantiate(ResourceHelper.LoadResource<GameObject>("Prefab/ObjectPool/FlyingWelcome")).GetComponent<FlyingWelcomeCard>();
		Vector3 targetPos = _botUi._deckShopPos;

		_welcomeCard.Init(tr, targetPos, CompleteWelcomeCard);
	}

	/// <summary>
	/// Destroys the card, grants the WELCOME deck and saves; clearing the flag lets PopupOpenProc
	/// go on.
	/// </summary>
	private void CompleteWelcomeCard()
	{
		_welcomCardStart = false;
		Destroy(_welcomeCard.gameObject);
		_welcomeCard = null;
		_appManager.PurchaseCardDeckId((int)CARD_DECK_KIND.WELCOME, false);
		_appManager.UserInfoSave();
	}

	private IEnumerator GAMESTARTEnter()
	{
		UnitySingleton<AppsFlyerManager>.Instance.SendEvent(APPSFLYER_EVENT.GAME_START);

		_botUi.SwitchItemIcons(true);
		_topUi.SwitchTopBtns(true);

		// The one-frame wait places the card start after the icon and button switches.
		yield return null;

		_cardManager.GameStart(false);

		_topUi.InitGameCoin(_coin);
		_topUi.InitComboGuage();

		SetGameStatus(GAME_STATUS.CARDMOVING);
	}

	/// <summary>
	/// CARDMOVING and GAMEPLAY both mark the tower as in play and restart the ads balloon check
	/// time.
	/// </summary>
	private IEnumerator CARDMOVINGEnter()
	{
		UICookingTower cookingTower = UICookingTower.Instance;
		if (null != cookingTower)
		{
			cookingTower.IsGamePlay = true;
		}

		_adsBalloon.RefreshCheckTime();
		yield return null;
	}

	private IEnumerator GAMEPLAYEnter()
	{
		UICookingTower cookingTower = UICookingTower.Instance;
		if (null != cookingTower)
		{
			cookingTower.IsGamePlay = true;
		}

		_adsBalloon.RefreshCheckTime();
		yield return null;
	}

	public void SetTutorialPopupOn(bool value)
	{
		_isTutorialPopupOn = value;
	}

	/// <summary>
	/// Runs every frame in GAMEPLAY. Time stops while any popup is open, after giving up, during a
	/// shuffle, outside a game, after the ads balloon completes, or while a tutorial popup is
	/// shown.
	/// </summary>
	private void GAMEPLAYUpdate()
	{
		if (UIPopupBase.PopupCount > 0)
		{
			return;
		}

		if (!_gameGiveUp && !_cardManager._isCardShuffle && _cardManager._isInGame && !_adsBalloon._isAdsBalloonComplete && !_isTutorialPopupOn)
		{
			// The clock starts only after the first card move.
			if (_cardManager._moveCount > 0)
			{
				_timeCheckFs += Time.deltaTime;
			}

			// Adds exactly one second per tick and carries the fraction. Example: 1.3 accumulated
			// adds 1.3, leaves 0.3, then subtracts 0.3, so _gameTime rises by 1 and 0.3 stays in
			// the accumulator.
			if (_timeCheckFs >= 1f)
			{
				_adsBalloon.CheckTime(_timeCheckFs);
				_gameTime += _timeCheckFs;
				_timeCheckFs -= 1f;

				_gameTime -= _timeCheckFs;

				_topUi.SetTime((int)_gameTime);
			}
		}
	}

	private IEnumerator RESULTEnter()
	{
		_cardManager.CardManagerInit();

		yield return null;

		// 現在のスコアの記録
		_appManager.SetGameRecord((int)_gameTime, true);

		// The record uses the time cast to int, so 83.9 seconds is stored as 83.
		_appManager.UserInfoSave();

		UnitySingleton<UIResult>.Instance.OpenResultUI(null);
	}

	/// <summary>
	/// Like RESULTEnter, but records nothing and passes _ealryAction to the result UI.
	/// </summary>
	private IEnumerator EALRYRESULTEnter()
	{
		_cardManager.CardManagerInit();

		yield return null;

		UnitySingleton<UIResult>.Instance.OpenResultUI(_ealryAction);
	}

	public void CheckBgCameraColor()
	{
		switch (_appManager.ThemeID)
		{
			case (int)THEME_ID.HALLOWEEN:
				_bgCamera.backgroundColor = _bgCamColors[1];
				break;

			default:
				_bgCamera.backgroundColor = _bgCamColors[0];
				break;
		}
	}

	/// <summary>
	/// Loads saved play data and registers CheckMenuEvent for app events; OnDestroy removes it.
	/// With a save it resumes straight into GAMEPLAY, otherwise it goes to LOBBY with fresh save
	/// data.
	/// </summary>
	private void StageInit()
	{
		AppManager.AddAppEventCallabck(CheckMenuEvent);

		UnitySingleton<ObjectPool>.Instance.ObjectPoolInit();

		UnitySingleton<InappManager>.Instance.InappInit();

		_adsBalloon = GameObject.Find("UI Root/CardParent/BG/AdsBalloon").GetComponent<AdsBalloon>();
		_adsBalloon.Init();

		_gameSaveData = _gameSaveData.LoadGamePlayData();
		switch (_appManager.ThemeID)
		{
			case (int)THEME_ID.CHRISTMAS:
			case (int)THEME_ID.HALLOWEEN:

				ExportCookTheme _ect = UnitySingleton<DataManager>.Instance.GetCookThemeCurrentEvent();

				// A saved themed game is deleted when no theme event is current, so such a game is
				// never resumed.
				if (_ect == null && null != _gameSaveData)
				{
					_gameSaveData.DeleteData();
					_gameSaveData = null;
				}
				break;
		}

		UnitySingleton<SoundManager>.Instance.MainBgmStart();


		// Resuming skips the lobby, so the first-lobby flag is cleared and the run's combo stars,
		// combo runs, coins and time are restored from the save before the cards load.
		if (null != _gameSaveData)
		{
			_cardManager.SetCanClickDropDownBtn(false);

			if (!_appManager.UserSystem.isGpgsSingInNo)
			{
				UnitySingleton<SocialManager>.Instance.SignIn(value =>
				{

				});
			}

			_appManager.SetFirstCallLobby(false);

			_cardManager.UpCardPos(true);

			UICookingTower cookingTower =  UICookingTower.Instance;

			if(null != cookingTower)
			{
				cookingTower.IsEnableTouch = false;

				cookingTower.TowerReGameStart();
			}

			_comboStar = _gameSaveData._comboStar;

			_comboRun = _gameSaveData._comboRunCount;

			SetGameCoin(_gameSaveData._coin);
			_topUi.InitGameCoin(_gameSaveData._coin);

			_gameTime = _gameSaveData._gameTime;


			_botUi.SwitchItemIcons(true);
			_ingameUiController.SwitchTabToPlay(false);


			_cardManager.LoadPreSavedGame();

			_botUi.DownLobbyIcon(true, 3, true);
			_topUi.SwitchTopBtns(true);
			SetGameStatus(GAME_STATUS.GAMEPLAY);

			if (_gameSaveData._combo > 0)
			{
				_combo = _gameSaveData._combo;
				_topUi.SetSavedComboGuage(_combo);
			}
			else
			{
				_topUi.InitComboGuage();
			}

			_winningStreak.OnWinningStreakObj();

			// Counts as a lobby entry, so the next LOBBYEnter raises the lobby icon.
			++lobbyIconUpCount;
		}
		else
		{
			SetGameStatus(GAME_STATUS.LOBBY);
			_gameSaveData = new GameSaveData();
		}
	}

	/// <summary>
	/// Shows the match start popup; closing it moves to MATCHGAMESTART.
	/// </summary>
	public void StartMatchCardGame()
	{
		UIPopupMatchresult resultPopup = (UIPopupMatchresult)UIPopupBase.Push("ui_popup_matchresult", true);

		resultPopup.IsKeyBackUsed = false;
		resultPopup.OpenResult(MATCH_POPUP_KIND.START, false);

		resultPopup.onPopupMessage = delegate (UIPopupBase shopPopupBase)
		{
			UIPopupBase.Pop(resultPopup);

			SetGameStatus(GAME_STATUS.MATCHGAMESTART);
		};
	}

	/// <summary>
	/// Disables tower touch and the streak object, switches the item icons to match mode, starts
	/// the match game and moves straight to MATCHGAMEPLAY.
	/// </summary>
	private IEnumerator MATCHGAMESTARTEnter()
	{
		UICookingTower.Instance.IsEnableTouch = false;

		_winningStreak.OffWinningStreakObj(false);

		_topUi.MenuPurchaseProcConfigBtnSwitch(false);

		_botUi.SwitchMatchItemIcon(true);

		_cardManager.StartMatchGame();

		SetGameStatus(GAME_STATUS.MATCHGAMEPLAY);

		yield return null;
	}

	/// <summary>
	/// Number of lobby entries counted by LOBBYEnter and by a resumed game; only zero and non-zero
	/// are checked.
	/// </summary>
	private int lobbyIconUpCount = 0;

	private const string _N = "_N";				//今回の結果
	/// <summary>
	/// Star count of the unsaved run, applied only when _EARLY holds 0.
	/// </summary>
	private const string _R = "_R";
	private const string _M = "_M";				//今回のミッション
	/// <summary>
	/// Combo run count of the unsaved run, passed to daily missions for both full and early
	/// results.
	/// </summary>
	private const string _RUN = "_RUN";
	private const string _E = "_E";				//記録
	private const string _EARLY = "_EARLY";		//途中で抜けてきたか

	public void SetGameGiveUp(bool value)
	{
		_gameGiveUp = value;
	}

	public void CanSaveGame(bool value)
	{
		_canGameSave = value;
	}

	public void GameStart(bool value)
	{
		SetGameStatus(GAME_STATUS.GAMESTART);
	}

	private int _lastClearMenuID = 0;
	/// <summary>
	/// True only for a newly cleared menu whose id is 2 or more when AppManager still allows a
	/// review. The id is recorded before the later checks, so a rejected menu is not checked again.
	/// </summary>
	public bool OpenReview()
    {
		// 料理クリアカウント
		if (null != UICookingTower.Instance.CurrentClearCookeMenu && UICookingTower.Instance.CurrentClearCookeMenu.cookMenuData.mid != _lastClearMenuID)
		{
			_lastClearMenuID = UICookingTower.Instance.CurrentClearCookeMenu.cookMenuData.mid;
		}
		else
        {
			return false;
        }
		// メニューレベルが2未満では開かない
		if(_lastClearMenuID < 2)
        {
			return false;
        }
		// すでに開かれて、or拒絶されていたら開かない
		if (!_appManager.CanOpenReview())
		{
			return false;
		}
		return true;
	}

	private bool _isRevewPopupOn = false;

    /// <summary>
    /// If the new game panel is open, pause closes it and returns to GAMEPLAY instead of pausing.
    /// </summary>
    private IEnumerator PAUSEEnter()
	{
		if (_ingameUiController._newGamePanel.activeSelf)
		{
			SetGameStatus(GAME_STATUS.GAMEPLAY);

			UnitySingleton<BotUI>.Instance.OnClickNewGameBG();
			yield break;
		}
		_isPause = true;

		_cardManager.StopNoMoreHint();

		_botUi.CheckDirection();

		// Time scale 0 freezes scaled-time play; only the custom replies below set it back to 1.
		AppManager.SetTimeScale(0f);

		_pausePopup = UIPopupBase.Push("ui_popup_pause", true);
		_pausePopup.popupTween = UIPopupTween.Tween;
		_pausePopup.onPopupMessage = delegate (UIPopupBase popupBase)
		{
			if (popupBase.popupParam.msg == UIPopupMsg.Ok)
			{

			}
			else if (popupBase.popupParam.msg == UIPopupMsg.Custom)
			{
				AppManager.SetTimeScale(1f);
				_isPause = false;
				// Custom params: 1 resumes play, 2 leaves for the lobby, 3 retries the same cards,
				// 4 starts a new game. The popup is popped after handling in every case.
				switch (popupBase.popupParam.param)
				{
					case 1:
						SetGameStatus(GAME_STATUS.GAMEPLAY);
						break;
					case 2:
						_cardManager.SwitchKSpr(false, true);

						// With coins earned and a next restaurant, the early result screen shows
						// first and ExitGameOnPausePopup runs when it closes; otherwise the record
						// is saved and the lobby opens at once.
						if (_coin > 0 && UICookingTower.Instance.IsExistNextRestaurant)
						{
							_winningStreak.OffWinningStreakObj(false);

							InitCombo(true);
							SetEalryAction(ExitGameOnPausePopup);
							SetGameStatus(GAME_STATUS.EALRYRESULT);
						}
						else
						{
							_cardManager.RefreshAllBackCard(true);

							_winningStreak.OffWinningStreakObj(false);

							// 今回の記録
							_appManager.SetGameRecord((int)_gameTime, false);

							_appManager.UserInfoSave();

							SetGameStatus(GAME_STATUS.LOBBY);
							_botUi.SwitchItemIcons(false);

							_ingameUiController.SwitchTabToPlay(true);

							InitCombo(true);
						}

						_adsBalloon.Stop();
						break;
					// Retry records the time, resets the cards with ReTry and goes back to
					// CARDMOVING.
					case 3:
						_winningStreak.OffWinningStreakObj(false);

						// 今回の記録
						_appManager.SetGameRecord((int)_gameTime, false);

						_appManager.UserInfoSave();

						_cardManager.ReTry();

						SetGameStatus(GAME_STATUS.CARDMOVING);

						InitCombo(true);
						_adsBalloon.Stop();
						break;
					// Like param 2, but the early result leads to NewGmaeOnPausePopup and the
					// direct path restarts the cards.
					case 4:
						if (_coin > 0 && UICookingTower.Instance.IsExistNextRestaurant)
						{
							_winningStreak.OffWinningStreakObj(false);

							InitCombo(true);
							SetEalryAction(NewGmaeOnPausePopup);
							SetGameStatus(GAME_STATUS.EALRYRESULT);
						}
						else
						{
							_winningStreak.OffWinningStreakObj(false);

							// 今回の記録
							_appManager.SetGameRecord((int)_gameTime, false);

							_appManager.UserInfoSave();

							_cardManager.ReStart();

							SetGameStatus(GAME_STATUS.CARDMOVING);

							InitCombo(true);
						}

						_adsBalloon.Stop();
						break;
				}
			}
			UIPopupBase.Pop(popupBase);
		};

		yield return null;
	}

	/// <summary>
	/// Early result callback for leaving: records the time, deletes the saved game so it is not
	/// resumed, and enters the lobby.
	/// </summary>
	private void ExitGameOnPausePopup(bool value)
	{
		_cardManager.RefreshAllBackCard(true);

		_cardManager.InitCardManagerPos();

		_winningStreak.OffWinningStreakObj(false);

		_appManager.SetGameRecord((int)_gameTime, false);

		_appManager.UserInfoSave();

		_gameSaveData.DeleteData();

		SetGameStatus(GAME_STATUS.LOBBY);
		_botUi.SwitchItemIcons(false);

		SetEalryAction(null);
	}

	/// <summary>
	/// Early result callback for a new game: resets and raises the cards, records the time and
	/// restarts in CARDMOVING.
	/// </summary>
	private void NewGmaeOnPausePopup(bool value)
	{
		_cardManager.InitCardManagerPos();

		_cardManager.UpCardPos(true);

		_winningStreak.OffWinningStreakObj(false);

		// 今回の記録
		_appManager.SetGameRecord((int)_gameTime, false);

		_appManager.UserInfoSave();

		_cardManager.ReStart();

		SetGameStatus(GAME_STATUS.CARDMOVING);

		SetEalryAction(null);

		_botUi.SwitchItemIcons(true);
	}

	public void SetEalryAction(Action<bool> action)
	{
		_ealryAction = action;
	}

	public void SetStartTime(float time)
	{
		_gameTime = time;
	}

	/// <summary>
	/// Resets the per-run counters; _gameTime is not reset here.
	/// </summary>
	public void InitGameVariable()
	{
		_timeCheckFs = 0f;

		_coin = 0;
		_combo = 0;
		_comboStar = 0;
		_comboRun = 0;

		_topUi.RefreshCoin(false);
	}

	public void SetComboCountUp()
	{
		++_comboStar;
	}

	public void GameComboCountUp()
	{
		_topUi.RefreshComboLabel();
	}

	public void InitCombo(bool isGameClear = false)
	{
		if (isGameClear)
		{
			_cardManager.ReleaseAllComboCard();
		}

		_combo = 0;

		_topUi.StopComboGuage();
	}

	public void RefreshComboUI()
	{
		_combo = 0;

		_topUi.StopComboGuage();
	}

	/// <summary>
	/// Each match adds one combo. The first starts the gauge, the 2nd to 4th extend it, and the 5th
	/// starts a combo card, counts a combo run and resets the combo to 0. A game clear resets the
	/// combo instead.
	/// </summary>
	public void SetAddCombo()
	{
		if (_cardManager._gameClear)
		{
			InitCombo();
			return;
		}

		++_combo;

		if (_combo <= 1)
		{
			_topUi.StartComboGuage();
		}
		else if (_combo < 5)
		{
			_topUi.AddCombo(_combo);
		}
		else
		{
			_topUi.AddCombo(_combo);

			if (_appManager.UserPlay.tutorialIndex == 0)
			{
				_tutorialComboCard = _cardManager.GetComboCompleteCard();

				if (null != _tutorialComboCard)
				{
					_tutorialComboCard.StartComboWaitProc();

					_comboRun++;
				}
			}
			else
			{
				CCard comboCard = _cardManager.GetComboCompleteCard();

				if (null != comboCard)
				{
					comboCard.StartComboWaitProc();

					_comboRun++;
				}
			}

			RefreshComboUI();
		}
	}

	/// <summary>
	/// The running total never goes below 0. Example: 3 plus -5 gives 0. The coin animation plays
	/// only for positive amounts.
	/// </summary>
	public void SetAddGameCoin(int coin, bool playSound = true)
	{
		_coin += coin;

		_coin = Mathf.Max(_coin, 0);

		_topUi.RefreshCoin(true);
		if (coin > 0)
		{
			_topUi.PlayCoinAni(playSound);
		}
	}

	public void SetGameCoin(int coin)
	{
		_coin = coin;

		_topUi.RefreshCoin(true);
	}

	/// <summary>
	/// Only the first call per game has any effect, until Continue clears the flag. The shake uses
	/// dontStop, so later shakes cannot cut it short.
	/// </summary>
	public void GameOver()
	{
		if (_isGameOver) return;

		MainCameraShaking(0.15f, 0.2f, 1f, true);
		_isGameOver = true;

		SetGameStatus(GAME_STATUS.RESULT);
	}

	public void Continue()
	{
		_isGameOver = false;
	}

	public void SetGameStatus(GAME_STATUS status)
	{
		CurrentState = status;
	}

	/// <summary>
	/// Losing focus during GAMEPLAY or PAUSE saves the game when saving is enabled, and also saves
	/// the running time; regaining focus ends the wait on the review popup.
	/// </summary>
	private void OnApplicationFocus(bool value)
	{
		_onFocus = value;

		if (!value)
		{
			switch ((GAME_STATUS)CurrentState)
			{
				case GAME_STATUS.GAMEPLAY:
				case GAME_STATUS.PAUSE:
					if (_canGameSave)
					{
						_gameSaveData.SaveGamePlayData();
					}
					break;
			}

			if (null != _appManager)
			{
                _appManager.UserMission.SetAppRunningTime();
                _appManager.UserInfoSave();
			}
		}
		else
        {
			_isRevewPopupOn = false;
        }
	}

	public void InitShareClick()
	{
		_isShareClick = 0;
	}

	/// <summary>
	/// Always returns true.
	/// </summary>
	public bool CheckShareCoin()
	{
		return true;
	}

	/// <summary>
	/// Renders the share cameras into _screenShot; _screenShotComplete is true again only after the
	/// coroutine ends.
	/// </summary>
	public void CaptureScreen()
	{
		_screenShotComplete = false;
		StartCoroutine(RenderToTexture( _ingameUiController._uiRoots.manualWidth, _ingameUiController._uiRoots.manualHeight, _screenShot));
	}

	public int rectx;
	public int recty;

	/// <summary>
	/// The size arguments are replaced by the renderx and rendery fields. The rectx, recty
	/// rectangle is copied from the render texture into a texture sized like the target UITexture.
	/// </summary>
	private IEnumerator RenderToTexture(int renderSizeX, int renderSizeY, UITexture uitextureForSave)
	{
		_directSpr.MakePixelPerfect();
		_directSpr.transform.localScale = new Vector3(1.5f, 1.5f, 1f);

		// Waits for the end of the frame so the direction sprite's new scale is drawn before the
		// cameras render.
		yield return new WaitForEndOfFrame();

		renderSizeX = renderx;
		renderSizeY = rendery;

		int targetWidth = uitextureForSave.width;
		int targetHeight = uitextureForSave.height;

		RenderTexture rt = new RenderTexture(renderSizeX, renderSizeY, 24);
		Texture2D screenShot = new Texture2D(targetWidth, targetHeight, TextureFormat.RGB24, false);

		_shareCamera.targetTexture = rt;
		_shareCamera2.targetTexture = rt;

		// Both cameras draw into the same render texture, so the second one draws over the first.
		_shareCamera.Render();
		_shareCamera2.Render();

		RenderTexture.active = rt;
		// ReadPixels reads from RenderTexture.active, so the texture must be made active first.
		screenShot.ReadPixels(new Rect(rectx, recty, renderSizeX, renderSizeY), 0, 0);
		screenShot.Apply();

		uitextureForSave.mainTexture = screenShot;

		RenderTexture.active = null;

		// Clearing the targets sends the cameras back to the screen before the render texture is
		// destroyed.
		_shareCamera.targetTexture = null;
		_shareCamera2.targetTexture = null;

		Destroy(rt);

		yield return null;

		_screenShotComplete = true;
	}

	/// <summary>
	/// Replaces any running shake unless a dontStop shake is still going.
	/// </summary>
	public void MainCameraShaking(float time, float shakeAmount, float decreaseFactor, bool dontStop = false)
	{
		if (_isDontStop) return;

		if (dontStop)
		{
			_isDontStop = true;
		}

		if (null != _camShaking)
		{
			StopCoroutine(_camShaking);
		}

		_camShaking = CamShake(time, shakeAmount, decreaseFactor);
		StartCoroutine(_camShaking);
	}

	/// <summary>
	/// Moves the main camera to random offsets up to shakeAmount around _originalMainCamPos. It
	/// uses unscaled time, so it also runs while time scale is 0. Example: time 0.15 with factor 1
	/// lasts about 0.15 seconds.
	/// </summary>
	private IEnumerator CamShake(float time, float shakeAmount, float decreaseFactor)
    {
		Transform camTr = Camera.main.transform;
		while (time > 0)
		{
			camTr.localPosition = _originalMainCamPos + UnityEngine.Random.insideUnitSphere * shakeAmount;

			time -= Time.unscaledDeltaTime * decreaseFactor;

			yield return null;
		}

		camTr.localPosition = _originalMainCamPos;

		_camShaking = null;

		_isDontStop = false;
	}

	/// <summary>
	/// A menu purchase event starts CheckMenuProc only in the lobby and only while the popup chain
	/// is not running.
	/// </summary>
	public void CheckMenuEvent(AppEventType eventType)
    {
		switch(eventType)
        {
			case AppEventType.MENUPURCHASE:
				if (!_ceheckDailyReward && CurrentState.Equals(GAME_STATUS.LOBBY))
				{
					StartCoroutine(CheckMenuProc());
				}
				break;
		}
    }

	/// <summary>
	/// Waits for all popups to close. If a purchase is pending and the cards are down, it raises
	/// them to the middle, waits for the slide and two more frames, and then runs the purchase
	/// flow.
	/// </summary>
	private IEnumerator CheckMenuProc()
    {
		while (UIPopupBase.PopupCount > 0)
		{
			yield return null;
		}

		UICookingTower cookingTower = UICookingTower.Instance;
		if (null != cookingTower && cookingTower.IsUserMenuBuyCheck())
		{
			SetCanStart(false);
			cookingTower.IsEnableTouch = false;

			if(_cardManager._currentCardParentPos == CARD_PARENT_POS.DOWN)
            {
				_cardManager.MidCardPos(false);

				while (_cardManager._upDownProc != null)
				{
					yield return null;
				}

				yield return null;
				yield return null;
			}

			SetGameStatus(GAME_STATUS.MENU_PURCHASE);
			yield return cookingTower.UserMenuBuyCheck();

			cookingTower.ShowGeustCeremonyAll(true);

			UnitySingleton<MenuPurchase>.Instance.OnNextBtn();
			UnitySingleton<MenuPurchase>.Instance.SetCanBtnClick(true);
        }
    }

	/// <summary>
	/// Also enables or disables the card drop-down button, so the two always match.
	/// </summary>
	public void SetCanStart(bool value)
	{
		_canStart = value;
		UnitySingleton<CardManager>.Instance.SetCanClickDropDownBtn(value);
	}

	/// <summary>
	/// Theme change callback. -1 enables play and places the cards as in the lobby; 0 resets the
	/// coin icon, tab, cards, streak object, BGM and background.
	/// </summary>
	public void CallbackThemeChange(int status)
    {
		switch(status)
        {
			case -1:

				SetCanStart(true);

				switch (_appManager.ThemeID)
				{
					case (int)THEME_ID.CHRISTMAS:
					case (int)THEME_ID.HALLOWEEN:
						if (UICookingTower.Instance.IsExistNextRestaurant)
						{
							_cardManager.MidCardPos(false);
						}
						else
						{
							_ingameUiController.OnReturnToHome();
						}
						break;
					default:
						_cardManager.MidCardPos(false);
						break;
				}
				break;

			case 0:
				_topUi.RefreshCoinIcon();
				_ingameUiController.SwitchTabToPlay(true);
				_cardManager.RefreshAllBackCard(true);
				_winningStreak.OnWinningStreakObj();
				UnitySingleton<SoundManager>.Instance.MainBgmStart();
				_cardManager.SwitchBgColor();
				_cardManager.DownCardPos(true);
				_cardManager.InitDropDownBtn();
				break;
		}
    }

	/// <summary>
	/// Removes the app event callback added in StageInit.
	/// </summary>
	private void OnDestroy()
    {
		AppManager.RemoveAppEventCallback(CheckMenuEvent);
    }
}
