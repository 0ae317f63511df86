/*
 * Reloads build scene 1 behind a progress indicator: Start records real time and shows progress,
 * Login clears the resource cache, reinitializes the object pool and loads the scene with
 * activation held, and Exit activates it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class LoadingScene : StateMachineBase
{

    public enum State
    {
        StartState,
        LoginState,
        ExitState,
    }

    float start_time;

    AsyncOperation async_op;

    protected override void OnAwake()
    {
        CurrentState = State.StartState;
    }

    IEnumerator StartStateEnter()
    {
        start_time = Time.realtimeSinceStartup;

        UnitySingleton<AppManager>.Instance.ShowProgress = true;
        UnitySingleton<AppManager>.Instance.SetFirstCallLobby(true);

        yield return null;

        CurrentState = State.LoginState;
        yield break;
    }

    IEnumerator LoginStateEnter()
    {
        ResourceHelper.ClearCache();
        UnitySingleton<ObjectPool>.Instance.ObjectPoolInit();

        yield return null;

        async_op = SceneHelper.LoadSceneAsync(1);
        async_op.allowSceneActivation = false;

        while (async_op.progress < 0.9f)
        {
            yield return null;
        }

        CurrentState = State.ExitState;
        yield break;
    }

    IEnumerator ExitStateEnter()
    {
        // Keeps the indicator up for at least one real second from StartState; if loading reached
        // 0.9 after 0.4 s, this waits about 0.6 s more.
        while (Time.realtimeSinceStartup - start_time < 1.0f)
            yield return null;

        UnitySingleton<AppManager>.Instance.ShowProgress = false;

        async_op.allowSceneActivation = true;
        yield break;
    }
}
