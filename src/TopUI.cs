using UnityEngine;
using System.Collections;

/// <summary>
/// The top bar of the main scene: the coin counter (the game's coins while playing, the theme's
/// coins in the lobby), the star counter with the five-step combo gauge, the game time and the
/// pause button. Flying coins and stars aim at its icons and are parented to its panel.
/// </summary>
public class TopUI : UnitySingleton<TopUI>
{
	private const int _comboMax = 5;

	private Transform _transform;

	private StageManager _stageManager;

	private AppManager _appManager;

	private GameObject _coinObj;
	private UISprite _coinIcon;
	private UILabel _coinLabel;
	private Animation _coinAni;
	private Transform _coinParent;

	private GameObject _comboObj;
	private UILabel _comboLabel;
	private UISprite _comboGauge;
	private Animation _comboAni;
	private Transform _comboParent;

	private GameObject _timeObj;
	private UILabel _timeLabel;

	private GameObject _pauseBtn;
	private GameObject _btnObj;

	private ParticleSystem[] _particles;

	private IEnumerator _coinLerpProc;
	private IEnumerator _starLerpProc;

	public UIPanel _topPanel { get; private set; }

	public Transform _coinIconPos { get; private set; }

	/// <summary>
	/// Where flying stars land: the star icon of the combo panel.
	/// </summary>
	public Transform _comboStartPos { get; private set; }

	/// <summary>
	/// World position of the combo gauge, read by the tutorial to ring it.
	/// </summary>
	public Vector3 _comboMPosition
	{
		get { return _comboGauge.transform.position; }
	}

	protected override void Init()
	{
		_transform = transform;

		_topPanel = GetComponent<UIPanel>();

		_coinObj = _transform.Find("Coin").gameObject;
		_coinParent = _coinObj.transform.parent;
		_coinIcon = _coinObj.transform.Find("Icon").GetComponent<UISprite>();
		_coinIconPos = _coinIcon.transform;
		_coinAni = _coinIcon.GetComponent<Animation>();
		_coinLabel = _coinObj.transform.Find("Label").GetComponent<UILabel>();

		_comboObj = _transform.Find("Combo").gameObject;
		_comboParent = _comboObj.transform.parent;
		_comboStartPos = _comboObj.transform.Find("Icon");
		_comboAni = _comboStartPos.GetComponent<Animation>();
		_comboLabel = _comboObj.transform.Find("Label").GetComponent<UILabel>();
		_comboGauge = _comboObj.transform.Find("Gauge").GetComponent<UISprite>();

		_timeObj = _transform.Find("Time").gameObject;
		_timeLabel = _timeObj.transform.Find("Label").GetComponent<UILabel>();

		_btnObj = _transform.Find("Btns").gameObject;
		_pauseBtn = _btnObj.transform.Find("Pause").gameObject;

		// One particle per flag of PlayMenuPurchaseParticle.
		_particles = new ParticleSystem[3];
		for (int i = 0; i < _particles.Length; i++)
		{
			_particles[i] = _transform.Find(string.Format("Particle{0}", i + 1)).GetComponent<ParticleSystem>();
		}
	}

	/// <summary>
	/// Runs at PREPLAY: wires the pause button and shows the lobby values.
	/// </summary>
	public void TopUiInit()
	{
		if (null != _stageManager)
			return;

		_stageManager = GameObject.Find("StageManager").GetComponent<StageManager>();
		_appManager = UnitySingleton<AppManager>.Instance;

		UIButtonEvent be = UIButtonEvent.Get(_pauseBtn);
		be.AddClickEvent(be.PlaySoundClick);
		be.AddClickEvent(OnClickPause);

		RefreshCoinIcon();
		InitComboGuage();
		InitTime();
		SwitchTopBtns(false);
	}

	/// <summary>
	/// Pauses only a running game with no popup open; StageManager's PAUSE state opens the pause
	/// popup.
	/// </summary>
	public void OnClickPause()
	{
		if ((GAME_STATUS)_stageManager.CurrentState != GAME_STATUS.GAMEPLAY)
			return;

		if (UIPopupBase.PopupCount > 0)
			return;

		_stageManager.SetGameStatus(GAME_STATUS.PAUSE);
	}

	/// <summary>
	/// true for a game, false for the lobby: the pause button and the time show only in a game,
	/// and the star counter shows the game's combo stars or the player's stars.
	/// </summary>
	public void SwitchTopBtns(bool value)
	{
		_btnObj.SetActive(true);
		_pauseBtn.SetActive(value);
		_timeObj.SetActive(value);

		if (value)
		{
			RefreshComboLabel();
		}
		else
		{
			InitStar();
		}
	}

	/// <summary>
	/// The buttons are hidden while a menu purchase or the match game runs; the next lobby entry
	/// (SwitchTopBtns) shows them again.
	/// </summary>
	public void MenuPurchaseProcConfigBtnSwitch(bool value)
	{
		_btnObj.SetActive(value);
	}

	/// <summary>
	/// The result screen hides the pause button.
	/// </summary>
	public void SetResultUI(bool value)
	{
		_pauseBtn.SetActive(value);
	}

	#region Coin
	/// <summary>
	/// Coins count only while there is a restaurant left to open, so without one the coin counter
	/// is hidden.
	/// </summary>
	public void SetCoinIcon(bool value)
	{
		RefreshCoinIcon();
		_coinObj.SetActive(value);
	}

	/// <summary>
	/// Each theme has its own coin, so the icon follows the current theme.
	/// </summary>
	public void RefreshCoinIcon()
	{
		_coinIcon.spriteName = AppManager.GetCoinSprNames(COIN_SPR_KIND.INGAME);
	}

