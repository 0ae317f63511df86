/*
 * Drives the title scene through the State values, each with a matching Enter coroutine that ends
 * by assigning the next CurrentState. Start waits for game data, Init starts the service managers
 * and begins loading build scene 1 with activation held back, Login waits for remote config and
 * may block on an update popup, and Exit lets the held scene activate. The AsyncOperation created
 * in Init is only finished in Exit, so Exit must follow Init.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// 웰컴씬 담당. 
/// 1. 필수 매니저 생성 2. 자동 업데이트 3. 게임 시작 버튼.
/// </summary>

public class IntroScene : StateMachineBase
{
    protected UIPanel root_panel;
    protected Transform root_trans;

    Animation _splashAni;
    GameObject _allTexture;

    AppManager appManager;
    DataManager dataManager;

    /// <summary>
    /// Set only by OnCompleteConfigData; CheckAppUpdateRoutine polls it to end its wait early.
    /// </summary>
    bool is_version_check;
    bool is_app_update;

    /// <summary>
    /// Created in InitStateEnter and consumed in ExitStateEnter; it stays null until Init has run.
    /// </summary>
    AsyncOperation _op;
    GameObject editor_mode;

    public enum State
    {
        StartState, //Respone Datas
        InitState, //Respone Datas
        LoginState,
        ExitState,
    }

    protected override void OnAwake()
    {
        appManager = UnitySingleton<AppManager>.Instance;
        dataManager = UnitySingleton<DataManager>.Instance;

        UnitySingleton<NetworkManager>.Instance.LogMessageFlush();

        UnitySingleton<SocialManager>.Instance.InitSocialManager();

        appManager.UserInfo.mainMission.SyncMainMission();

        root_panel = NGUITools.CreateUI(false, (int)LAYER_ORDER.BACKGROUND);
        root_trans = root_panel.transform;

        _splashAni = root_trans.Find("ui_title/title").GetComponent<Animation>();
        _allTexture = root_trans.Find("ui_title/All").gameObject;

        _allTexture.SetActive(false);

        CurrentState = State.StartState;
    }

    /// <summary>
    /// Moves to ExitState only from LoginState, so a call in any other state does nothing.
    /// </summary>
    void OnClickPlayButton()
    {
        if (CurrentState.Equals(State.LoginState))
        {
            CurrentState = State.ExitState;
        }
    }

    /// <summary>
    /// Checks IsLoadedData once per frame; the do-while yields at least one frame even when data is
    /// already loaded.
    /// </summary>
    IEnumerator StartStateEnter()
    {
        do
        {
            yield return null;
        }
        while (!UnitySingleton<DataManager>.Instance.IsLoadedData);
        CurrentState = State.InitState;
        yield break;
    }

    IEnumerator InitStateEnter()
    {
        UnitySingleton<AppsFlyerManager>.Instance.AppFlyerInit();
        UnitySingleton<FirebaseMessageManager>.Instance.FirebaseMessageInit();

        UnitySingleton<FirebaseDatabaseManager>.Instance.onCompleteConfigData = OnCompleteConfigData;
        UnitySingleton<FirebaseDatabaseManager>.Instance.FirebaseDataInit();
        UnitySingleton<FirebaseDatabaseManager>.Instance.GetConfigData();

        UnitySingleton<FireBaseAnalyticsManager>.Instance.FirebaseAnalyticsInit();
        UnitySingleton<FacebookManager>.Instance.FacebookManagerInit();

        UnitySingleton<LocalNotiManager>.Instance.LocalNotiInit();
        UnitySingleton<ObjectPool>.Instance.ObjectPoolInit();

        UnitySingleton<AdsManager>.Instance.AdsManagerInit();

        // With allowSceneActivation false the load stops at progress 0.9 and the scene does not
        // switch until ExitStateEnter sets it back to true; the two-second wait below runs
        // regardless of load progress.
        _op = SceneHelper.LoadSceneAsync(1);
        _op.allowSceneActivation = false;

        yield return new WaitForSeconds(2.0f);
        CurrentState = State.LoginState;
        yield break;
    }

    IEnumerator LoginStateEnter()
    {
        yield return CheckAppUpdateRoutine();

        OnClickPlayButton();

        yield break;
    }

    IEnumerator ExitStateEnter()
    {
        while (_op.progress < 0.9f)
        {
            yield return null;
        }

        yield return null;
        _op.allowSceneActivation = true;
        yield break;
    }

    void OnCompleteConfigData()
    {
        is_version_check = true;
    }

    /// <summary>
    /// Accumulates frame time until config arrives or more than 15 seconds pass; at 60 frames per
    /// second the timeout is about 900 frames.
    /// </summary>
    IEnumerator CheckAppUpdateRoutine()
    {

        float fs = 0f;

        while (true)
        {
            fs += Time.deltaTime;

            if (is_version_check || fs > 15f)
                break;

            yield return null;
        }

        FirebaseDatabaseManager firebaseDbManager = UnitySingleton<FirebaseDatabaseManager>.Instance;



        // Detaches the handler so a late config response no longer reaches this scene.
        firebaseDbManager.onCompleteConfigData = null;

        // An update is offered only when the config fetch succeeded and IsAppUpdateCheck, given
        // the build's hard-coded version string and the remote AppVersion, returns true; after a
        // timeout with no data this is skipped.
        if (firebaseDbManager._successGetFirebaseData && AppManager.IsAppUpdateCheck("1.2.6", firebaseDbManager.AppVersion))
        {
            is_app_update = true;
        }

        if (is_app_update)
        {
            UIPopupBase popup = UIPopupBase.Push("ui_popup_appupdate");
            popup.onPopupMessage = (popupBase) =>
            {
                UIPopupBase.Pop(popupBase);
            };

            // Waits until the whole popup stack is empty, so any other open popup also keeps the
            // scene here.
            while (UIPopupBase.PopupCount > 0)
                yield return null;


        }
    }
}
