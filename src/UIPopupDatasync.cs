/*
 * Shows the player's local progress (stage, coins, stars) next to the copy stored on the server
 * under the platform user ID, and lets them upload, download or switch auto sync. OnAwake finds
 * the child widgets by path and wires the buttons. OnStart reads the sync platform and ID, draws
 * the local column, then starts a download whose callback fills serverUserInfo and redraws.
 * RefreshData is the one redraw point, used again after upload and load, and a null serverUserInfo
 * is what greys out Load. On close, the message the popup closed with decides whether the platform
 * popup or the config popup opens next.
 */
using UnityEngine;
using ApiProtocol;

public class UIPopupDatasync : UIPopupBase
{
	Transform cacheTrans = null;
	UISprite _btnAutoSyncLeft = null;
	UISprite _btnAutoSyncRight = null;

	Transform _serverTransform = null;
	UILabel _serverStage = null;
	UILabel _serverCoin = null;
	UILabel _serverStar = null;

	Transform _localTransform = null;
	UILabel _localStage = null;
	UILabel _localCoin = null;
	UILabel _localStar = null;

	UISprite _btnSave = null;
	UISprite _IconSave = null;

	/// <summary>
	/// Original button colours are captured in OnAwake so RefreshData can restore a button after
	/// greying it.
	/// </summary>
	Color _btnSaveColor;

	UISprite _btnLoad = null;
	UISprite _IconLoad = null;

	Color _btnLoadColor;

	UILabel _PlatformID = null;
	UILabel _Version = null;

	AppManager appManager = null;
	DataManager dataManager = null;
	PLATFORM_KIND PlatformType;
	bool IsPlatformLogin = false;
	string PlatformUserID;
	/// <summary>
	/// Set only by a successful download; OnClickLoad refuses to run until it is true.
	/// </summary>
	bool is_download = false;
	/// <summary>
	/// Null until a download succeeds; after a successful upload it is set to appManager.UserInfo.
	/// </summary>
	UserInfoData serverUserInfo;

	UISprite _bgSpr;
	GameObject _btnPlatform;

	protected override void OnAwake()
	{
		base.OnAwake();

		appManager = UnitySingleton<AppManager>.Instance;
		dataManager = UnitySingleton<DataManager>.Instance;

		// Every Find path must match the prefab hierarchy, because Transform.Find returns null for
		// a missing child and the following GetComponent call then throws.
		cacheTrans = transform;
		_bgSpr = cacheTrans.Find("Bg").GetComponent<UISprite>();
		_btnAutoSyncLeft = cacheTrans.Find("Bg/AutoSync/Left").GetComponent<UISprite>();
		_btnAutoSyncRight = cacheTrans.Find("Bg/AutoSync/Right").GetComponent<UISprite>();
		_serverTransform = cacheTrans.Find("Bg/Server");
		_serverStage = _serverTransform.Find("Stage").GetComponent<UILabel>();
		_serverCoin = _serverTransform.Find("Coin").GetComponent<UILabel>();
		_serverStar = _serverTransform.Find("Star").GetComponent<UILabel>();
		_localTransform = cacheTrans.Find("Bg/Local");
		_localStage = _localTransform.Find("Stage").GetComponent<UILabel>();
		_localCoin = _localTransform.Find("Coin").GetComponent<UILabel>();
		_localStar = _localTransform.Find("Star").GetComponent<UILabel>();
		_PlatformID = cacheTrans.Find("Bg/PlatformID").GetComponent<UILabel>();
		_btnSave = cacheTrans.Find("Bg/btn_save").GetComponent<UISprite>();
		_btnLoad = cacheTrans.Find("Bg/btn_load").GetComponent<UISprite>();
		_IconSave = cacheTrans.Find("Bg/btn_save/icon").GetComponent<UISprite>();
		_IconLoad = cacheTrans.Find("Bg/btn_load/icon").GetComponent<UISprite>();
		// Read before any RefreshData call can turn the buttons gray.
		_btnSaveColor = _btnSave.color;
		_btnLoadColor = _btnLoad.color;
		_Version = cacheTrans.Find ("Bg/ui_version").GetComponent<UILabel> ();
		_Version.text = string.Format ("v{0}", "1.2.6");
		_btnPlatform = cacheTrans.Find("Bg/btn_platform").gameObject;

		UIButtonEvent.Get(_btnAutoSyncLeft.gameObject).onClick = OnClickAutoSyncDisable;
		UIButtonEvent.Get(_btnAutoSyncRight.gameObject).onClick = OnClickAutoSyncEnable;
		UIButtonEvent.Get(_btnSave.gameObject).onClick = OnClickSave;
		UIButtonEvent.Get(_btnLoad.gameObject).onClick = OnClickLoad;
		UIButtonEvent.Get(_btnPlatform).onClick = OnClickPlatform;
		UIButtonEvent.Get(cacheTrans.Find("Bg/btn_close").gameObject).onClick = OnClickClose;

		_btnPlatform.SetActive(true);
		_bgSpr.SetDimensions (600, 980);
	}