	/// <summary>
	/// The player's coins of the current theme.
	/// </summary>
	public void InitCoin()
	{
		StopCoinLerp();
		SetCoinLabel(_appManager.GetCoinTheme());
	}

	public void InitGameCoin(int coin)
	{
		StopCoinLerp();
		SetCoinLabel(coin);
	}

	/// <summary>
	/// The coins of the running game; value only marks a change made while playing.
	/// </summary>
	public void RefreshCoin(bool value)
	{
		StopCoinLerp();
		SetCoinLabel(_stageManager._coin);
	}

	public void RefreshCoinLerp(int start, int end)
	{
		StopCoinLerp();
		_coinLerpProc = CoinLerpProc(start, end);
		StartCoroutine(_coinLerpProc);
	}

	public void PlayCoinAni(bool playSound)
	{
		if (playSound)
		{
			UnitySingleton<SoundManager>.Instance.PlayEFT(SoundClip.COIN_UP, 0.7f);
		}

		_coinAni.Play();
	}

	/// <summary>
	/// Puts the coin counter under a popup so it shows above it; null puts it back.
	/// </summary>
	public void SwitchCoinPanel(Transform parent)
	{
		_coinObj.transform.parent = (null == parent) ? _coinParent : parent;
	}

	private void SetCoinLabel(int coin)
	{
		_coinLabel.text = string.Format("{0:#,##0}", coin);
	}

	private void StopCoinLerp()
	{
		if (null != _coinLerpProc)
		{
			StopCoroutine(_coinLerpProc);
			_coinLerpProc = null;
		}
	}

	/// <summary>
	/// Counts from start to end in one second, then sets end exactly.
	/// </summary>
	private IEnumerator CoinLerpProc(int start, int end)
	{
		float fs = 0f;
		while (fs < 1f)
		{
			fs += Time.deltaTime;
			SetCoinLabel((int)Mathf.Lerp(start, end, fs));
			yield return null;
		}

		SetCoinLabel(end);
		_coinLerpProc = null;
	}
	#endregion

	#region Star and combo
	/// <summary>
	/// The player's stars.
	/// </summary>
	public void InitStar()
	{
		RefreshComboLabel(_appManager.UserItem.star);
	}

	/// <summary>
	/// The stars the running game has earned with combos.
	/// </summary>
	public void RefreshComboLabel()
	{
		RefreshComboLabel(_stageManager._comboStar);
	}

	public void RefreshComboLabel(int value)
	{
		StopStarLerp();
		_comboLabel.text = string.Format("{0:#,##0}", value);
	}

	public void RefreshStarLerp(int start, int end)
	{
		StopStarLerp();
		_starLerpProc = StarLerpProc(start, end);
		StartCoroutine(_starLerpProc);
	}

	public void PlayComboAni()
	{
		UnitySingleton<SoundManager>.Instance.PlayEFT(SoundClip.STAR_INSERT, 1f);
		_comboAni.Play();
	}

	/// <summary>
	/// Puts the star counter under a popup so it shows above it; null puts it back.
	/// </summary>
	public void SwitchComboPanel(Transform parent)
	{
		_comboObj.transform.parent = (null == parent) ? _comboParent : parent;
	}

	public void InitComboGuage()
	{
		SetComboGauge(0);
	}

	/// <summary>
	/// The first combo of a chain.
	/// </summary>
	public void StartComboGuage()
	{
		SetComboGauge(1);
	}

	/// <summary>
	/// combo of five fills the gauge; StageManager then empties it with StopComboGuage.
	/// </summary>
	public void AddCombo(int combo)
	{
		SetComboGauge(combo);
		_comboAni.Play();
	}

	public void StopComboGuage()
	{
		SetComboGauge(0);
	}

	public void SetSavedComboGuage(int combo)
	{
		SetComboGauge(combo);
	}

	private void SetComboGauge(int combo)
	{
		_comboGauge.fillAmount = Mathf.Clamp01((float)combo / _comboMax);
	}

	private void StopStarLerp()
	{
		if (null != _starLerpProc)
		{
			StopCoroutine(_starLerpProc);
			_starLerpProc = null;
		}
	}

	private IEnumerator StarLerpProc(int start, int end)
	{
		float fs = 0f;
		while (fs < 1f)
		{
			fs += Time.deltaTime;
			_comboLabel.text = string.Format("{0:#,##0}", (int)Mathf.Lerp(start, end, fs));
			yield return null;
		}

		_comboLabel.text = string.Format("{0:#,##0}", end);
		_starLerpProc = null;
	}
	#endregion

	#region Time
	public void InitTime()
	{
		SetTime(0);
	}

	/// <summary>
	/// Shows seconds as minutes and seconds, e.g. 125 as "02:05".
	/// </summary>
	public void SetTime(int time)
	{
		_timeLabel.text = string.Format("{0:00}:{1:00}", time / 60, time % 60);
	}
	#endregion

	#region Particle
	/// <summary>
	/// Each true flag plays one of the three celebration particles of the bar.
	/// </summary>
	public void PlayMenuPurchaseParticle(bool first, bool second = false, bool third = false)
	{
		bool[] flags = new bool[] { first, second, third };
		for (int i = 0; i < _particles.Length; i++)
		{
			if (flags[i])
			{
				_particles[i].Play();
			}
		}
	}

	public void StopMenuPurchaseParticle()
	{
		for (int i = 0; i < _particles.Length; i++)
		{
			_particles[i].Stop();
		}
	}
	#endregion
}
