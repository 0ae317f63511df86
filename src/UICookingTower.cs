/*
 * Builds and drives a vertical tower of restaurant floors seen through its own orthographic
 * camera, with zoom, drag, pinch and centering. Init caches child objects, wires touch, button and
 * event callbacks, loads the theme background and spawns one UICookStore per unlocked store that
 * has menus. ResetStorePosition stacks the floors bottom to top and puts the rooftop above the
 * last one. InitTower then fits the camera viewport, content height and zoom. Camera moves are
 * DOTween tweens on the camera Y, with ui_camera_center turned off while they run. Many methods
 * index the last entry of cookStoreList, so they need at least one loaded store.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

/// <summary>
/// Messages that arrive through the CookingMessage callback registered in Init and are handled in
/// OnCookingEvent.
/// </summary>
public enum CookingEvent
{
	StoreTimeReward,
}

//---------------------------------------------------
public delegate void OnCookingEventDelegate(CookingEvent event_msg);

//---------------------------------------------------
// 쿠킹타운을 뷰하는 메인 UI
public class UICookingTower : MonoBehaviour
{
	/// <summary>
	/// Set on every Init call, so the most recently initialized tower is the one CreateCookingTown
	/// finds first.
	/// </summary>
	public static UICookingTower Instance { get; private set; }
	public const int SpecialGuestActiveCountMax = 2;
	public const int SpecialGuestReActiveTime = 120;
	public const int SpecialGuestRandomPercent = 30;

	/// <summary>
	/// A smaller scale gives a smaller orthographicSize and so a closer view. ZoomScaleStore (0.95)
	/// is the closest view, used for menu focus. ZoomScaleMin (1.15) is the zoomed-in target and
	/// ZoomScaleMax (1.5) the zoomed-out one. ZoomScaleMax is also used elsewhere as a wait time in
	/// seconds.
	/// </summary>
	public const float ZoomScaleStore = 0.95f;
	public const float ZoomScaleMin = 1.15f;
	public const float ZoomScaleMax = 1.5f;


	/// <summary>
	/// The setter clamps to ZoomScaleStore..ZoomScaleMax rather than to this attribute's range, so
	/// the 0.95 store focus stays reachable.
	/// </summary>
	[RangeAttribute(ZoomScaleMin, ZoomScaleMax)]
	private float zoomScale = 1.0f;
	public float ZoomScale
	{
		get { return zoomScale; }
		private set
		{
			// Examples: setting 2.0 stores 1.5, and setting 0.5 stores 0.95. The camera size and
			// then the scroll content size are recomputed because the visible world height changes
			// with the zoom; tweens drive this setter every frame.
			zoomScale = Mathf.Clamp(value, ZoomScaleStore, ZoomScaleMax);
			SetCameraScale(zoomScale);
			SetScrollContentSize();
		}
	}

	[SerializeField]
	private bool zoomIn = true;
	public bool ZoomIn
	{
		get { return zoomIn; }
		set { zoomIn = value; }
	}

	// Roof Top Work Depth
	public const int WorkDepthDefault = 150;
	public const int WorkDepthBackground = -40;

	private IngameUIController _ingameUIController;

	//---------------------------------------------------
	// Test Variable
	[SerializeField]
	private float scrollMargin = 200.0f;
	[SerializeField]
	private bool isEnableTouch = true;
	[SerializeField]
	private bool isMenuShadow = false;
	public bool IsMenuShadow
	{
		get { return isMenuShadow; }
		set
		{
			isMenuShadow = value;
			// Needs ui_menu_shadow to be cached, which Init does before it first assigns this
			// property.
			ui_menu_shadow.enabled = isMenuShadow;
		}
	}
	[SerializeField]
	private int viewIndex = 0;
	public int ViewIndex
	{
		get { return viewIndex; }
		// Clamped to a valid store index; with 3 stores, 5 becomes 2 and -1 becomes 0.
		private set { viewIndex = Mathf.Clamp(value, 0, cookStoreList.Count - 1); }
	}
	/// <summary>
	/// The theme lives on AppManager, so appManager.UserInfoSave persists it.
	/// </summary>
	public int ThemeID { get { return appManager.ThemeID; } private set { appManager.ThemeID = value; } }
	/// <summary>
	/// True when the top floor is not the highest cleared floor, meaning the top floor is still
	/// uncleared or nothing is cleared. It is false for an empty list, because both sides are null.
	/// </summary>
	public bool IsExistNextRestaurant { get { return LastClearCookeStore != CurrentCookeStore; } }
	/// <summary>
	/// cookStoreList is ordered bottom to top, so the last entry is the newest floor, directly
	/// under the rooftop.
	/// </summary>
	public UICookStore CurrentCookeStore { get { if (cookStoreList == null || cookStoreList.Count == 0) { return null; } return cookStoreList[cookStoreList.Count - 1]; } }
	public UICookStore FirstCookeStore { get { if (cookStoreList == null || cookStoreList.Count == 0) { return null; } return cookStoreList[0]; } }
	public UICookStore LastClearCookeStore
	{
		get
		{
			// Scans downward from the top, so the highest cleared floor is returned, or null when
			// none is cleared.
			for (int i = cookStoreList.Count - 1; i >= 0; --i)
			{
				if (cookStoreList[i].cookStoreData.IsClear)
				{
					return cookStoreList[i];
				}
			}
			return null;
		}
	}
	public UICookMenu CurrentClearCookeMenu { get; private set; }
	public UICookMenu CurrentCookeMenu { get { UICookStore cook_store = CurrentCookeStore; if (cook_store == null) { return null; } return cook_store.CurrentCookMenu; } }
	/// <summary>
	/// Sums the bonus of every floor whose ribbon plate is open; for example, open floors worth 3
	/// and 5 give 8.
	/// </summary>
	public int TowerRibbonBonus
	{
		get
		{
			int star_count_add = 0;
			for (int i = 0; i < cookStoreList.Count; i++)
			{
				if (cookStoreList[i].cookStoreData.IsRibbonPlateOpen())
				{
					star_count_add += cookStoreList[i].cookStoreData.CurrentRibbonBonus;
				}
			}
			return star_count_add;
		}
	}
	private bool isForceMenuBuyFlow = false;
	public bool IsForceMenuBuyFlow
	{
		get { return isForceMenuBuyFlow; }
		private set
		{
			isForceMenuBuyFlow = value;
			// AutoLock Scrolling
			ui_draggable.scale.y = isForceMenuBuyFlow == true ? 0.0f : 0.75f;
			for (int i = 0; i < cookStoreList.Count; i++)
			{
				cookStoreList[i].IsForceMenuBuy = isForceMenuBuyFlow;
			}
		}
	}
	/// <summary>
	/// Set true by OnAddStoreMenu when a purchase ends the forced flow, and reset when
	/// UserMenuBuyCheck finishes.
	/// </summary>
	public bool IsForceMenuBuyComplete { get; private set; }
	public int LastStoreTimeRewardCount { get; set; }

	public bool IsEnableTouch
	{
		// Touch counts as enabled only when the flag is on and no game is running, so setting
		// IsGamePlay also blocks the buttons and app events.
		get { return isEnableTouch == true && IsGamePlay == false; }
		set { isEnableTouch = value; }
	}
	// 게임 플레이중
	[SerializeField]
	private bool isGamePlay = false;
	public bool IsGamePlay
	{
		get { return isGamePlay; }
		set
		{
			// Every floor's timer display is refreshed when the play state changes.
			isGamePlay = value; RefreshCookStoreTime();
		}
	}
	/// <summary>
	/// When false, OnAppEventMessage ignores resolution and font events.
	/// </summary>
	private bool isAppMessage = true;
	public bool IsAppMessage
	{
		get { return isAppMessage; }
		set { isAppMessage = value; }
	}
	//---------------------------------------------------
	#region [MonoBehaviour]
	public static UICookingTower CreateCookingTown(Camera target)
	{
		// Reuses the static instance, then any tower already in the scene, and only then
		// instantiates the prefab under a new NGUI panel on layer 5.
		UICookingTower cook_town = Instance;
		if (cook_town == null)
		{
			cook_town = FindObjectOfType<UICookingTower>();
			if (cook_town == null)
			{
				string path = "Prefab/CookingTown/ui_cookingtower";
				GameObject townObject = ResourceHelper.LoadAssetPrefab(path);
				UIPanel panelCom = NGUITools.CreateUI(false, 5);
				GameObject prefab = NGUITools.AddChild(panelCom.gameObject, townObject);
				cook_town = prefab.GetComponent<UICookingTower>();
				cook_town.name = townObject.name;
				// Overrides whatever camera Init chose as a fallback if Awake already ran during
				// instantiation.
				cook_town.targetCamera = target;
			}
		}
		// InitTower is guarded by is_init, so repeated calls only return the same tower.
		cook_town.InitTower();
		return cook_town;
	}
	#endregion [MonoBehaviour]

	#region [Life Cycle]
	private void Awake()
	{
		// Runs Init early so the cached references exist before Start or CreateCookingTown calls
		// InitTower.
		Init();
	}
	/// <summary>
	/// Set at the end of InitTower, so later calls from Start or CreateCookingTown skip setup.
	/// </summary>
	private bool is_init;
	private UIRoot ui_root;
	[HideInInspector]
	public Transform trans_cache;
	[SerializeField]
	public Camera targetCamera;
	private Camera captureCamera;
	private Transform targetLeftTop, targetRightBottom;
	private Transform trans_camera;
	private UICamera ui_camera;
	[HideInInspector]
	public Camera camera_cache;
	private UICameraDraggable ui_draggable;
	private UICameraOnCenter ui_camera_center;
	private UISprite ui_menu_shadow, ui_black_out;
	private UIButtonEvent ui_box_event;
	private Transform trans_bg;
	private Transform trans_content;
	private UIWidget ui_view_rect, ui_content_rect;
	private Transform trans_grid;
	private UIGrid ui_grid_view;
	private Transform trans_rooftop, trans_roofbg;
	private UISprite ui_rooftop_spr;
	private UISprite ui_tower_title;
	private Vector3 roofBgDefaultPosition;
	private Transform trans_roofLeft, trans_roofRight;
	private GameObject btn_left, btn_right;
	private AppManager appManager;
	private DataManager dataManager;
	void Init()
	{
		// Instance and the manager references are refreshed on every call, but everything below
		// runs only once. A non-null trans_cache means caching and store loading are already done,
		// so the second call from InitTower after Awake does not reload the floors.
		Instance = this;
		// 앱 매니저와 데이터 매니저 인스턴스 가져옴
		appManager = UnitySingleton<AppManager>.Instance;
		dataManager = UnitySingleton<DataManager>.Instance;

		if (trans_cache != null)
		{
			return;
		}
		// 캐시 설정
		this.trans_cache = this.gameObject.transform;
		this.trans_content = trans_cache.Find("ui_content");

		this.ui_root = FindObjectOfType<UIRoot>();
		if (targetCamera == null)
		{
			// Layer 5 is Unity's built-in UI layer; this takes the NGUI camera that renders it.
			UICamera layer_camera = UICamera.FindCameraForLayer(5);
			targetCamera = layer_camera.cachedCamera;
		}

		this.ui_view_rect = trans_cache.Find("ui_view_rect").GetComponent<UIWidget>();

		if (targetLeftTop == null || targetRightBottom == null)
		{
			targetLeftTop = trans_cache.Find("ui_view_rect/top_left");
			targetRightBottom = trans_cache.Find("ui_view_rect/bottom_right");
		}

		ui_content_rect = trans_content.Find("ui_content_rect/ui_view_rect").GetComponent<UIWidget>();
		trans_bg = trans_content.Find("ui_bg");
		
		captureCamera = trans_content.Find("Camera_Capture").GetComponent<Camera>();
		// Stays disabled; ScreenCaptureTower renders it manually with Render().
		captureCamera.enabled = false;
		
		trans_camera = trans_content.Find("Camera_View");
		ui_camera = trans_camera.GetComponent<UICamera>();
		camera_cache = trans_camera.GetComponent<Camera>();
		ui_draggable = camera_cache.GetComponent<UICameraDraggable>();
		ui_menu_shadow = trans_camera.Find("ui_menu_shadow").GetComponent<UISprite>();
		// Reassigning the property applies the serialized flag to the sprite.
		IsMenuShadow = isMenuShadow;	// set menu shadow.
		ui_black_out = trans_camera.Find("ui_black_out").GetComponent<UISprite>();

		ui_box_event = UIButtonEvent.Get(trans_camera.Find("ui_touchbox").gameObject);
		ui_box_event.onClick = this.OnClickCameraBox;
		ui_box_event.onPress = this.OnPressCameraBox;
		ui_box_event.onDrag = this.OnDragCameraBox;

		trans_grid = trans_content.Find("ui_grid_view");
		ui_grid_view = trans_grid.GetComponent<UIGrid>();
		ui_camera_center = ui_grid_view.GetComponent<UICameraOnCenter>();
		// When centering settles on a floor, OnCameraCenterFinish turns that floor into ViewIndex.
		ui_camera_center.onCenterFinish = this.OnCameraCenterFinish;
		
		trans_rooftop = trans_content.Find("ui_grid_view/ui_roof_top");
		trans_roofbg = trans_rooftop.Find("ui_rooftop");
		ui_rooftop_spr = trans_roofbg.GetComponent<UISprite>();
		ui_tower_title = trans_rooftop.Find("ui_tower_title").GetComponent<UISprite>();
		trans_roofLeft = trans_rooftop.Find("roof_left");
		trans_roofRight = trans_rooftop.Find("roof_right");
		
		// Recorded before any floor offset moves it; every later roof background move is an offset
		// from this position.
		roofBgDefaultPosition = trans_roofbg.localPosition;
		
		btn_left = trans_cache.Find("btn_left").gameObject;
		btn_right = trans_cache.Find("btn_right").gameObject;
		UIButtonEvent.Get(btn_left).onClick = this.OnClickBtnLeft;
		UIButtonEvent.Get(btn_right).onClick = this.OnClickBtnRight;
		UIButtonEvent.Get(trans_cache.Find("btn_zoom").gameObject).onClick = this.OnClickBtnZoom;

		// Both callbacks are removed again in OnDestroy.
		AppManager.AddAppEventCallabck(OnAppEventMessage);
		CookingMessage.AddEventCallcak(OnCookingEvent);

		//---------------------------------------------------
		// 앱 내부 플로우 초기화 작업
		IsForceMenuBuyFlow = false;
		IsForceMenuBuyComplete = false;
		appManager.GuestCollectAllCheck();
		// 이전에 저장해 둔 타워 데이터가 없는 초기 상황이라면
		if (ThemeID < 0) {
			ThemeID = (int)THEME_ID.NORMAL;
		}

		LoadThemeBG(ThemeID);	// theme별 배경

		LoadCookStore(true);	// 차례로 식당 리소스 프리팹 로드
		// Restores the last viewed floor from PlayerPrefs; the ViewIndex setter clamps it to the
		// floors just loaded.
		ViewIndex = PlayerPrefs.GetInt("TowerViewIndex", 0);
		// TowerThemeChangeProc uses this controller's BlackOut to cover the screen during a theme
		// swap.
		_ingameUIController = GameObject.Find("UI Root/IngameUI").GetComponent<IngameUIController>();
	}
	//---------------------------------------------------
	// Public Method
	// 쿠킹타운 초기화
	public void InitTower()
	{
		if (is_init)
		{
			return;
		}
		Init();
		// The order matters. The view rect is anchored before its corners are turned into a screen
		// rect, and the camera rect must be set before the content size reads viewport points. The
		// camera is aligned to the content bottom, zoomed, and then jumped to the tower title.
		SetViewScreenAnchor();
		SetScreenViewRect();
		SetScrollContentSize();
		SetCameraPosition();	// 앱 실행시 바로 호출됨
		SetCameraZoomIn(zoomIn, true);
		SetCameraPosition(ui_tower_title.transform);

		// Runs after the floors are loaded, because InitWorkerList reads the top floor's
		// RoofWorksVisible.
		InitWorkerList();

		is_init = true;
	}
	// 씬이 로드된 후 한 번 호출됨
	void Start()
	{
		// If CreateCookingTown already initialized the tower, InitTower returns at once and only
		// the anchor is refreshed.
		InitTower();
		SetViewScreenAnchor();
		CheckButtonUI();
	}
	private void CheckButtonUI()
	{
	}

	List<CookWorker> cookWorkerList = new List<CookWorker>();
	void InitWorkerList()
	{
		// Workers are collected from the rooftop only once; later calls just reapply visibility
		// and depth.
		if (cookWorkerList == null || cookWorkerList.Count == 0)
		{
			CookWorker[] workers_list = trans_rooftop.GetComponentsInChildren<CookWorker>();
			for (int i = 0; i < workers_list.Length; i++)
			{
				CookWorker worker = workers_list[i];
				worker.Init();
				cookWorkerList.Add(worker);
			}
		}
		SetRoofWorksVisible(cookStoreList[cookStoreList.Count - 1].RoofWorksVisible);
		WorkerDepth(WorkDepthDefault);
	}
	void SetRoofBGMove(float pos_y, bool is_force = true)
	{
		Transform trans = ui_rooftop_spr.transform;
		trans.SetLocalPositionY(pos_y);
	}
	void SetRoofWorksVisible(bool is_visible)
	{
		// Visible workers get their entry and exit points from the roof_left and roof_right
		// markers. Random.Range(0, 2) returns 0 or 1, so each worker faces right half of the time.
		// Hidden workers are set to None before their objects are deactivated.
		if (is_visible)
		{
			for (int i = 0; i < cookWorkerList.Count; i++)
			{
				CookWorker worker = cookWorkerList[i];
				worker.VisibleRender = is_visible;
				worker.EnterPosition = trans_roofLeft.position;
				worker.ExitPosition = trans_roofRight.position;
				worker.DirectionRight = (UnityEngine.Random.Range(0, 2) == 0);
				worker.gameObject.SetActive(true);
				worker.SetState(CookWorker.WorkerState.Wait);
			}
		}
		else
		{
			for (int i = 0; i < cookWorkerList.Count; i++)
			{
				CookWorker worker = cookWorkerList[i];
				worker.VisibleRender = is_visible;
				worker.SetState(CookWorker.WorkerState.None);
				worker.gameObject.SetActive(false);
			}
		}
	}
	void WorkerDepth(int depth)
	{
		for (int i = 0; i<cookWorkerList.Count; i++)
		{
			CookWorker worker = cookWorkerList[i];
			worker.OrderDepth = depth + i * 10;
		}
	}
	void SetRoofTopActive(bool is_active)
	{
		// The rooftop title and sprite are shown only for the NORMAL theme; LoadCookStore decides
		// this.
		if (is_active)
		{
			ui_tower_title.enabled = true;
			ui_rooftop_spr.enabled = true;
		}
		else
		{
			ui_tower_title.enabled = false;
			ui_rooftop_spr.enabled = false;
		}
	}

	public void TowerReGameStart()
	{
		// Snaps the camera onto the top floor and re-enables centering.
		UICookStore cook_store = cookStoreList[cookStoreList.Count - 1];
		SetCameraViewStore(cook_store, true);
		ui_camera_center.enabled = true;
	}

	public IEnumerator TowerTitleAniamtion()
	{
		// Input and centering are off for the whole animation so nothing fights the camera tween.
		IsEnableTouch = false;
		ui_draggable.enabled = false;
		ui_camera_center.enabled = false;

		Transform trans_title = ui_tower_title.transform;
		Vector3 tower_title_pos = trans_title.localPosition;
		// The title starts 500 units above its rest position and the camera is parked on it.
		trans_title.localPosition = tower_title_pos + new Vector3(0.0f, 500.0f);
		SetCameraPosition(trans_title);

		Vector3 offset = Vector3.zero;
		float move_duration = 2.5f;
		if (cookStoreList == null || cookStoreList.Count == 0)
		{
			Vector3 trans_pos = trans_grid.position;
			Vector3 target_pos = ui_camera_center.GetCameraPivot() + ui_camera_center.margin;
			offset = trans_pos - target_pos;
		}
		else
		{
			// Animation 시간
			UICookStore cook_store = cookStoreList[0];
			Vector3 trans_pos = cook_store.trans_cache.position;
			Vector3 target_pos = ui_camera_center.GetCameraPivot() + ui_camera_center.margin;
			offset = trans_pos - target_pos;
			// The duration grows with the floor count; for example, 4 floors give 2.5 + 4*0.15 =
			// 3.1 s. The camera travels down until the first floor, or the grid origin when there
			// are no floors, sits on the centering pivot.
			move_duration += (cookStoreList.Count) * 0.15f;
		}
		// Only vertical movement is wanted.
		offset.x = 0.0f;
		
		camera_cache.transform.DOMoveY(trans_camera.position.y + offset.y, move_duration)
				.SetEase(Ease.InOutCubic)
				.OnUpdate(() =>
				{
					// The title rides with the camera while it is above its rest height, then is
					// pinned at rest as the camera passes below it.
					if (trans_title.localPosition.y > tower_title_pos.y)
					{
						trans_title.position = trans_camera.position;
					}
					else
					{
						trans_title.localPosition = tower_title_pos;
					}
				});
		// Waits for the same duration instead of the tween's completion, then restores input.
		yield return new WaitForSeconds(move_duration);
		IsEnableTouch = true;
		ui_draggable.enabled = true;
		ui_camera_center.enabled = true;
	}
	
    public void TowerThemeChange(int theme_id = 0, System.Action<int> callback = null)
    {
        // The callback receives 0 once loading is done, just before the black-out lifts, and -1
        // after the title animation.
        StartCoroutine(TowerThemeChangeProc(theme_id, callback));
    }
    public IEnumerator TowerThemeChangeProc(int theme_id, System.Action<int> callBack)
    {
        // Unscaled time is used to measure the real loading time for the minimum-duration check.
        float start_time = Time.unscaledTime;
        float duration = 0.25f;
		_ingameUIController.BlackOut = true;
        yield return new WaitForSeconds(duration);

        // 객체 자원 초기화
        UnitySingleton<ObjectPool>.Instance.ObjectPoolInit();
        yield return null;

        // 쿠킹타운 배경 초기화
        ClearThemeBG();
        yield return null;

        // 쿠킹타운 식당 초기화
        ClearCookStore();
        yield return null;

        // 테마 변경
        ThemeID = theme_id;
        // Saved right after the assignment so the chosen theme persists.
        appManager.UserInfoSave();

        // 쿠킹타운 배경로드
        LoadThemeBG(theme_id);

        // 쿠킹타운 데이터 로드
        LoadCookStore(false);
        CheckButtonUI();

        // 카메라 위치 설정
        SetCameraZoomIn(zoomIn, true);
        SetCameraPosition(ui_tower_title.transform);

        yield return null;

        // 최소 로딩 시간 보장
        float load_time = Time.unscaledTime - start_time;
        // Makes the whole swap take at least ZoomScaleMax (1.5) seconds; for example, if loading
        // took 0.4 s, it waits another 1.1 s.
        if (load_time < ZoomScaleMax)
        {
            yield return new WaitForSeconds(ZoomScaleMax - load_time);
        }

        if (callBack != null)
        {
            callBack(0);
        }
		_ingameUIController.BlackOut = false;

        // 카메라 이동
        yield return TowerTitleAniamtion();
        if (callBack != null)
        {
            callBack(-1);
            callBack = null;
        }
    }
	//---------------------------------------------------
	void OnDestroy()
	{
		AppManager.RemoveAppEventCallback(OnAppEventMessage);
		CookingMessage.RemoveEventCallcak(OnCookingEvent);
	}
	// AppEvent Message
	void OnAppEventMessage(AppEventType event_type)
	{
		// Events are dropped when app messages are off or touch is disabled, which includes game
		// play. A resolution change refreshes only the top floor, and a font change refreshes all
		// floors.
		if (IsAppMessage == false)
		{
			return;
		}
		if (IsEnableTouch == false)
		{
			return;
		}
		switch (event_type)
		{
			case AppEventType.ResolutionChange:
				{
					RefreshCookingTown(true);
				}
				break;
			case AppEventType.FontChange:
				{
					RefreshCookingTown();
				}
				break;
		}
	}
	void OnCookingEvent(CookingEvent event_msg)
	{
		switch(event_msg)
		{
			case CookingEvent.StoreTimeReward:
				{
				}
				break;
		}
	}
	/// <summary>
	/// Cache of the last camera size and position; culling is skipped while neither has changed.
	/// </summary>
	private float prev_camera_size;
	private Vector3 prev_camera_position;
	[SerializeField]
	bool auto_visible_render = true;
	void TowerVisibleRender()
	{
		// With auto culling off, every floor renders. Clearing the cached size forces a full
		// recompute once culling is turned back on.
		if (auto_visible_render == false)
		{
			this.prev_camera_size = 0.0f;
			for (int i = 0; i < cookStoreList.Count; i++)
			{
				UICookStore store = cookStoreList[i];
				store.VisibleRender = true;
			}
			return;
		}
		if (this.prev_camera_size == this.camera_cache.orthographicSize && this.prev_camera_position == this.trans_camera.position)
		{
			return;
		}
		this.prev_camera_size = this.camera_cache.orthographicSize;
		this.prev_camera_position = this.trans_camera.position;

		Vector3 right_top = this.camera_cache.ViewportToWorldPoint(Vector3.one);
		// The viewport's top-right corner in camera-local space gives the half-width and
		// half-height of the view.
		Vector3 screen_world = this.trans_camera.InverseTransformPoint(right_top);
		// Camera_View and ui_grid_view are both children of ui_content, so this difference is the
		// camera centre in grid space. Subtracting the half extents gives the view's bottom-left
		// corner.
		Vector2 screen_offset = this.trans_camera.localPosition - this.trans_grid.localPosition;
		screen_offset.x -= screen_world.x;
		screen_offset.y -= screen_world.y;
		Rect screen_rect = new Rect(screen_offset, screen_world * 2.0f);

		for (int i = 0; i < cookStoreList.Count; i++)
		{
			UICookStore store = cookStoreList[i];
			Vector2 local_pos = store.trans_cache.localPosition;
			// A floor's position is its bottom-centre, so half its width is taken off x. Example:
			// a camera at grid (0,800) with half extents (300,500) sees y from 300 to 1300. A
			// floor at y 0 with height 400 overlaps that range and renders; a floor at y 1400 does
			// not.
			local_pos.x -= store.Width / 2.0f;
			Rect store_rect = new Rect(local_pos, new Vector2(store.Width, store.Height));
			store.VisibleRender = screen_rect.Overlaps(store_rect);
		}
	}
	void Update()
	{
		// Culling runs every frame but does real work only when the camera moved or zoomed.
		TowerVisibleRender();
	}
	#endregion [Life Cycle]

	#region [Public Method]
	public void RefreshCookingTown(bool is_top = false)
	{
		// The top-only refresh is used for resolution changes; font changes refresh every floor.
		if (is_top)
		{
			cookStoreList[cookStoreList.Count - 1].RefreshUIData(false);
		}
		else
		{
			for (int i = 0; i < cookStoreList.Count; i++)
			{
				cookStoreList[i].RefreshUIData(false);
			}
		}
	}
	public void RefreshCookStoreTime()
	{
		for (int i = 0; i < cookStoreList.Count; i++)
		{
			cookStoreList[i].ui_store_time.RefreshUI();
		}
	}
	public void RefreshRibbon(bool is_ani = false)
	{
		for (int i = 0; i < cookStoreList.Count; i++)
		{
			cookStoreList[i].RefreshRibbon(is_ani);
		}
	}
	/// <summary>
	/// Counts the stars that are ready without claiming them. The local cookStoreList is the data
	/// manager's store list, not the spawned floors. A store counts when it is cleared, has retime
	/// ≥ 1 minute and has a recorded clear time. Its clear time plus retime minutes must also be in
	/// the past; for example, cleared at 10:00 with retime 60 counts after 11:00.
	/// </summary>
	public int CurrentStoreTimeRewardCount()
	{
		int reward_count = 0;
		
		DateTime now = appManager.NowUTC;
		UserCookData userCookData = appManager.UserCook;
		List<ExportCookStore> cookStoreList = dataManager.GetCookStoreList();
		if (userCookData == null || cookStoreList == null)
		{
			return reward_count;
		}

		for (int i = 0; i < cookStoreList.Count; i++)
		{
			ExportCookStore cookStore = cookStoreList[i];
			if (cookStore.IsClear == false || cookStore.retime < 1)
			{
				continue;
			}
			long clear_time = userCookData.GetClearStoreTime(cookStore.sid);
			if (clear_time < 1)
			{
				continue;
			}
			// Clear times are stored as UTC DateTime ticks, the value written from NowUTC.Ticks.
			DateTime clear_reward = new DateTime(clear_time, DateTimeKind.Utc).AddMinutes(cookStore.retime);
			if (clear_reward.Ticks < now.Ticks)
			{
				reward_count += cookStore.restar;
			}
		}
		return reward_count;
	}

	// 쿠킹타운에서 클리어한 식당 풀정비 요리 타이머 체크
	public int UserStoreTimeRewardProc()
	{
		// Uses the same readiness test as CurrentStoreTimeRewardCount, but also claims the reward.
		int reward_count = 0;

		DateTime now = appManager.NowUTC;
		UserCookData userCookData = appManager.UserCook;
		List<ExportCookStore> storeDataList = dataManager.GetCookStoreList();
		if (userCookData == null || storeDataList == null)
		{
			return reward_count;
		}
		
		for (int i = 0; i < storeDataList.Count; i++)
		{
			ExportCookStore cookStore = storeDataList[i];
			if (cookStore.IsClear == false || cookStore.retime < 1)
			{
				continue;
			}
			long clear_time = userCookData.GetClearStoreTime(cookStore.sid);
			if (clear_time < 1)
			{
				continue;
			}
			DateTime clear_reward = new DateTime(clear_time, DateTimeKind.Utc).AddMinutes(cookStore.retime);
			if (clear_reward.Ticks < now.Ticks)
			{
				reward_count += cookStore.restar;
				// Each ready store's clear time is reset to now, so the next reward needs another
				// full retime. With retime 60 and a claim at 150 minutes, one reward is paid and
				// the next comes 60 minutes after the claim.
				userCookData.SetClearStoreTime(cookStore.sid, now.Ticks);
			}
		}

		// Floor timers refresh so the restarted countdowns show at once.
		for (int i = 0; i < cookStoreList.Count; i++)
		{
			cookStoreList[i].ui_store_time.RefreshUI();
		}

		// 일일 미션
		appManager.UserDailyMission.UpdateDailyMission3(1, 0, 0, 0, 0, 0, 0, 0, 0);

		// 보상
		appManager.SetStarAdd(reward_count, true);
		appManager.UserInfoSave();

		return reward_count;
	}

	// 쿠킹타운 뷰 초기화
	public void SetViewScreenAnchor()
	{
		// The view rect follows the UIRoot on the left, right (+2) and top edges only. Its bottom
		// is not anchored, so UIScreenViewChange can still set its height.
		Transform panel_trans = ui_root.transform;
		ui_view_rect.SetAnchor(panel_trans);
		ui_view_rect.leftAnchor.Set(panel_trans, 0.0f, 0.0f);
		ui_view_rect.rightAnchor.Set(panel_trans, 1.0f, 2.0f);
		ui_view_rect.topAnchor.Set(panel_trans, 1.0f, 0.0f);
		// With OnEnable updates, anchors are not recalculated every frame; ResetAndUpdateAnchors
		// applies them now.
		ui_view_rect.updateAnchors = UIRect.AnchorUpdate.OnEnable;
		ui_view_rect.ResetAndUpdateAnchors();

		// NGUI world corners run bottom-left, top-left, top-right, bottom-right, so indices 1 and
		// 3 are the markers SetScreenViewRect projects.
		Vector3[] corners = ui_view_rect.worldCorners;
		targetLeftTop.position = corners[1];
		targetRightBottom.position = corners[3];
	}
	//---------------------------------------------------
	// Private Method
	// 컨텐츠 높이 구하기
	private float GetContentLocalHeight()
	{
		// Example: three floors of 400 plus the 200 margin give 1400.
		float content_height = 0.0f;
		for (int i = 0; i < cookStoreList.Count; i++)
		{
			content_height += cookStoreList[i].Height;
		}
		float scroll_margin = content_height + this.scrollMargin;
		return scroll_margin;
	}
	/// <summary>
	/// The content rect is as wide as a grid cell and as tall as the larger of the content height
	/// and one screen of camera view in content-local units. That way there is always at least a
	/// screen to scroll. For example, content of 1400 with a screen covering 1800 gives 1800.
	/// </summary>
	private void SetScrollContentSize()
	{
		float scroll_margin = GetContentLocalHeight();
		Vector3 trans_position = this.trans_content.position;
		Vector3 world_position = camera_cache.ViewportToWorldPoint(new Vector3(1, 1, 0));
		Vector3 world_bottom = camera_cache.ViewportToWorldPoint(new Vector3(0, 0, 0));
		Vector3 world_height = world_position - world_bottom;
		trans_position.y += world_height.y;
		Vector3 trans_top = this.trans_content.InverseTransformPoint(trans_position);
		if (trans_top.y > scroll_margin)
		{
			scroll_margin = trans_top.y;
		}
		ui_content_rect.width = (int)ui_grid_view.cellWidth;
		ui_content_rect.height = (int)scroll_margin;
	}
	private void SetScreenViewRect()
	{
		// The markers are projected through the NGUI camera. The rect starts at the bottom-left;
		// for example, top-left (0,1920) and bottom-right (1080,300) give (0,300,1080,1620).
		Vector3 left_top = targetCamera.WorldToScreenPoint(targetLeftTop.position);
		Vector3 right_bottom = targetCamera.WorldToScreenPoint(targetRightBottom.position);
		Rect rect = new Rect(left_top.x, right_bottom.y, right_bottom.x - left_top.x, left_top.y - right_bottom.y);
		SetCameraScreenSize(rect);
	}
	private void SetCameraShake(float duration, int shake_count = 5, float strength = 10.0f)
	{
		// The duration is split across 1 to 20 shakes played in sequence; 0.2 s with 3 shakes
		// gives three shakes of about 0.067 s each.
		shake_count = Mathf.Clamp(shake_count, 1, 20);
		duration /= shake_count;
		Sequence sq = DOTween.Sequence();
		for (int i = 0; i < shake_count; i++)
		{
			sq.Append(camera_cache.DOShakePosition(duration, strength, 0, 90.0f, false));
		}
	}
	public void SetCameraScreenSize(Rect screen_rect)
	{
		// Converts pixels into a normalized viewport rect. The orthographic size scales with the
		// view's share of screen height; for example, 1620 of 1920 at zoom 1.15 gives 0.84375*1.15
		// ≈ 0.97.
		Rect camera_rect = new Rect(screen_rect.xMin / Screen.width
						, screen_rect.yMin / Screen.height
						, screen_rect.width / Screen.width
						, screen_rect.height / Screen.height);
		// 타워뷰 rect 설정
		camera_cache.rect = camera_rect;
		camera_cache.orthographicSize = this.ZoomScale * camera_rect.height;
	}
	private void SetCameraScale(float zoom_scale)
	{
		// Same size formula as SetCameraScreenSize, using the camera's current rect.
		float size = camera_cache.rect.height * zoom_scale;
		camera_cache.orthographicSize = size;
		CameraCenterEnable();
	}
	private void CameraCenterEnable()
	{
	}
	private void DisableCameraCenter()
	{
		this.ui_camera_center.enabled = false;
	}
	private void OnCameraCenterFinish(GameObject go)
	{
		// Objects that are not floors give -1 and leave ViewIndex unchanged.
		int center_store_index = cookStoreList.FindIndex((UICookStore a) => {return a.gameObject == go; });
		if (center_store_index >= 0)
		{
			ViewIndex = center_store_index;
		}
	}
	//---------------------------------------------------
	private void SetCameraPosition(Transform trans = null)
	{
		// With a target, the camera jumps to its world Y. Without one, the camera rises by the gap
		// between the content origin and the viewport bottom, so the view starts at the tower's
		// base.
		Vector3 camera_position = trans_camera.position;
		if (trans != null)
		{
			camera_position.y = trans.position.y;
			trans_camera.position = camera_position;
			return;
		}
		Vector3 trans_position = this.trans_content.position;
		Vector3 world_bottom = camera_cache.ViewportToWorldPoint(Vector3.zero);
		camera_position.y += trans_position.y - world_bottom.y;
		trans_camera.position = camera_position;
	}
	//---------------------------------------------------
	private void SetCameraBounds(bool immediate = false)
	{
        // The non-immediate path presses and releases the draggable, leaving the camera to its
        // release handling instead of moving it here.
        if (immediate == false)
        {
            this.ui_draggable.Press(true);
		    this.ui_draggable.Press(false);
		    CameraCenterEnable();
            return;
        }
        else
        {
            Vector3 trans_position = this.trans_content.position;
            Vector3 camera_position = trans_camera.position;

            Vector3 world_bottom = camera_cache.ViewportToWorldPoint(Vector3.zero);
            // Content bottom above the view bottom: the camera rises by the gap. Otherwise the
            // content top, at least one screen above the bottom, caps the view. For example, a
            // view top at 12 with the content top at 10 moves the camera down by 2.
            if (trans_position.y >= world_bottom.y)
            {
                camera_position.y += trans_position.y - world_bottom.y;
                trans_camera.position = camera_position;
            }
            else
            {
                Vector3 world_top = trans_content.TransformPoint(0, GetContentLocalHeight(), 0);
                Vector3 world_bounds = camera_cache.ViewportToWorldPoint(new Vector3(1, 1, 0));
                Vector3 scroll_height = world_top - trans_position;
                Vector3 screen_height = world_bounds - world_bottom;
                if (screen_height.y > scroll_height.y)
                    world_top.y = trans_position.y + screen_height.y;
                if (world_top.y < world_bounds.y)
                {
                    camera_position.y -= world_bounds.y - world_top.y;
                    trans_camera.position = camera_position;
                }
            }
        }

        CameraCenterEnable();
    }
	private void DisableCameraSpring()
	{
		SpringPosition spring = trans_camera.GetComponent<SpringPosition>();
		if (spring != null)
		{
			spring.enabled = false;
		}
	}
	public void SetCameraMenuZoomIn()
	{
		float duration = 0.25f;
		// Focuses the current floor at ZoomScaleStore (0.95), the closest zoom the setter allows.
		UICookStore cook_store = cookStoreList[ViewIndex];
		SetCameraZoomInFocus(cook_store.trans_cache, duration, ZoomScaleStore);
	}

	public void SetCameraZoomIn(bool zoom_in, bool immediate,float duration = 0.25f)
	{
		ZoomIn = zoom_in;

		float zoom_target = ZoomScaleMin;
		if (zoom_in == false)
		{
			zoom_target = ZoomScaleMax;
		}
		// The immediate path sets the scale at once. The animated path skips the tween when
		// already at the target; otherwise it tweens through the property, so each step resizes
		// the camera and the content.
		if (immediate)
		{
			ZoomScale = zoom_target;
		}
		else
		{
			if (ZoomScale == zoom_target)
			{
				return;
			}
			DOTween.To(() => ZoomScale
					, x => ZoomScale = x
					, zoom_target, duration);
		}
	}
	//---------------------------------------------------
	// Focus하는 것.
	public void SetCameraZoomInFocus(UICookStore target, float duration = 0.25f)
	{
		// Floor focus uses the normal zoomed-in scale.
		SetCameraZoomInFocus(target.trans_cache, duration, ZoomScaleMin);
	}
	public void SetCameraZoomInFocus(Transform target, float duration = 0.25f, float zoom_scale = ZoomScaleMin)
	{
		float zoom_target = zoom_scale;
		// The ratio of the target scale to the current one, used to predict where the pivot lands
		// after the zoom.
		float zoom_factor = zoom_target / ZoomScale;
		DOTween.To(()=>ZoomScale
				, x => ZoomScale = x
				, zoom_target, duration);

		Vector3 target_pos = target.position;
		Vector3 camera_pos = trans_camera.position;
		Vector3 target_pivot = ui_camera_center.GetCameraPivot() + ui_camera_center.margin;

		Vector3 offset = target_pivot - camera_pos;
		offset /= zoom_factor;
		// The net correction is (pivot - camera) * (1/factor - 1), which is 0 when the zoom does
		// not change. For example, going from 1.5 to 0.95 gives a factor of about 0.633. With the
		// pivot 100 units below the camera, the correction is about -58 in y.
		offset -= offset * zoom_factor;

		Vector3 target_offset = target_pos - target_pivot + offset;
		target_offset.x = 0.0f;

		// Centering is paused during the move and turned back on when the tween completes.
		if (target_offset.sqrMagnitude > 0)
		{
			this.ui_camera_center.enabled = false;
			camera_cache.transform.DOMoveY(trans_camera.position.y + target_offset.y, duration)
					.OnComplete(() =>
					{
						this.ui_camera_center.enabled = true;
					});
		}
	}
	public void SetTowerBlockOut(bool is_enable, bool immediate = true, float duration = 0.25f)
	{
		// The immediate path uses alpha 0.8 and toggles visibility. The animated path fades from 0
		// to 0.8, or from the current alpha to 0 and then hides the sprite.
		if (immediate)
		{
			ui_black_out.alpha = 0.8f;
			ui_black_out.enabled = is_enable;
		}
		else
		{
			if (is_enable)
			{
				ui_black_out.alpha = 0.0f;
				ui_black_out.enabled = true;
				DOTween.To(()=>ui_black_out.alpha
						, x => ui_black_out.alpha = x
						, 0.8f, duration);
			}
			else
			{
				ui_black_out.enabled = true;
				DOTween.To(()=>ui_black_out.alpha
						, x => ui_black_out.alpha = x
						, 0.0f, duration)
						.OnComplete(() =>
						{
							ui_black_out.enabled = false;
						});
			}
		}
	}
	//---------------------------------------------------
	// Back Ground
	void LoadThemeBG(int theme_id)
	{
		// An unknown theme returns before clearing, so the old background stays. A missing prefab
		// leaves the background empty.
		ExportCookTheme theme = dataManager.GetCookThemeById(theme_id);
		if (theme == null)
		{
			return;
		}
		ClearThemeBG();
		string bg_path = string.Format("Prefab/CookingTown/{0}", theme.res_bg);
		GameObject theme_bg_resource = ResourceHelper.LoadAssetPrefab(bg_path);
		if (theme_bg_resource != null)
		{
			GameObject prefab = NGUITools.AddChild(trans_bg.gameObject, theme_bg_resource);
		}
	}
	void ClearThemeBG()
	{
		UtilityTools.DestroyChild(trans_bg);
	}
	//---------------------------------------------------
	// UICookStore
	void ClearCookStore()
	{
		// Destroys every floor object, empties both lists and clears the guest helper that all
		// floors share.
		for (int i = 0; i < this.cookStoreList.Count; i++)
		{
			Destroy(cookStoreList[i].gameObject);
		}
		cookStoreList.Clear();
		cookStoreDataList.Clear();
		UICookStore.storeGuestHelper.ClearData();
	}
	/// <summary>
	/// Holds every store of the theme, locked ones included; cookStoreList holds only the spawned
	/// floors, ordered bottom to top.
	/// </summary>
	List<ExportCookStore> cookStoreDataList = new List<ExportCookStore>();
	List<UICookStore> cookStoreList = new List<UICookStore>();
	void LoadCookStore(bool is_clear = true)
	{
		if (is_clear)
		{
			ClearCookStore();
		}
		List<ExportCookStore> storeDataList = dataManager.GetCookStoreListByTheme(ThemeID);

		if (storeDataList != null && storeDataList.Count > 0)
		{
			for (int i = 0; i < storeDataList.Count; i++)
			{
				ExportCookStore cookStore = storeDataList[i];
				// Only unlocked stores with at least one menu become floors, in data order. A
				// store whose prefab fails to load is skipped by AddCookStore.
				if (cookStore.IsUnlock && cookStore.MenuCount > 0)
				{
					AddCookStore(cookStore);
				}
			}
			this.cookStoreDataList.AddRange(storeDataList);
		}
		ResetStorePosition();
		if (cookStoreList.Count > 0)
		{
			// Marks the bottom floor; roof workers and rooftop visibility then follow the top
			// floor and the theme.
			cookStoreList[0].isGuestScreenOut = true;
			SetRoofWorksVisible(cookStoreList[cookStoreList.Count - 1].RoofWorksVisible);
		}
		SetRoofTopActive(ThemeID == (int)THEME_ID.NORMAL);
	}
	void ResetStorePosition()
	{
		if (cookStoreList.Count == 0)
		{
			return;
		}
		UICookStore store = null;
		Vector3 pos = Vector3.zero;
		// Floors are stacked from y 0. For example, heights 400 and 500 with rooftop offsets 0 and
		// 20 put the floors at 0 and 400 and the rooftop at 920.
		for (int i = 0; i < cookStoreList.Count; i++)
		{
			store = cookStoreList[i];
			store.trans_cache.localPosition = pos;
			pos.y += store.Height + store.RooftopOffset;
		}
		trans_rooftop.localPosition = pos;
		// After the loop, store is the top floor. When it is cleared, the roof background is
		// raised by that floor's offset.
		if (store.cookStoreData.IsClear)
		{
			trans_roofbg.localPosition = roofBgDefaultPosition + new Vector3(0.0f, store.RoofBgOffset);
		}
		else
		{
			trans_roofbg.localPosition = roofBgDefaultPosition;
		}
	}
	void SetRooftopTitle()
	{
	}
	//---------------------------------------------------
	private UICookStore AddCookStore(ExportCookStore cookStore)
	{
		// Loads the prefab from the store's res name; a prefab without a UICookStore gets one
		// added.
		string storePath = string.Format("Prefab/CookingTown/{0}", cookStore.res);
		GameObject storeObject = ResourceHelper.LoadAssetPrefab(storePath);
		if (storeObject == null)
		{
			return null;
		}
		GameObject prefab = NGUITools.AddChild(ui_grid_view.gameObject, storeObject);
		UICookStore storeCom = prefab.GetComponent<UICookStore>();
		if (storeCom == null)
		{
			storeCom = prefab.AddComponent<UICookStore>();
		}
		storeCom.SetCookStoreData(cookStore);
		storeCom.onAddStoreMenu = this.OnAddStoreMenu;
		storeCom.onClearStoreMenu = this.OnClearStoreMenu;
		cookStoreList.Add(storeCom);

		// Every 2D collider in the floor gets a UICameraDrag tied to the tower draggable, so drags
		// that start on floor buttons still scroll the tower.
		BoxCollider2D[] box_list = prefab.GetComponentsInChildren<BoxCollider2D>();
		for (int i = 0; i < box_list.Length; i++)
		{
			UICameraDrag drag = box_list[i].gameObject.AddComponent<UICameraDrag>();
			drag.cameraDraggable = ui_draggable;
		}
		return storeCom;
	}
	/// <summary>
	/// 타워 뷰 Store 설정
	/// </summary>
	public void SetCameraViewStore(UICookStore cook_store, bool immediate, float duration = 0.25f)
	{
		// FindIndex gives -1 for a floor that is not in the list, and the ViewIndex clamp turns
		// that into 0.
		ViewIndex = cookStoreList.FindIndex((UICookStore a) => { return a == cook_store; });
		ConstrainToBounds(cook_store.trans_cache, immediate, duration);
	}
	public void SetSlectViewStore(int index, bool immediate, float duration = 0.25f)
	{
		// The index is clamped by ViewIndex before it is used to read the list.
		if(cookStoreList.Count <= 0) { return; }
		ViewIndex = index;
		UICookStore cook_store = cookStoreList[ViewIndex];
		ConstrainToBounds(cook_store.trans_cache, immediate, duration);
	}
	//---------------------------------------------------
	// Spring Tween
	// 층간 이동 또는 화면전환
	public bool ConstrainToBounds(Transform target, bool immediate, float duration = 0.25f)
	{
		if (target != null)
		{
			// Moves the camera so the target's world Y meets the centering pivot plus margin,
			// ignoring x. Returns true whenever a move was needed, including when it only started
			// a tween, and false for a null or already aligned target.
			Vector3 trans_pos = target.position;
			Vector3 pivot_pos = ui_camera_center.GetCameraPivot() + ui_camera_center.margin;
			Vector3 offsetPos = trans_pos - pivot_pos;
			offsetPos.x = 0.0f;
			if (offsetPos.sqrMagnitude > 0f)
			{
				if (immediate)
				{
					trans_camera.position += offsetPos;
				}
				else
				{
					// Centering is disabled so it cannot fight the tween, then re-enabled when the
					// tween completes.
					this.ui_camera_center.enabled = false;
					camera_cache.transform.DOMoveY(trans_camera.position.y + offsetPos.y, duration)
							.OnComplete(() =>
							{
								this.ui_camera_center.enabled = true;
							});
				}
				return true;
			}
		}
		return false;
	}
	//---------------------------------------------------
	private void OnClickCameraBox()
	{
		if (IsForceMenuBuyFlow)
		{
			return;
		}
	}
	private void OnPressCameraBox(bool is_press)
	{
		// Any press ends the current pinch, so the next pinch records a fresh start.
		is_multi_touch = false;
		if (IsForceMenuBuyFlow)
		{
			return;
		}
	}
	float doublic_time = 0.0f;
	bool doublic_click = false;
	float multi_start_zoom = 0.0f;
	Vector2[] multi_start_pos = new Vector2[2];
	bool is_multi_touch = false;
	private void OnDragCameraBox(Vector2 drag)
	{
		if (IsForceMenuBuyFlow)
		{
			return;
		}
		// The first two active touches pressed on the touch box form the pinch; the first frame
		// records their positions and the current zoom. The zoom is start + (start distance -
		// current distance) * 0.005. Example: fingers spreading from 200 to 300 px give -0.5, so
		// 1.3 becomes 0.8, which the setter clamps to 0.95.
		if (UICamera.dragCount > 1)
		{
			int pos = 0;
			Vector2[] multi_pos = new Vector2[2];
			for(int i = 0; i < UICamera.activeTouches.Count; i++)
			{
				var mouse = UICamera.activeTouches[i];
				if (mouse.pressed == ui_box_event.gameObject && pos < 2)
				{
					multi_pos[pos] = mouse.pos;
					pos++;
				}
			}
			if (pos == 2)
			{
				if (is_multi_touch == false)
				{
					multi_start_pos[0] = multi_pos[0];
					multi_start_pos[1] = multi_pos[1];
					multi_start_zoom = ZoomScale;
					is_multi_touch = true;
				}
				float start_pos = Vector2.Distance(multi_start_pos[0], multi_start_pos[1]);
				float end_pos = Vector2.Distance(multi_pos[0], multi_pos[1]);
				float delta_pos = (start_pos - end_pos) * 0.005f;
				ZoomScale = multi_start_zoom + delta_pos;
			}
			else
			{
				is_multi_touch = false;
			}
		}
	}
	//---------------------------------------------------
	private void OnClickBtnLeft()
	{
		if (IsEnableTouch == false)
		{
			return;
		}
		if (IsForceMenuBuyFlow)
		{
			return;
		}

		UnitySingleton<SoundManager>.Instance.PlayButtonClick();
		// The left button switches to the NORMAL theme and the right button to CHRISTMAS. The
		// coroutine assigns the theme again and saves it.
		ThemeID = (int)THEME_ID.NORMAL;
		TowerThemeChange(ThemeID);
	}
	private void OnClickBtnRight()
	{
		if (IsEnableTouch == false)
		{
			return;
		}
		if (IsForceMenuBuyFlow)
		{
			return;
		}

		UnitySingleton<SoundManager>.Instance.PlayButtonClick();
		ThemeID = (int)THEME_ID.CHRISTMAS;
		TowerThemeChange(ThemeID);
	}
	private void OnClickBtnZoom()
	{
		if (IsEnableTouch == false)
		{
			return;
		}
		if (IsForceMenuBuyFlow)
		{
			return;
		}
		UnitySingleton<SoundManager>.Instance.PlayButtonClick();
		// Toggles between the zoomed-in and zoomed-out scales with a 0.25 s tween.
		SetCameraZoomIn(!ZoomIn, false);
	}
	private void OnClearStoreMenu(UICookStore cook_store)
	{
		ExportCookStore cookStore = cook_store.cookStoreData;
		if (cookStore.IsClear)
		{
			// When the whole floor is cleared, the roof background slides up by that floor's
			// offset in 0.15 s.
			trans_roofbg.DOLocalMove(roofBgDefaultPosition + new Vector3(0.0f, cook_store.RoofBgOffset), 0.15f);
		}
	}
	private void OnAddStoreMenu(UICookStore cook_store)
	{
		// A fully cleared floor queues the next store hidden. Otherwise the camera zooms in and
		// moves to the floor.
		CurrentClearCookeMenu = cook_store.LastClearCookMenu;
		if (cook_store.cookStoreData.IsClear)
		{
			OnClearStoreMenuAll(cook_store);
		}
        else
        {
            SetCameraZoomIn(true, false);
            SetCameraViewStore(cook_store, false);
        }
		if (IsForceMenuBuyFlow)
		{
			// A purchase ends the forced flow and marks it complete, which lets the
			// UserMenuBuyCheck loop exit.
			IsForceMenuBuyFlow = false;
			IsForceMenuBuyComplete = true;
		}
	}
	public bool IsNewStoreOpen()
	{
		// True when the top floor is cleared and the store it unlocks exists with no cleared
		// menus. Needs at least one floor.
		UICookStore cook_store = cookStoreList[cookStoreList.Count - 1];
		if (cook_store.cookStoreData.IsClear)
		{
			ExportCookStore newStore = dataManager.GetCookStoreByUnlockId(cook_store.cookStoreData.sid);
			if (newStore != null && newStore.MenuClearCount == 0)
			{
				return true;
			}
		}
		return false;
	}
	public IEnumerator NewStoreOpenAnimation(System.Action onComplete)
	{
		// Needs the hidden store from OnClearStoreMenuAll as the last entry and the cleared floor
		// just below it; with fewer than two floors it only calls onComplete.
		if (cookStoreList.Count < 2)
		{
			if (onComplete != null) { onComplete(); }
			yield break;
		}
		// New Store
		UICookStore clear_store = cookStoreList[cookStoreList.Count - 2];
		UICookStore add_store = cookStoreList[cookStoreList.Count - 1];
		ExportCookStore add_store_data = add_store.cookStoreData;
		Vector3 top_position = clear_store.trans_cache.localPosition;
		// The new floor and rooftop start at the cleared floor's top edge, without the rooftop
		// offset, then the camera zooms out and re-centres.
		top_position.y += clear_store.Height;
		add_store.gameObject.SetActive(false);
		add_store.trans_cache.localPosition = top_position;
		trans_rooftop.localPosition = top_position;

		SetCameraZoomIn(false, false);
		yield return new WaitForSeconds(0.25f);
		SetSlectViewStore(ViewIndex, false);

		yield return new WaitForSeconds(0.25f);
		// Workers are pushed behind the floors while the new one pops in.
		WorkerDepth(WorkDepthBackground);
		SetCameraShake(0.2f, 3, 13.0f);

		add_store.gameObject.SetActive(true);
        add_store.trans_cache.localScale = new Vector3(0.9f, 0.9f, 1f);
        Sequence sq = DOTween.Sequence();
        // Each pop is a 0.1 s scale up followed by a 0.1 s delay and a 0.1 s scale down, 0.3 s in
        // all, matching the wait below.
        sq.Append(add_store.trans_cache.DOScale(new Vector3(1.2f, 1.2f), 0.1f).SetEase(Ease.OutCubic));
        sq.Append(add_store.trans_cache.DOScale(new Vector3(1, 1), 0.1f).SetDelay(0.1f));

        sq = DOTween.Sequence();
        sq.Append(trans_rooftop.DOScale(new Vector3(1.2f, 1.2f), 0.1f).SetEase(Ease.OutCubic));
        sq.Append(trans_rooftop.DOScale(new Vector3(1, 1), 0.1f).SetDelay(0.1f));

        yield return new WaitForSeconds(0.3f);
		RefreshRibbon(true);
		CheckButtonUI();
		SetRoofWorksVisible(add_store.RoofWorksVisible);
		trans_roofbg.DOLocalMove(roofBgDefaultPosition, 0.3f);

		Vector3 rooftop_end = add_store.trans_cache.localPosition;
		rooftop_end.y += add_store.Height + add_store.RooftopOffset;
		// On completion the floors are restacked, content height and worker depth restored, and
		// the new top floor greets.
		trans_rooftop.DOLocalMove(rooftop_end, 0.3f).SetEase(Ease.OutCubic).OnComplete(()=>
			{
				ResetStorePosition();
				SetScrollContentSize();
				WorkerDepth(WorkDepthDefault);
				CurrentCookeStore.ShowClerkGreeting(true);
				if (onComplete != null) { onComplete(); }
			});
	}
	private void OnClearStoreMenuAll(UICookStore cook_store)
	{
		UICookStore add_store = null;
		if (cook_store != null && cook_store.cookStoreData.IsClear)
		{
            // Records the clear time, which starts this store's timed star reward used by the
            // reward methods.
            appManager.UserCook.SetClearStoreTime(cook_store.cookStoreData.sid, appManager.NowUTC.Ticks);
			// Add Next Store
			ExportCookStore newStore = dataManager.GetCookStoreByUnlockId(cook_store.cookStoreData.sid);
			if (newStore != null && newStore.MenuClearCount == 0)
			{
				add_store = AddCookStore(newStore);
			}
		}
		if (add_store != null)
		{
			// The next store is spawned hidden; NewStoreOpenAnimation reveals it.
			add_store.gameObject.SetActive(false);
		}
	}
	//---------------------------------------------------
	// Control
	public void UIScreenViewChange(Vector3 pos_bottom, bool immediate = false, float duration = 0.4f)
	{
		Transform rect_trans = ui_view_rect.transform;
		// Moves the view's bottom edge to pos_bottom's Y and resizes the view rect; its height is
		// the negative local y of the bottom marker. The camera shifts by half the change, so
		// raising the bottom by 200 moves the camera down 100.
		Vector3 offsetPos = pos_bottom - this.targetRightBottom.position;
		offsetPos.x = 0;
		if (immediate)
		{
			Vector3 target_pos = targetRightBottom.position;
			target_pos.y = pos_bottom.y;
			this.targetRightBottom.position = target_pos;
			Vector3 local_pos = rect_trans.InverseTransformPoint(target_pos);
			ui_view_rect.height = (int)-local_pos.y;
			SetScreenViewRect();
			SetScrollContentSize();
			this.trans_camera.position = this.trans_camera.position - offsetPos*0.5f;
			SetCameraBounds(immediate);
		}
		else
		{
			ui_camera_center.enabled = false;
			camera_cache.transform.DOMoveY(trans_camera.position.y - offsetPos.y * 0.5f, duration);
			// The animated path tweens the marker linearly and recomputes the view and content
			// every step; bounds are fixed and centering restored on completion.
			targetRightBottom.DOMoveY(pos_bottom.y, duration)
					.SetEase(Ease.Linear)
					.OnUpdate(() =>
					{
						Vector3 target_pos = rect_trans.InverseTransformPoint(targetRightBottom.position);
						ui_view_rect.height = (int)-target_pos.y;
						SetScreenViewRect();
						SetScrollContentSize();
					})
					.OnComplete(() =>
					{
						SetCameraBounds(immediate);
						ui_camera_center.enabled = true;
					});
		}
    }
	//---------------------------------------------------
	public bool IsUserMenuBuyLast()
	{
		// True when the top floor's last menu is unlocked but not cleared.
		if (cookStoreList == null || cookStoreList.Count == 0)
		{
			return false;
		}
		UICookStore store = cookStoreList[cookStoreList.Count - 1];
		int count = store.cookStoreData.MenuCount;
		if (count > 0)
		{
			ExportCookMenu store_menu = store.cookStoreData.menuDataList[count - 1];
			if (store_menu.IsUnlock && store_menu.IsClear == false)
			{
				return true;
			}
		}
		return false;
	}
	//---------------------------------------------------
	/// <summary>
	/// 메뉴 구입 강제 Flow 체크.
	/// </summary>
	public bool IsUserMenuBuyCheck()
	{
		if (cookStoreList == null || cookStoreList.Count == 0)
		{
			return false;
		}
		UICookStore cook_store = cookStoreList[cookStoreList.Count - 1];
		UICookMenu cook_menu = cook_store.CurrentCookMenu;
		// True when the top floor's current menu is uncleared and the theme coins cover its final
		// cost; an uncleared menu the player cannot afford only gets its UI refreshed.
		if (cook_menu != null && cook_menu.cookMenuData.IsClear == false)
		{
			if (appManager.GetCoinTheme() >= cook_menu.cookMenuData.FinalCost)
			{
				return true;
			}
			cook_menu.RefreshUI(false);
		}
		return false;
	}
	//---------------------------------------------------
	public void ShowGeustCeremonyAll(bool is_play)
	{
		for (int i = 0; i < cookStoreList.Count; i++)
		{
			// Only active floors play the ceremony, so a store spawned hidden is skipped.
			if (NGUITools.GetActive(cookStoreList[i]))
			{
				cookStoreList[i].ShowGeustCeremony(is_play);
			}
		}
	}
	//---------------------------------------------------
	/// <summary>
	/// 쿠킹타운 강제 구입 Flow
	/// </summary>
	public IEnumerator UserMenuBuyCheck()
	{
		// The floor and menu are captured once at the start.
		UICookStore cook_store = CurrentCookeStore;
		UICookMenu cook_menu = CurrentCookeMenu;
		if (cook_store != null && cook_menu != null)
		{
			do
			{
				// Enters the flow only for an uncleared, affordable menu: it locks drag, waits 1
				// s, focuses the floor, waits 1 s, shows the buy hint, waits 1.5 s and clicks the
				// menu. The loop then waits frame by frame until OnAddStoreMenu clears the flag.
				// An unaffordable menu exits after one frame.
				if (IsForceMenuBuyFlow == false && cook_menu.cookMenuData.IsClear == false)
				{
					if (appManager.GetCoinTheme() >= cook_menu.cookMenuData.FinalCost)
					{
						IsForceMenuBuyFlow = true;
						IsForceMenuBuyComplete = false;
						yield return new WaitForSeconds(1.0f);
						SetCameraZoomInFocus(cook_store.trans_cache, 0.25f);
						yield return new WaitForSeconds(1.0f);
						cook_menu.RefreshUI(false);
						cook_menu.MenuBuyNotiAnimation(true);
						yield return new WaitForSeconds(ZoomScaleMax);
						UnitySingleton<SoundManager>.Instance.PlayButtonClick();
						cook_store.OnClickMenu(cook_menu);
					}
				}
				yield return null;
			} while (IsForceMenuBuyFlow == true);
		}
		// Both flags are reset on exit, so IsForceMenuBuyComplete reads false after the coroutine
		// ends.
		IsForceMenuBuyFlow = false;
		IsForceMenuBuyComplete = false;
	}
    //---------------------------------------------------
    // 타워 스크린샷 연출
    public void ScreenCaptureTower(System.Action<Texture2D> onComplete)
    {
        UnitySingleton<SoundManager>.Instance.PlayEFT(SoundClip.CAMERA_TAKE, 1f);
        // The caller gets the texture first; a popup then shows it and pops itself on its message.
        StartCoroutine(ScreenCaptureTower(captureCamera, (Texture2D screen_shot) =>
        {
            if (onComplete != null)
            {
                onComplete(screen_shot);
            }
            UIPopupTowerScreen popupBase = (UIPopupTowerScreen)UIPopupBase.Push("ui_popup_towerscreen", false);
            popupBase.SetTowerScreen(screen_shot);
            popupBase.onPopupMessage = (UIPopupBase popup_base) =>
            {
                UIPopupBase.Pop(popup_base);
            };
        }));
    }
    public IEnumerator ScreenCaptureTower(Camera targetCamera, System.Action<Texture2D> onComplete)
    {
        // The background moves to the TowerBG layer and culling is switched off so every floor
        // renders.
        int change_layer = LayerMask.NameToLayer("TowerBG");
        LayerChangeChild(trans_bg, change_layer);
        auto_visible_render = false;
        TowerVisibleRender();

        int targetWidth = 1024;
        int targetHeight = 1024;

        float ScreenX = Screen.width;
        float ScreenY = Screen.height;
        float ScreenResolution = ScreenX / ScreenY;

        int pixelHeight = ui_root.activeHeight;
        // The texture matches the screen aspect at the UIRoot's active height; for example, 1920
        // on a 1080x1920 screen gives 1080x1920.
        int pixelWidth = Mathf.FloorToInt(pixelHeight * ScreenResolution);
        targetWidth = pixelWidth;
        targetHeight = pixelHeight;

        // Rendering waits for the end of the frame.
        yield return new WaitForEndOfFrame();
        RenderTexture renderTexture = new RenderTexture(targetWidth, targetHeight, 24);
        targetCamera.targetTexture = renderTexture;

        Transform trans_title = ui_tower_title.transform;
        Vector3 world_top;
        if (appManager._isIphoneX) world_top = trans_title.TransformPoint(0, ui_tower_title.height + 250f, 0);
        else world_top = trans_title.TransformPoint(0, ui_tower_title.height + 50f, 0);
        Vector3 world_bottom = trans_content.position;
        Vector3 world_height = world_top - world_bottom;

        // targetCamera here is the parameter, which is captureCamera, so both names drive the same
        // camera. The first render draws the background with size 1, placed 1 unit above the
        // content base.
        targetCamera.cullingMask = 1 << LayerMask.NameToLayer("TowerBG");
        captureCamera.orthographicSize = (float)targetHeight / ui_root.activeHeight;
        captureCamera.transform.position = trans_content.position + new Vector3(0f, captureCamera.orthographicSize);
        targetCamera.Render();

        // The second render draws the UI layer, sized to half the span from the content base to
        // above the title (250 extra on the _isIphoneX layout, 50 otherwise), with a minimum size
        // of 1.
        captureCamera.orthographicSize = world_height.y / 2f;
        if (captureCamera.orthographicSize < 1f)
        {
            captureCamera.orthographicSize = 1f;
            world_height.y = 2f;
        }
        captureCamera.transform.position = trans_content.position + world_height / 2f;

        targetCamera.cullingMask = 1 << LayerMask.NameToLayer("UI");
        targetCamera.Render();

        // Copies the render into a CPU texture, then detaches and destroys the render texture; the
        // Texture2D goes to the callback.
        RenderTexture.active = renderTexture;
        Texture2D screenShot = new Texture2D(targetWidth, targetHeight, TextureFormat.RGB24, false);
        screenShot.ReadPixels(new Rect(0, 0, targetWidth, targetHeight), 0, 0);
        screenShot.Apply();
        targetCamera.targetTexture = null;
        RenderTexture.active = null;
        Destroy(renderTexture);

        auto_visible_render = true;
        if (onComplete != null) { onComplete(screenShot); }
    }
    void LayerChangeChild(Transform parent, int layer)
    {
        // Recursively puts the parent and every descendant on the layer.
        if (parent == null) { return; }
        parent.gameObject.layer = layer;
        for (int i = 0; i < parent.childCount; i++)
        {
            Transform child = parent.GetChild(i);
            LayerChangeChild(child, layer);
        }
    }
	#endregion [Public Method]
}