	protected override void OnStart()
	{
		if (appManager.UserSystem != null)
		{
			// If UserSystem is null, PlatformType stays None and PlatformUserID stays null, so
			// FtpDownloadUserData shows the failure popup with code -9 and closes this popup.
			PlatformType = (PLATFORM_KIND)appManager.UserSystem.syncPlatform;
			PlatformUserID = appManager.UserSystem.syncID;
		}

		// Drawing before the download shows the local column at once, while the server column
		// reads "notserverdata" until the callback redraws it.
		RefreshData();
		FtpDownloadUserData();
	}

	/// <summary>
	/// OnClickPlatform closes with UIPopupMsg.Custom, so only that path opens the platform popup;
	/// every other close returns to the config popup.
	/// </summary>
	public override void OnCloseComplete()
	{
		// 플랫폼을 누른 상황이면
		if (popupParam.msg == UIPopupMsg.Custom)
		{
			OpenPlatformPopup();
		}
		// 설정에서 팝업을 눌러 왔음
		else
		{
			OpenConfigPopup();
		}
	}
	// 화면 리프레쉬
	void RefreshData()
	{
		// 자동 동기화 버튼
		CheckAutoSyncButton();
		// Local
		_localStage.text = GetFinalStageName(appManager.UserCook);
		// "{0:#,##0}" inserts group separators, so 1234567 shows as "1,234,567" and 0 shows as
		// "0".
		_localCoin.text = string.Format("{0:#,##0}", appManager.UserItem.GetCoin(0));
		_localStar.text = string.Format("{0:#,##0}", appManager.UserItem.star);

		// Any other platform, None included, gets the facebookicon sprite.
		if (PlatformType == PLATFORM_KIND.GoogleGames) {
			_IconSave.spriteName = "icon_google";
			_IconLoad.spriteName = "icon_google";
		} else if (PlatformType == PLATFORM_KIND.GameCenter) {
			_IconSave.spriteName = "icon_gamecenter";
			_IconLoad.spriteName = "icon_gamecenter";
		} else {
			_IconSave.spriteName = "facebookicon";
			_IconLoad.spriteName = "facebookicon";
		}
		// Resizes each icon to the native size of the sprite just assigned.
		_IconSave.MakePixelPerfect ();
		_IconLoad.MakePixelPerfect ();

		// Greying alone does not block input; turning the BoxCollider2D off is what stops clicks.
		if (string.IsNullOrEmpty(PlatformUserID))
		{
			_PlatformID.text = string.Empty;
			_btnSave.color = Color.gray;
			_btnSave.GetComponent<BoxCollider2D>().enabled = false;
		}
		else
		{
			_PlatformID.text = string.Format("ID : {0}", PlatformUserID);
			_btnLoad.color = _btnSaveColor;
			_btnLoad.GetComponent<BoxCollider2D>().enabled = true;
		}

		// 서버에 데이터가 없는 경우
		if (serverUserInfo == null)
		{
			_btnLoad.color = Color.gray;
			_btnLoad.GetComponent<BoxCollider2D>().enabled = false;

			_serverStage.text = dataManager.GetGameText("notserverdata");
			_serverCoin.text = string.Format("{0:#,##0}", 0);
			_serverStar.text = string.Format("{0:#,##0}", 0);
		}
		// 서버에 데이터가 있는 경우
		else
		{
			serverUserInfo.item.InitEventCoin();

			_btnLoad.color = _btnLoadColor;
			_btnLoad.GetComponent<BoxCollider2D>().enabled = true;

			_serverStage.text = GetFinalStageName(serverUserInfo.cookData);
			_serverCoin.text = string.Format("{0:#,##0}", serverUserInfo.item.GetCoin(0));
			_serverStar.text = string.Format("{0:#,##0}", serverUserInfo.item.star);
		}
	}
	// 자동 동기화 버튼은 외부에서도 리프레쉬 되기 때문에 따로 분리 처리
    void CheckAutoSyncButton()
	{
		// The button for the mode currently in effect receives disableColor and the other receives
		// enableColor.
		Color enableColor = new Color(0.211f, 0.211f, 0.211f, 1f);
		Color disableColor = new Color(0.65f, 0.843f, 0.007f, 1f);
		if (appManager.UserOption.autoSync)
		{
			_btnAutoSyncLeft.color = enableColor;
			_btnAutoSyncRight.color = disableColor;
		}
		else
		{
			_btnAutoSyncLeft.color = disableColor;
			_btnAutoSyncRight.color = enableColor;
		}
	}
	// 스테이지 이름
	string GetFinalStageName(UserCookData cook_data)
	{
		string stage_name = string.Empty;
		if(cook_data != null)
		{
			ExportCookMenu playing_menu = GetLastPlayMenuData(cook_data);
			if(playing_menu != null)
			{
				ExportCookStore cook_store = playing_menu.menuStore;

				// FindIndex returns -1 when no match is found, so a missing store or menu shows as
				// position 0.
				int theme_index = dataManager.GetCookStoreListByTheme(cook_store.theme).FindIndex((ExportCookStore a) => { return a.sid == cook_store.sid; }) + 1;
				int menu_index = cook_store.menuDataList.FindIndex((ExportCookMenu a) => { return a.mid == playing_menu.mid; }) + 1;
				stage_name = string.Format("{0}. {1}\n{2}. {3}", theme_index, cook_store.Name, menu_index, playing_menu.Name);
			}
		}
		return stage_name;
	}
	// 마지막에 플레이했던 메뉴
	ExportCookMenu GetLastPlayMenuData(UserCookData cookData)
	{
		// 가장 큰 요리 정보 가져오기
		int last_menu_id = 0;
		if(cookData != null && cookData.clearMenu != null)
		{
			foreach (var menu in cookData.clearMenu)
			{
				if (last_menu_id < menu.Key && menu.Key < 10000)
				{
					last_menu_id = menu.Key;
				}
			}
		}
		// 메뉴가 0개
		ExportCookMenu get_menu = dataManager.GetCookMenuById(last_menu_id);
		if (get_menu == null)
		{
			// Requires theme 0 to have at least one store and its last store at least one menu; an
			// empty list makes Count - 1 equal -1 and the index throws.
			var store_list = dataManager.GetCookStoreListByTheme(0);
			var menu_list = store_list[store_list.Count - 1].menuDataList;
			return menu_list[menu_list.Count - 1];
		}
		// 마지막 요리를 전부 했을 경우
		ExportCookMenu next_menu = get_menu.Next;
		if (next_menu != null)
		{
			return next_menu;
		}
		// 플레이 하던 다음 메뉴
		return get_menu;
	}
	// 자동 동기화
	void OnClickAutoSyncEnable()
	{
		PlaySoundBtnClick();
		if(appManager.UserOption.autoSync)
		{
			return;
		}

		// Switching auto sync on ends in an upload of the local copy, so the switch is refused
		// with a notice when the server copy is ahead.
		if(serverUserInfo != null)
		{
			bool need_data_get = false;
			// 서버 쪽이 진행도가 더 높은 경우
			if (serverUserInfo.cookData.clearMenu.Count > appManager.UserCook.clearMenu.Count)
			{
				need_data_get = true;
			}
			// 서버 쪽 진행도가 같고 코인이 더 많은 경우
			else if (serverUserInfo.cookData.clearMenu.Count == appManager.UserCook.clearMenu.Count &&
					 serverUserInfo.item.GetCoin(0) > appManager.UserItem.GetCoin(0))
			{
				need_data_get = true;
			}

			// 팝업 체크
			if(need_data_get)
			{
				UIPopupBase popup = UIPopupBase.Push(UIPopupPrefab.Ok);
				popup.PopupTitle = UnitySingleton<DataManager>.Instance.GetGameText("notice"); ;
				popup.PopupText = UnitySingleton<DataManager>.Instance.GetGameText("auto_sync_first");
				popup.onPopupMessage = (UIPopupBase popupBase) => {
					UIPopupBase.Pop(popupBase);
				};
				return;
			}
		}

		UIPopupBase popupBase2 = UIPopupBase.Push(UIPopupPrefab.OkCancel);
		popupBase2.PopupTitle = UnitySingleton<DataManager>.Instance.GetGameText("notice"); ;
		popupBase2.PopupText = UnitySingleton<DataManager>.Instance.GetGameText("auto_sync_used");
		popupBase2.onPopupMessage = (UIPopupBase popupBase) => {
			UIPopupBase.Pop(popupBase);

			// Only Ok flips the option; the button colours are then redrawn and the local data is
			// uploaded.
			if (popupBase.popupParam.msg == UIPopupMsg.Ok)
			{
				// 자동 동기화
				appManager.SetAutoDataSync(true);

				CheckAutoSyncButton();

				FtpUploadUserData();
			}
		};
	}
	// 자동 동기화 끄기
	void OnClickAutoSyncDisable()
	{
		PlaySoundBtnClick();
		if(!appManager.UserOption.autoSync)
		{
			return;
		}

		// 자동 동기화
		appManager.SetAutoDataSync(false);
		// Switching off saves at once; the switch-on path saves inside FtpUploadUserData instead.
		appManager.UserInfoSave();

		CheckAutoSyncButton();
	}
	// 서버로 저장
	public void OnClickSave()
	{
		PlaySoundBtnClick();
		UIPopupBase popup = UIPopupBase.Push(UIPopupPrefab.OkCancel);
		popup.PopupTitle = null;
		popup.PopupText = dataManager.GetGameText("local_to_server");
		popup.onPopupMessage = (UIPopupBase popupBase) => {
			UIPopupBase.Pop(popupBase);
			if(popupBase.popupParam.msg == UIPopupMsg.Ok)
			{
				FtpUploadUserData();
			}
		};
	}
	// 서버에서 로드
	public void OnClickLoad()
	{
		PlaySoundBtnClick();
		// is_download is set only by a successful download, so an upload alone does not enable
		// loading.
		if (!is_download || serverUserInfo == null) return;
		UIPopupBase popup = UIPopupBase.Push(UIPopupPrefab.OkCancel);
		popup.PopupTitle = null;
		popup.PopupText = dataManager.GetGameText("server_to_local");
		popup.onPopupMessage = (UIPopupBase popupBase) => {
			UIPopupBase.Pop(popupBase);
			if (popupBase.popupParam.msg == UIPopupMsg.Ok)
			{
				// Server data replaces local data and is saved before the redraw;
				// ReloadUserDataSync runs only after the player dismisses the sync message.
				appManager.UserInfoLoadData(serverUserInfo);
				appManager.UserInfoSave ();
				RefreshData();
				ShowPopupSyncMessage (delegate {
					appManager.ReloadUserDataSync ();
				});
			}
		};
	}

