/*
 * Runs two overlay panels under this object: a "Menu" panel shown after a menu is cleared, and a
 * "restaurant" panel shown when a restaurant is cleared, reopened or first opened after install.
 * Each panel's four parts (title, content, chef, button) slide in one after another about 0.1 s
 * apart with the "LeftToCenter" clip and slide out the same way with "CenterToRight". Button
 * clicks pass only while _canMenuPurchaseBtn is true, and the entry coroutines set it only after
 * the button has finished arriving. MenuPurchaseInit must run before any open method, because it
 * resolves every child object and wires both buttons. Other UI is hidden when a panel opens; in
 * this class only the first-open close path shows it again, while the other close paths end by
 * setting the game status to LOBBY.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MenuPurchase : UnitySingleton<MenuPurchase>
{
	// animation clip names
	private static string[] _aniNames = { "LeftToCenter", "CenterToRight" };

    private StageManager _stageManager;

	#region Menu Purcase Objects
    /// <summary>
    /// Root of the menu panel. Its TitleObj, ContentObj, ChefObj and BtnObj children are shown in
    /// that order and are all hidden together on close.
    /// </summary>
    private GameObject _menuObj;
	private GameObject _titleObj;
	private GameObject _contentObj;
	private GameObject _chefObj;
	/// <summary>
	/// The ChefHead child. It stays inactive until the menu entry sequence finishes and is hidden
	/// again when the panel closes.
	/// </summary>
	private GameObject _chefAnimator;
	private GameObject _menuBtnObj;

	private GameObject _menuOkBtn;
	private UILabel _menuOkBtnLabel;

	private Animation _titleAni;
	private Animation _contentAni;
	private Animation _chefAni;
	private Animation _menuBtnAni;
	#endregion

	#region Restaurant Ready Objects
	/// <summary>
	/// Root of the restaurant panel. Its parts mirror the menu panel, but the title and content are
	/// text labels filled in at runtime.
	/// </summary>
	private GameObject _restaurantObj;
	private GameObject _resTitleObj;
	private GameObject _resContentObj;
    private GameObject _resChefObj;
	private GameObject _resMenuBtnObj;
	private UILabel _resMenuBtnLabel;

    private UILabel _resTitleLabel;
    private UILabel _resContentLabel;

	private GameObject _restaurantOkBtn;

	private Animation _resTitleAni;
	private Animation _resContentAni;
	/// <summary>
	/// Not looked up in MenuPurchaseInit. It is an Animation added to a guest prefab spawned under
	/// _resChefObj, and that guest is destroyed and rebuilt each time the restaurant panel slides
	/// in.
	/// </summary>
	private Animation _resChefAni;
	private Animation _resMenuBtnAni;

	#endregion

	// buttons  
	private bool _canMenuPurchaseBtn = false;

    // effect particle coroutine
    private IEnumerator _effectParticleProc;

	// 레스토랑 매뉴에서 보상을 기다리는가
	private bool _isFirst = false;

	/// <summary>
	/// Set by AppInstallRestaurantOpen. While true, the restaurant button routes to
	/// AppInstallFirstOpenCloseProc, which clears it.
	/// </summary>
	private bool _isAppInstallFirstOpen;

    private IngameUIController _ingameUIController;


	/// <summary>
	/// Left empty; all setup happens in MenuPurchaseInit, which needs the scene objects to be in
	/// place.
	/// </summary>
	protected override void Init()
	{
		
	}


	/// <summary>
	/// Finds the scene objects by fixed hierarchy paths and caches them. Each OK button gets the
	/// click sound first and its handler second. It finishes with both panels and all their parts
	/// inactive, so the open coroutines can switch them on one by one.
	/// </summary>
	public void MenuPurchaseInit()
	{
        // GameObject.Find matches by name and skips inactive objects. If either object is absent,
        // Find returns null and the GetComponent call throws.
        _stageManager = GameObject.Find("StageManager").GetComponent<StageManager>();
        _ingameUIController = GameObject.Find("UI Root/IngameUI").GetComponent<IngameUIController>();
        
		#region Menu Purcase
        _menuObj = transform.Find("Menu").gameObject;

        _menuOkBtn = _menuObj.transform.Find("BtnObj/Btn").gameObject;
        _menuOkBtnLabel = _menuOkBtn.transform.Find("Label").GetComponent<UILabel> ();
        UIButtonEvent uiButtonEvent = UIButtonEvent.Get(_menuOkBtn);
        uiButtonEvent.AddClickEvent(uiButtonEvent.PlaySoundClick);
        uiButtonEvent.AddClickEvent(OnClickMenuPurchaseBtn);

        _titleObj = _menuObj.transform.Find("TitleObj").gameObject;
        _contentObj = _menuObj.transform.Find("ContentObj").gameObject;
        _chefObj = _menuObj.transform.Find("ChefObj").gameObject;
        _menuBtnObj = _menuObj.transform.Find("BtnObj").gameObject;

        _titleAni = _titleObj.transform.Find("Title").GetComponent<Animation>();
        _contentAni = _contentObj.transform.Find("Content").GetComponent<Animation>();
        _chefAni = _chefObj.transform.Find("Chef").GetComponent<Animation>();
        _menuBtnAni = _menuBtnObj.transform.Find("Btn").GetComponent<Animation>();

		_chefAnimator = _chefObj.transform.Find("Chef/ChefHead").gameObject;
		_chefAnimator.SetActive (false);
		#endregion

		#region Restaurant
		_restaurantObj = transform.Find("restaurant").gameObject;

		_resTitleObj = _restaurantObj.transform.Find("TitleObj").gameObject;
		_resContentObj = _restaurantObj.transform.Find("ContentObj").gameObject;
        _resChefObj = _restaurantObj.transform.Find("ChefObj").gameObject;
        _resMenuBtnObj = _restaurantObj.transform.Find("BtnObj").gameObject;
		_restaurantOkBtn = _resMenuBtnObj.transform.Find("Btn").gameObject;
		_resMenuBtnLabel = _restaurantOkBtn.transform.Find("Label").GetComponent<UILabel>();
        _resTitleLabel = _resTitleObj.transform.Find("Title").GetComponent<UILabel>();
        _resContentLabel = _resContentObj.transform.Find("Content").GetComponent<UILabel>();

		// The local uiButtonEvent is reused for the restaurant button, so the menu button keeps
		// the handlers it already received.
		uiButtonEvent = UIButtonEvent.Get(_restaurantOkBtn);
        uiButtonEvent.AddClickEvent(uiButtonEvent.PlaySoundClick);
        uiButtonEvent.AddClickEvent(OnClickRestaurantBtn);

		_resTitleAni = _resTitleObj.transform.Find("Title").GetComponent<Animation>();
		_resContentAni = _resContentObj.transform.Find("Content").GetComponent<Animation>();
        _resMenuBtnAni = _resMenuBtnObj.transform.Find("Btn").GetComponent<Animation>();
		#endregion

		// Each part is switched off along with its root, so turning a root back on later shows
		// nothing until each part is enabled again.
		_titleObj.SetActive(false);
		_contentObj.SetActive(false);
		_chefObj.SetActive(false);
		_menuBtnObj.SetActive(false);
		_menuObj.SetActive(false);

		_resTitleObj.SetActive (false);
		_resContentObj.SetActive (false);
		_resChefObj.SetActive (false); 
		_resMenuBtnObj.SetActive (false);
		_restaurantObj.SetActive (false);
	}

	public void SetCanBtnClick(bool value)
	{
		_canMenuPurchaseBtn = value;
	}

	#region AppInstall First Restaure Open
	/// <summary>
	/// Starts the first-open restaurant sequence. It hides the top config button, initialises daily
	/// missions and marks the first call, sets the first-open flag, blocks clicks, and hides the
	/// bottom bar, cards, in-game UI and winning streak before starting the coroutine.
	/// </summary>
	public void AppInstallRestaurantOpen()
	{
		UnitySingleton<TopUI>.Instance.MenuPurchaseProcConfigBtnSwitch(false);
		UnitySingleton<AppManager>.Instance.UserDailyMission.InitDailyMission();
		UnitySingleton<AppManager>.Instance.SetFirstDailyMissionCall(true);

		_isAppInstallFirstOpen = true;

		SetCanBtnClick(false);
		UnitySingleton<BotUI>.Instance.MenuProc(false);
		UnitySingleton<CardManager>.Instance.MenuProc(false, 10.0f);
        _ingameUIController.MenuProc(false, 10.0f);
        UnitySingleton<UIWinningStreak>.Instance.OffWinningStreakObj(false);
        StartCoroutine(AppInstallRestaurantOpenProc());
	}

    /// <summary>
    /// Builds the restaurant panel from CurrentCookeStore, the store being opened. It formats
    /// "restaurant_open" with the store name, spawns that store's clerk greeting with a sound,
    /// zooms the camera, labels the button "startgame", and enables clicks once the button
    /// animation ends.
    /// </summary>
    private IEnumerator AppInstallRestaurantOpenProc()
    {
        float fs = 0.0f;

        string store_name = null;
        int store_time = 0;
        int store_restar = 0;

        // If the tower or its current store is missing, store_name stays null, and string.Format
        // renders a null argument as empty text.
        UICookingTower cookingTower = UICookingTower.Instance;
        ExportCookStore currentCookStore = null;
        if (cookingTower != null)
        {
            UICookStore cookStore = cookingTower.CurrentCookeStore;
            if (cookStore != null)
            {
                currentCookStore = cookStore.cookStoreData;

                store_name = currentCookStore.Name;
                store_time = currentCookStore.retime;
                store_restar = currentCookStore.restar;

            }
        }

        _restaurantObj.SetActive(true);

        #region UI Set && Play Animation (Title)
        _resTitleObj.SetActive(true);
        _resTitleLabel.text = string.Format(UnitySingleton<DataManager>.Instance.GetGameText("restaurant_open"), store_name);
        _resTitleAni.Play(_aniNames[0]);
        // Time-based gap: deltaTime is added up until 0.1 s has passed. At 60 fps that takes about
        // six frames (6 × 0.0167 ≈ 0.1), so the next part starts roughly 0.1 s later whatever the
        // frame rate.
        while (fs < 0.1f)
        {
            fs += Time.deltaTime;
            yield return null;
        }
        #endregion

        #region UI Set && Play Animation2 (Content)

        _resContentObj.SetActive(true);
        _resContentLabel.text = UnitySingleton<DataManager>.Instance.GetGameText("restaurant_open_msg");
        _resContentAni.Play(_aniNames[0]);
        fs = 0.0f;
        while (fs < 0.1f)
        {
            fs += Time.deltaTime;
            yield return null;
        }
        #endregion
        // Removes the chef left by an earlier sequence. Destroy is deferred to the end of the
        // frame, but the reference is cleared now, so the check below always builds a new chef.
        if (_resChefAni != null)
        {
            Destroy(_resChefAni.gameObject);
            _resChefAni = null;
        }
        #region UI Set && Play Animation3 (Chef)

        _resChefObj.SetActive(true);
        if (_resChefAni == null)
        {
            // Loads the guest prefab named by the store's clerk under "Prefab/Guest/". It is
            // parented to the chef slot with unit scale and zero local offset, so it sits exactly
            // where the slot is.
            GameObject charObj = Instantiate(ResourceHelper.LoadAssetPrefab(string.Format("Prefab/Guest/{0}", currentCookStore.clerk)));
            charObj.transform.parent = _resChefObj.transform;
            charObj.transform.localScale = Vector3.one;
            charObj.transform.localPosition = Vector3.zero;
            CookGuest cg = charObj.GetComponent<CookGuest>();
            if (cg != null)
            {
                cg.SetSpeed(1.0f);
                UnitySingleton<SoundManager>.Instance.PlayEFT(SoundClip.MENUOPEN_YEAH, 1.0f);

                cg.SetAniState(CookGuest.AnimationState.Greeting);
            }
            // Adding an Animation and copying both slide clips from the content's Animation under
            // the same names lets the spawned chef move in step with the other parts.
            _resChefAni = charObj.AddComponent<Animation>();
        }

        _resChefAni.AddClip(_resContentAni.GetClip(_aniNames[0]), _aniNames[0]);
        _resChefAni.AddClip(_resContentAni.GetClip(_aniNames[1]), _aniNames[1]);
        _resChefAni.Play(_aniNames[0]);

        fs = 0.0f;
        while (fs < 0.1f)
        {
            fs += Time.deltaTime;
            yield return null;
        }

        #endregion

        if (cookingTower != null)
        {
            cookingTower.SetCameraMenuZoomIn();
        }

        #region UI Set && Play Animation4 (Menu)
        _resMenuBtnLabel.text = UnitySingleton<DataManager>.Instance.GetGameText("startgame");
        _resMenuBtnObj.SetActive(true);
        _resMenuBtnAni.Play(_aniNames[0]);
        // Unlike the fixed 0.1 s gaps, the last step waits for the button clip to finish, so
        // clicks are enabled only once the button has fully arrived.
        while (_resMenuBtnAni.isPlaying)
        {
            yield return null;
        }
        #endregion

        SetCanBtnClick(true);

    }
	#endregion

	#region MenuPurchase
	/// <summary>
	/// Records daily-mission progress by passing 1 as the third of nine arguments. User info is
	/// saved only when UpdateDailyMission2 returns true.
	/// </summary>
	public void MenuPurchaseOpen()
	{

		if( UnitySingleton<AppManager>.Instance.UserDailyMission.UpdateDailyMission2(0 , 0  , 1 , 0 , 0 , 0 , 0 , 0 , 0 ) )
		{
			UnitySingleton<AppManager>.Instance.UserInfoSave();
		}

        UnitySingleton<TopUI>.Instance.MenuPurchaseProcConfigBtnSwitch(false);
		
		// Makes the next restaurant-button click grant the store reward before anything else.
		_isFirst = true;
		SetCanBtnClick (false);
		UnitySingleton<BotUI>.Instance.MenuProc(false);
		UnitySingleton<CardManager>.Instance.MenuProc(false, 10.0f);
        _ingameUIController.MenuProc(false, 10.0f);
        UnitySingleton<UIWinningStreak>.Instance.OffWinningStreakObj(false);
        StartCoroutine(MenuPurchaseOpenProc());
	}

	/// <summary>
	/// Slides in title, content and chef 0.1 s apart, then shows ChefHead. The button is not shown
	/// here (OnNextBtn does that), and clicks are not re-enabled, so _canMenuPurchaseBtn stays
	/// false until SetCanBtnClick(true) is called from elsewhere.
	/// </summary>
	IEnumerator MenuPurchaseOpenProc()
	{
		float fs = 0.0f;

		_menuObj.SetActive (true);

		_titleObj.SetActive(true);
		_titleAni.Play(_aniNames[0]);
		
		while (fs < 0.1f)
		{
			fs += Time.deltaTime;
			yield return null;
		}
		
		_contentObj.SetActive(true);
		_contentAni.Play(_aniNames[0]);
		
		fs = 0.0f;
		while (fs < 0.1f)
		{
			fs += Time.deltaTime;
			yield return null;
		}
				
		_chefObj.SetActive(true);
		_chefAni.Play(_aniNames[0]);
		fs = 0.0f;
		while (fs < 0.1f)
		{
			fs += Time.deltaTime;
			yield return null;
		}

		_chefAnimator.SetActive (true);
	}
	#endregion
	
	/// <summary>
	/// Shows the menu OK button and plays its entry clip. The coroutine then waits until the chef's
	/// clip stops and has no further step.
	/// </summary>
	public void OnNextBtn()
	{
		StartCoroutine (OnNextBtnProc ());
	}
	
	IEnumerator OnNextBtnProc()
	{
		_menuBtnObj.SetActive(true);
		_menuBtnAni.Play(_aniNames[0]);
		while (_chefAni.isPlaying)
		{
			yield return null;
		}
	}

	#region Restaurant Open
	/// <summary>
	/// Started by CheckPurchaseRestaurantProc when the cleared menu was the store's last one. It
	/// fades the BGM to MENUOPEN_3RD, closes the menu panel with existNext true so the lobby switch
	/// and ceremony hiding are skipped, then shows the clear panel for LastClearCookeStore.
	/// </summary>
	IEnumerator RestaurantOpenProc()
	{
        UnitySingleton<SoundManager>.Instance.PlayETCBgmFadeSwitch(UnitySingleton<SoundManager>.Instance.GetSoundData(SoundClip.MENUOPEN_3RD.ToString()).clip, true, 1.0f);
        
        yield return StartCoroutine(MenuPurchaseCloseProc(true));

		float fs = 0.0f;

		string store_name = null;
		int store_time = 0;
		int store_restar = 0;
		
		UICookingTower cookingTower = UICookingTower.Instance;
	    ExportCookStore clearCookStore = null;
		if (cookingTower != null)
		{
			UICookStore cookStore = cookingTower.LastClearCookeStore;
			if (cookStore != null)
			{
				clearCookStore = cookStore.cookStoreData;
				
				store_name = clearCookStore.Name;
				store_time = clearCookStore.retime;
				store_restar = clearCookStore.restar;

			}
		}

		_restaurantObj.SetActive(true);

		#region UI Set && Play Animation (Title)
		_resTitleObj.SetActive(true);
		_resTitleLabel.text = string.Format(UnitySingleton<DataManager>.Instance.GetGameText("restaurant_clear"), store_name);
		_resTitleAni.Play(_aniNames[0]);
		while (fs < 0.1f)
		{
			fs += Time.deltaTime;
			yield return null;
		}
		#endregion

		#region UI Set && Play Animation2 (Content)

		_resContentObj.SetActive(true);
		// Content text appears only when both retime and restar are positive; otherwise the label
		// is cleared. retime is split by 60 into hour and min. For example, 90 gives 1 and 30,
		// using "hour_min_coin"; 120 gives 2 and 0, using "hour_coin"; 45 uses "min_coin"
		// directly.
		if (store_time > 0 && store_restar > 0) 
		{
			if (store_time >= 60)
			{
				int hour = store_time / 60;
				int min = store_time % 60;

				if (min == 0)
				{
					_resContentLabel.text = string.Format(UnitySingleton<DataManager>.Instance.GetGameText("hour_coin"), hour, store_restar);
				}
				else
				{
					_resContentLabel.text = string.Format(UnitySingleton<DataManager>.Instance.GetGameText("hour_min_coin"), hour, min, store_restar);
				}
			}
			else
			{
				_resContentLabel.text = string.Format(UnitySingleton<DataManager>.Instance.GetGameText("min_coin"), store_time, store_restar);
			}
		} 
		else
		{
			_resContentLabel.text = null;
		}
		_resContentAni.Play(_aniNames[0]);
		fs = 0.0f;
		while (fs < 0.1f)
		{
			fs += Time.deltaTime;
			yield return null;
		}
		#endregion
		
		if (_resChefAni != null)
		{
			Destroy(_resChefAni.gameObject);
			_resChefAni = null;
		}
		
		#region UI Set && Play Animation3 (Chef)

		_resChefObj.SetActive(true);
		if (_resChefAni == null)
		{
			GameObject charObj = Instantiate(ResourceHelper.LoadAssetPrefab(string.Format("Prefab/Guest/{0}", clearCookStore.clerk)));
			charObj.transform.parent = _resChefObj.transform;
			charObj.transform.localScale = Vector3.one;
			charObj.transform.localPosition = Vector3.zero;
			CookGuest cg = charObj.GetComponent<CookGuest>();
			if (cg != null)
			{
				cg.SetSpeed(1.0f);
				// A clear shows the Jump state, where the opening sequences use Greeting.
				cg.SetAniState(CookGuest.AnimationState.Jump);
				cg.OrderDepth = 200;
			}
			_resChefAni = charObj.AddComponent<Animation>();
		}
		
		_resChefAni.AddClip(_resContentAni.GetClip(_aniNames[0]), _aniNames[0]);
		_resChefAni.AddClip(_resContentAni.GetClip(_aniNames[1]), _aniNames[1]);
		_resChefAni.Play(_aniNames[0]);
		
		fs = 0.0f;
		while (fs < 0.1f)
		{
			fs += Time.deltaTime;
			yield return null;
		}
		
		#endregion

		if (cookingTower != null) 
		{
			cookingTower.SetCameraMenuZoomIn();
		}
        
		// Stops any emitter left from a previous run before starting a new one, so only one
		// particle loop is active.
		if (_effectParticleProc != null)
		{
			StopCoroutine(_effectParticleProc);
			_effectParticleProc = null;
		}
		_effectParticleProc = EffectParticleProc();
		StartCoroutine(_effectParticleProc);

		#region UI Set && Play Animation4 (Menu)
		_resMenuBtnLabel.text = UnitySingleton<DataManager>.Instance.GetGameText("ok");
		// The label reads "ok" and switches to "reward" only on the NORMAL theme when the store's
		// reward group has entries, the same test ClearRestaurantRewardPopup uses. clearCookStore
		// is set only inside the cookingTower null check, so a non-null store means cookingTower
		// is usable here.
		if (clearCookStore != null && cookingTower.ThemeID == (int)THEME_ID.NORMAL)
		{
			List<ExportCookReward> reward_list = UnitySingleton<DataManager>.Instance.GetCookRewardByGroup(ExportCookReward.Category.Store, clearCookStore.sid);
			if (reward_list != null && reward_list.Count > 0)
			{
				_resMenuBtnLabel.text = UnitySingleton<DataManager>.Instance.GetGameText("reward");
			}
		}
		_resMenuBtnObj.SetActive(true);
		_resMenuBtnAni.Play(_aniNames[0]);
		while (_resMenuBtnAni.isPlaying)
		{
			yield return null;
		}
		#endregion

		SetCanBtnClick(true);
	}

    /// <summary>
    /// Runs until stopped. About every 0.8 s it takes one of three pooled effects at random and
    /// places it. Random.Range with ints excludes the maximum, so x is -5..5 × 0.1 (-0.5..0.5), y
    /// is 2..9 × 0.1 (0.2..0.9), and the switch index is 0..2, which reaches all three cases.
    /// </summary>
    IEnumerator EffectParticleProc()
    {
        float fs = 0.0f;

		Vector3 position = Vector3.zero;
        while (true)
        {
            fs = 0.0f;

            position.x = Random.Range(-5, 6) * 0.1f;
            position.y = Random.Range(2, 10) * 0.1f;

            switch (Random.Range(0, 3))
            {
                case 0:
					UnitySingleton<ObjectPool>.Instance.GetObject(POOL_NAME.BIG_CARDDIREFF_R).SetPosition(position);
                    break;
				case 1:
					UnitySingleton<ObjectPool>.Instance.GetObject(POOL_NAME.BIG_CARDDIREFF_G).SetPosition(position);
					break;
				case 2:
					UnitySingleton<ObjectPool>.Instance.GetObject(POOL_NAME.BIG_CARDDIREFF_B).SetPosition(position);
					break;
            }

            while (fs < 0.8f)
            {
                fs += Time.deltaTime;

                yield return null;
            }
        }
    }
	#endregion

	#region Menu Purchase Btn Click
	/// <summary>
	/// Accepted only while the gate is open, and closes it at once. When a reward popup is shown,
	/// the restaurant check runs from the popup's close callback; otherwise it runs immediately.
	/// Either way it runs once per accepted click.
	/// </summary>
	private void OnClickMenuPurchaseBtn()
	{
		if (!_canMenuPurchaseBtn)
		{
			return;
		}
		SetCanBtnClick(false);
        if (!ClearMenuRewardPopup(
            () =>
            {
                CheckPurchaseRestaurantProc();
            }
        ))
        {
            CheckPurchaseRestaurantProc();
        }
	}

    /// <summary>
    /// A new restaurant follows when the last-cleared store's last menu equals the menu just
    /// cleared. Otherwise isNextRestaurant is still false when passed to the close coroutine, which
    /// then returns to the lobby.
    /// </summary>
    void CheckPurchaseRestaurantProc()
    {
		bool isNextRestaurant = false;
		UICookingTower cookingTower = UICookingTower.Instance;
		if (cookingTower != null)
		{
			UICookStore cookStore = cookingTower.LastClearCookeStore;
			if (cookStore != null)
			{
				if (cookStore.LastClearCookMenu == cookingTower.CurrentClearCookeMenu)
				{
					isNextRestaurant = true;
				}
			}
		}

        if (isNextRestaurant)
        {
            StartCoroutine(RestaurantOpenProc());
        }
        else
        {
            StartCoroutine(MenuPurchaseCloseProc(isNextRestaurant));
        }
    }

	/// <summary>
	/// Stops the top-UI particle and slides the menu parts out in entry order, 0.1 s apart, then
	/// waits for the button clip and deactivates everything. With existNext false it also hides the
	/// guest ceremony, refreshes the pumpkin gauge and sets LOBBY; with true the caller goes on to
	/// the restaurant panel.
	/// </summary>
	IEnumerator MenuPurchaseCloseProc(bool existNext)
	{
		UnitySingleton<TopUI>.Instance.StopMenuPurchaseParticle();

		if (!existNext)
		{
			UICookingTower.Instance.ShowGeustCeremonyAll(false);
		}

		float fs = 0.0f;

		_titleAni.Play(_aniNames[1]);
		while (fs < 0.1f)
		{
			fs += Time.deltaTime;
			yield return null;
		}
		
		_contentAni.Play(_aniNames[1]);
		
		fs = 0.0f;
		while (fs < 0.1f)
		{
			fs += Time.deltaTime;
			yield return null;
		}
		
		_chefAni.Play(_aniNames[1]);
		
		fs = 0.0f;
		while (fs < 0.1f)
		{
			fs += Time.deltaTime;
			yield return null;
		}
		
		_menuBtnAni.Play(_aniNames[1]);
		
		while (_menuBtnAni.isPlaying)
		{
			yield return null;
		}

		_menuBtnObj.SetActive (false);
		_titleObj.SetActive (false);
		_contentObj.SetActive (false);
		_chefObj.SetActive (false);
		_menuObj.SetActive (false);
		_chefAnimator.SetActive (false);

		if (!existNext)
		{
			_ingameUIController.SetPumpkinGauge();
			_stageManager.SetGameStatus (GAME_STATUS.LOBBY);
		}
	}
	#endregion

	#region Restaurant Btn Click
	/// <summary>
	/// Three routes: the first-open flag closes the install panel; otherwise _isFirst shows the
	/// store reward popup on the first click and runs NewRestaurantProc on the later one.
	/// </summary>
	private void OnClickRestaurantBtn()
	{
		if (!_canMenuPurchaseBtn)
		{
			return;
		}
		SetCanBtnClick(false);

		if (!_isAppInstallFirstOpen) 
		{
			if (_isFirst)
			{		
				// Leads, with or without a popup, into RestaurantClearProc, which reopens the
				// panel. Clearing _isFirst here makes the click on that reopened panel run
				// NewRestaurantProc.
				ClearRestaurantRewardPopup();
				_isFirst = false;
			}
			else
			{
				StartCoroutine (NewRestaurantProc ());
			}
		}
		else
		{
			StartCoroutine(AppInstallFirstOpenCloseProc());
		}
	}

    /// <summary>
    /// Returns true only when a popup was pushed: the cleared menu exists, has not been rewarded,
    /// the theme is NORMAL, and the reward list is non-empty. Each reward is passed to the
    /// CRecieveItem setter for its type, and any type not listed is ignored. On close, each
    /// positive count is applied through AppManager, BotUI counters are refreshed, and data is
    /// saved once before onPopupClose runs.
    /// </summary>
    bool ClearMenuRewardPopup(System.Action onPopupClose)
    {
        UICookingTower cookingTower = UICookingTower.Instance;
        UICookMenu clearMenu = cookingTower.CurrentClearCookeMenu;
        if (clearMenu != null && !clearMenu.IsReward && cookingTower.ThemeID == (int)THEME_ID.NORMAL)
        {
            CRecieveItem receive_item = null;
            List<ExportCookReward> reward_list = clearMenu.clearRewardItem;
            if (reward_list != null && reward_list.Count > 0) 
            {
                receive_item = new CRecieveItem();
                for (int i = 0; i < reward_list.Count; ++i)
                {
                    ExportCookReward reward = reward_list[i];
                    switch (reward.item)
                    {
                        case ExportCookReward.ItemType.Hint:
                            receive_item.SetHint(reward.count);
                            break;
                        case ExportCookReward.ItemType.Undo:
                            receive_item.SetUndo(reward.count);
                            break;
                        case ExportCookReward.ItemType.Shuffle:
                            receive_item.SetShuffle(reward.count);
                            break;
                        case ExportCookReward.ItemType.Star:
                            receive_item.SetStar(reward.count);
                            break;
                        case ExportCookReward.ItemType.Card:
                            receive_item.SetCardID(reward.count);
                            break;
                    }
                }

                if (receive_item != null)
                {
                    // Set before the popup is pushed, so any later call for the same menu returns
                    // false and the grant cannot repeat.
                    clearMenu.IsReward = true;

                    UIPopupPushMessage popup = (UIPopupPushMessage)UIPopupBase.Push("ui_popup_pushmessage", true);
                    popup.IsKeyBackUsed = false;
                    popup.Init(receive_item);
                    popup.onPopupMessage =
                        (UIPopupBase popupBase) =>
                        {
                            // The popup is popped before the grants are applied. Save happens once
                            // after all grants, and the caller's callback runs last, so the next
                            // step sees the updated totals.
                            UIPopupBase.Pop(popupBase);

                            AppManager appMgr = UnitySingleton<AppManager>.Instance;
                            if (receive_item._hint > 0)
                            {
                                appMgr.SetHintItem(receive_item._hint);
                                UnitySingleton<BotUI>.Instance.SetHint();
                            }
                            if (receive_item._undo > 0)
                            {
                                appMgr.SetUndoItem(receive_item._undo);
                                UnitySingleton<BotUI>.Instance.SetUndo();
                            }
                            if (receive_item._shuffle > 0)
                            {
                                appMgr.SetShuffleItem(receive_item._shuffle);
                                UnitySingleton<BotUI>.Instance.SetShuffle();
                            }

                            // Star
                            if (receive_item._star > 0)
                            {
                                appMgr.SetStarAdd(receive_item._star, true);
                            }

                            // Card Deck Reward
                            if (receive_item._cardId > 0)
                            {
                                appMgr.PurchaseCardDeckId(receive_item._cardId, true);
                            }

                            appMgr.UserInfoSave();

                            if (onPopupClose != null) 
                            {
                                onPopupClose();
                            }
                        }
                    ;
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Gathers the store's rewards by its sid, like the menu version but without an IsReward flag;
    /// the single pass comes from _isFirst in the caller. With no store, a non-NORMAL theme or an
    /// empty list, it goes straight to RestaurantClearProc; otherwise it does so after the popup
    /// closes and the grants are saved.
    /// </summary>
    void ClearRestaurantRewardPopup()
    {
        CRecieveItem receive_item = null;
        UICookingTower cookingTower = UICookingTower.Instance;
        UICookStore clearStore = cookingTower.LastClearCookeStore;
        if (clearStore != null && cookingTower.ThemeID == (int)THEME_ID.NORMAL)
        {
            List<ExportCookReward> reward_list = UnitySingleton<DataManager>.Instance.GetCookRewardByGroup(ExportCookReward.Category.Store, clearStore.cookStoreData.sid);
            if (reward_list != null && reward_list.Count > 0)
            {
                receive_item = new CRecieveItem();
                for (int i = 0; i < reward_list.Count; ++i)
                {
                    ExportCookReward reward = reward_list[i];
                    switch (reward.item) 
                    {
                        case ExportCookReward.ItemType.Hint:
                            receive_item.SetHint(reward.count);
                            break;
                        case ExportCookReward.ItemType.Undo:
                            receive_item.SetUndo(reward.count);
                            break;
                        case ExportCookReward.ItemType.Shuffle:
                            receive_item.SetShuffle(reward.count);
                            break;
						case ExportCookReward.ItemType.Star:
							receive_item.SetStar(reward.count);
							break;
                        case ExportCookReward.ItemType.Card:
                            receive_item.SetCardID(reward.count);
                            break;
                    }
                }
            }
        }

        if (receive_item == null)
        {
            StartCoroutine(RestaurantClearProc());
            return;
        }
        
        UIPopupPushMessage pushMessage = (UIPopupPushMessage)UIPopupBase.Push("ui_popup_pushmessage", true);
        pushMessage.IsKeyBackUsed = false;
        pushMessage.Init(receive_item);
        pushMessage.onPopupMessage =
            (UIPopupBase popupBase) => 
            {
                UIPopupBase.Pop(popupBase);

                AppManager appMgr = UnitySingleton<AppManager>.Instance;
                if (receive_item._hint > 0)
                {
                    appMgr.SetHintItem(receive_item._hint);
                    UnitySingleton<BotUI>.Instance.SetHint();
                }
                if (receive_item._undo > 0)
                {
                    appMgr.SetUndoItem(receive_item._undo);
                    UnitySingleton<BotUI>.Instance.SetUndo();
                }
                if (receive_item._shuffle > 0)
                {
                    appMgr.SetShuffleItem(receive_item._shuffle);
                    UnitySingleton<BotUI>.Instance.SetShuffle();
                }
                if (receive_item._star > 0)
                {
                    appMgr.SetStarAdd(receive_item._star, true);
                }

                // Card Deck Reward
                if (receive_item._cardId > 0)
                {
                    appMgr.PurchaseCardDeckId(receive_item._cardId, true);
                }

                appMgr.UserInfoSave();

                StartCoroutine(RestaurantClearProc());
            }
        ;
    }
    
    /// <summary>
    /// Slides the clear panel out and hides it, then picks the follow-up text. If a next restaurant
    /// exists, it formats the open message with the current store's name and starts the tower's
    /// store-open animation with an empty callback. Otherwise it uses theme-specific ending texts
    /// and refreshes the ribbon. After a 1 s pause it slides the panel back in with a new chef and
    /// an "ok" button, then enables clicks.
    /// </summary>
    IEnumerator RestaurantClearProc()
    {
		float fs = 0.0f;

		_resTitleAni.Play(_aniNames[1]);
		while (fs < 0.1f)
		{
			fs += Time.deltaTime;
			yield return null;
		}

		_resContentAni.Play(_aniNames[1]);
		
		fs = 0.0f;
		while (fs < 0.1f)
		{
			fs += Time.deltaTime;
			yield return null;
		}
		
		_resChefAni.Play(_aniNames[1]);
		
		fs = 0.0f;
		while (fs < 0.1f)
		{
			fs += Time.deltaTime;
			yield return null;
		}
		
		_resMenuBtnAni.Play(_aniNames[1]);
		
		while (_resMenuBtnAni.isPlaying)
		{
			yield return null;
		}

        _resMenuBtnObj.SetActive(false);
        _resTitleObj.SetActive(false);
        _resContentObj.SetActive(false);
        _resChefObj.SetActive(false);
        _restaurantObj.SetActive(false);

        // 여기서 다음 식당 유무에 따라서 작업이 들어간다.
        string tower_open_title = null;
        string tower_open_text = null;

        UICookingTower cookingTower = UICookingTower.Instance;
        // Read from CurrentCookeStore before the branch. Both the title and the clerk prefab below
        // use it, including when no next restaurant exists.
        ExportCookStore store_data = cookingTower.CurrentCookeStore.cookStoreData;
        if (cookingTower.IsExistNextRestaurant)
        {
            tower_open_title = string.Format(UnitySingleton<DataManager>.Instance.GetGameText("restaurant_open"), store_data.Name);
            tower_open_text = UnitySingleton<DataManager>.Instance.GetGameText("restaurant_open_msg");
            StartCoroutine(cookingTower.NewStoreOpenAnimation(() => 
            {
				
			}));
        }
        else 
        {
            if (cookingTower.ThemeID == (int)THEME_ID.HALLOWEEN) 
            {
                tower_open_title = UnitySingleton<DataManager>.Instance.GetGameText("halloweencomplete");
                tower_open_text = UnitySingleton<DataManager>.Instance.GetGameText("halloweennext");
            }
            else if (cookingTower.ThemeID == (int)THEME_ID.CHRISTMAS) 
            {
                tower_open_title = UnitySingleton<DataManager>.Instance.GetGameText("christmas_clear");
                tower_open_text = UnitySingleton<DataManager>.Instance.GetGameText("christmas_clear_msg");
            }
            else 
            {
                tower_open_title = UnitySingleton<DataManager>.Instance.GetGameText("restaurant_empty");
                tower_open_text = UnitySingleton<DataManager>.Instance.GetGameText("restaurant_empty_msg");
            }
            
            cookingTower.RefreshRibbon(true);
        }

        // One second between hiding and reopening the panel, about 60 frames at 60 fps. The
        // store-open animation started above runs during this wait.
        fs = 0.0f;
        while (fs < 1.0f)
        {
            fs += Time.deltaTime;
            yield return null;
        }
        _restaurantObj.SetActive(true);

		#region UI Set && Play Animation (Title)
		_resTitleObj.SetActive(true);
        _resTitleLabel.text = tower_open_title;
		_resTitleAni.Play(_aniNames[0]);
		fs = 0.0f;
		while (fs < 0.1f)
		{
			fs += Time.deltaTime;
			yield return null;
		}
		#endregion

		#region UI Set && Play Animation2 (Content)

		_resContentObj.SetActive(true);
        _resContentLabel.text = tower_open_text;
		_resContentAni.Play(_aniNames[0]);
		fs = 0.0f;
		while (fs < 0.1f)
		{
			fs += Time.deltaTime;
			yield return null;
		}
		#endregion

		if (_resChefAni != null)
		{
			Destroy(_resChefAni.gameObject);
			_resChefAni = null;
		}
		
		#region UI Set && Play Animation3 (Chef)
		
		_resChefObj.SetActive(true);
		if (_resChefAni == null)
		{
			GameObject charObj = Instantiate(ResourceHelper.LoadAssetPrefab(string.Format("Prefab/Guest/{0}", store_data.clerk)));
			charObj.transform.parent = _resChefObj.transform;
			charObj.transform.localScale = Vector3.one;
			charObj.transform.localPosition = Vector3.zero;
			CookGuest cg = charObj.GetComponent<CookGuest>();
			if (cg != null)
			{
				cg.SetSpeed(1.0f);
				cg.SetAniState(CookGuest.AnimationState.Greeting);
				cg.OrderDepth = 200;
			}
			_resChefAni = charObj.AddComponent<Animation>();
		}
		
		_resChefAni.AddClip(_resContentAni.GetClip(_aniNames[0]), _aniNames[0]);
		_resChefAni.AddClip(_resContentAni.GetClip(_aniNames[1]), _aniNames[1]);
		_resChefAni.Play(_aniNames[0]);
		
		fs = 0.0f;
		while (fs < 0.1f)
		{
			fs += Time.deltaTime;
			yield return null;
		}
		#endregion

		#region UI Set && Play Animation4 (Menu)
		_resMenuBtnLabel.text = UnitySingleton<DataManager>.Instance.GetGameText("ok");
        _resMenuBtnObj.SetActive(true);
		_resMenuBtnAni.Play(_aniNames[0]);
		while (_resMenuBtnAni.isPlaying)
		{
			yield return null;
		}
		#endregion

		SetCanBtnClick(true);
	}

    /// <summary>
    /// Final close of the restaurant panel, reached on the click after RestaurantClearProc. It
    /// hides the guest ceremony, slides the parts out, deactivates them, stops the particle loop
    /// started in RestaurantOpenProc, refreshes the pumpkin gauge and returns to LOBBY.
    /// </summary>
    IEnumerator NewRestaurantProc()
    {
		float fs = 0.0f;

		UICookingTower.Instance.ShowGeustCeremonyAll(false);

		_resTitleAni.Play(_aniNames[1]);
		while (fs < 0.1f)
		{
			fs += Time.deltaTime;
			yield return null;
		}
		
		_resContentAni.Play(_aniNames[1]);
		
		fs = 0.0f;
		while (fs < 0.1f)
		{
			fs += Time.deltaTime;
			yield return null;
		}
		
		_resChefAni.Play(_aniNames[1]);
		
		fs = 0.0f;
		while (fs < 0.1f)
		{
			fs += Time.deltaTime;
			yield return null;
		}
		
		_resMenuBtnAni.Play(_aniNames[1]);
		
		while (_resMenuBtnAni.isPlaying)
		{
			yield return null;
		}
		
		_resMenuBtnObj.SetActive (false);
		_resTitleObj.SetActive (false);
		_resContentObj.SetActive (false);
		_resChefObj.SetActive (false);
        _restaurantObj.SetActive(false);

        // The particle loop runs through the whole clear, reward and reopen sequence and is
        // stopped only here.
        StopCoroutine(_effectParticleProc);
        _effectParticleProc = null;
		_ingameUIController.SetPumpkinGauge();
		_stageManager.SetGameStatus (GAME_STATUS.LOBBY);
    }
	#endregion

	/// <summary>
	/// Clears the first-open flag first, so later restaurant clicks take the normal routes. It
	/// slides the panel out, then shows again the bottom bar, cards, in-game UI and winning streak
	/// that AppInstallRestaurantOpen hid. It also starts a social sign-in with an empty callback,
	/// calls DropDownHide(false), and turns off tower touch input. The game status is left
	/// unchanged.
	/// </summary>
	private IEnumerator AppInstallFirstOpenCloseProc()
	{
		_isAppInstallFirstOpen = false;

		float fs = 0.0f;
		
		UICookingTower.Instance.ShowGeustCeremonyAll(false);
		
		_resTitleAni.Play(_aniNames[1]);
		while (fs < 0.1f)
		{
			fs += Time.deltaTime;
			yield return null;
		}
		
		_resContentAni.Play(_aniNames[1]);
		
		fs = 0.0f;
		while (fs < 0.1f)
		{
			fs += Time.deltaTime;
			yield return null;
		}
		
		_resChefAni.Play(_aniNames[1]);
		
		fs = 0.0f;
		while (fs < 0.1f)
		{
			fs += Time.deltaTime;
			yield return null;
		}
		
		_resMenuBtnAni.Play(_aniNames[1]);
		
		while (_resMenuBtnAni.isPlaying)
		{
			yield return null;
		}
		
		_resMenuBtnObj.SetActive (false);
		_resTitleObj.SetActive (false);
		_resContentObj.SetActive (false);
		_resChefObj.SetActive (false);
		_restaurantObj.SetActive (false);

		UnitySingleton<BotUI>.Instance.MenuProc(true);
		UnitySingleton<CardManager>.Instance.MenuProc(true, 10.0f);
        _ingameUIController.MenuProc(true, 10.0f);
        UnitySingleton<UIWinningStreak>.Instance.OnWinningStreakObj();
        UnitySingleton<SocialManager>.Instance.SignIn((value)=>{});
		UnitySingleton<CardManager>.Instance.DropDownHide(false);
		 
		UICookingTower cookingTower = UICookingTower.Instance;
		if (cookingTower != null) 
		{
			cookingTower.IsEnableTouch = false;
		}
	}
}