	public void OnClickPlatform() {
		PlaySoundBtnClick ();

		OnMessageParam (UIPopupMsg.Custom, 1, null);
	}

	public void OnClickClose()
	{
		PlaySoundBtnClick();

        OnPopupCancel();
	}
	// 서버에서 유저 데이터 얻기
	void FtpDownloadUserData()
	{
		// When the network or platform ID is missing, the popup closes after the notice, since
		// nothing can be compared.
		if (!AppManager.IsNetworkConnected())
		{
			ShowPopupCheckNetwork(delegate {
				OnPopupCancel();
			});
			return;
		}
		if(PlatformType == PLATFORM_KIND.None || string.IsNullOrEmpty(PlatformUserID))
		{
			ShowPopupFailConnect(-9, delegate {
				OnPopupCancel();
			});
			return;
		}

		// The progress indicator stays up while the request is in flight and is cleared first in
		// the callback, on success and on failure alike.
		appManager.ShowProgress = true;
		UnitySingleton<NetworkManager>.Instance.UserInfoDownload(PlatformUserID, delegate (ApiResult result, UserInfoData notify) {
			appManager.ShowProgress = false;
			// 정상 수신
			if (result.IsSuccess()) {
				is_download = true;
				serverUserInfo = notify;
				RefreshData();
			}
			// 수신 실패
			else
			{
				ShowPopupFailConnect(result.code, delegate {
					OnPopupCancel();
				});
			}
		});
	}

	void FtpUploadUserData()
	{
		if(!AppManager.IsNetworkConnected())
		{
			ShowPopupCheckNetwork(null);
			return;
		}
		// Mission counters are updated and the user info is saved locally before sending, so the
		// upload carries those updated counts.
		UnitySingleton<AppManager>.Instance.UserMission.UpdateCount(18, 1);
		UnitySingleton<AppManager>.Instance.UserDailyMission.UpdateDailyMission3(0, 0, 0, 0, 0, 0, 0, 0, 1);
		UnitySingleton<AppManager>.Instance.UserInfoSave();
		appManager.ShowProgress = true;

		UnitySingleton<NetworkManager>.Instance.UseInfoUpload(PlatformUserID, appManager.UserInfo, delegate (ApiResult result, BaseNotify notify) {
			appManager.ShowProgress = false;
			// 업로드 성공
			if (result.IsSuccess()) {
				serverUserInfo = appManager.UserInfo;
				RefreshData();
				UnitySingleton<AppManager>.Instance.GuestCollectEvent(GUEST_COLLECT.DataSaveCount, 1);
				ShowPopupSyncMessage(null);
			}
			// 업로드 실패
			else {
				// Unlike a failed download, a failed upload leaves this popup open.
				ShowPopupFailConnect(result.code, null);
			}
		});
	}

	/// <summary>
	/// Each helper pushes an Ok popup, pops it on any message, then runs the optional callback if
	/// one was given.
	/// </summary>
	void ShowPopupCheckNetwork(System.Action onPopupClose)
	{
		UIPopupBase popup = UIPopupBase.Push(UIPopupPrefab.Ok);
		popup.PopupTitle = UnitySingleton<DataManager>.Instance.GetGameText("notice"); ;
		popup.PopupText = UnitySingleton<DataManager>.Instance.GetGameText("checkinternet");
		popup.onPopupMessage = (UIPopupBase popupBase) => {
			UIPopupBase.Pop(popupBase);
			if(onPopupClose != null)
			{
				onPopupClose();
			}
		};
	}

	void ShowPopupFailConnect(int error_code, System.Action onPopupClose)
	{
		UIPopupBase popup = UIPopupBase.Push(UIPopupPrefab.Ok);
		popup.PopupTitle = null;
		// Error code 404 would show as the "fail_connection" text followed by "(404)".
		popup.PopupText = string.Format("{0}({1})", dataManager.GetGameText("fail_connection"), error_code);
		popup.onPopupMessage = (UIPopupBase popupBase) => {
			UIPopupBase.Pop(popupBase);
			if (onPopupClose != null)
			{
				onPopupClose();
			}
		};
	}

	void ShowPopupSyncMessage(System.Action onPopupClose)
	{
		UIPopupBase popup = UIPopupBase.Push(UIPopupPrefab.Ok);
		popup.PopupTitle = null;
		popup.PopupText = dataManager.GetGameText("server_in_sync");
		popup.onPopupMessage = (UIPopupBase popupBase) => {
			UIPopupBase.Pop(popupBase);
			if (onPopupClose != null)
			{
				onPopupClose();
			}
		};
	}

	void OpenConfigPopup() {
		UIPopupBase popup = UIPopupBase.Push("ui_popup_config", true);
		popup.onPopupMessage = (UIPopupBase popupBase) => {
			UIPopupBase.Pop(popupBase);
		};
	}

	void OpenPlatformPopup(){
		
		UIPopupBase popup = UIPopupBase.Push("ui_popup_platform", true);
		popup.onPopupMessage = (UIPopupBase popupBase) => {
			UIPopupBase.Pop(popupBase);
		};
	}
}
