using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Class that handles ribbon's rotation animation
/// 리본의 회전 애니메이션을 처리하는 클래스
/// </summary>
public class RibbonRot : CObject
{
    /// <summary>
    /// Default position of the ribbon
    /// 리본의 기본 위치
    /// </summary>
    static Vector3[] _localPos = new Vector3[]
    {
        new Vector3(-140, 0, 0),
        new Vector3(0, 0, 0),
        new Vector3(140, 0, 0),
    };

    // Animation related variables
    // 애니메이션 관련 변수
    Animation _ani;
    System.Action _action;

    UISprite _ribbonSpr;

    public override void Awake()
    {
        base.Awake();

        _ani = _transform.GetComponent<Animation>();
        _ribbonSpr = _transform.Find("Sprite").GetComponent<UISprite>();
    }

    /// <summary>
    /// Places the ribbon at the given location, plays its animation, then executes a custom action.
    /// 리본을 지정 위치에 배치하고 애니메이션을 재생한 다음 사용자 지정 동작을 실행합니다.
    /// </summary>
    /// <param name="parent">Parent transform</param>
    /// <param name="level">Decides ribbon's default position (value should be 0 ~ 2)</param>
    /// <param name="act">Custom action invoked when the animation ends</param>
    public void RibbonOnRot(Transform parent, int level, System.Action act)
    {
        // Disable sprite until the animation starts
        // 애니메이션 시작 전까지 스프라이트를 사용하지 않도록 설정
        _ribbonSpr.enabled = false;

        // Set the ribbon to the appropriate location and size
        // 리본을 해당 위치 및 사이즈로 설정
        _transform.parent = parent;
        // level 0, 1 and 2 map to x = -140, 0 and 140. Any other value throws an
        // IndexOutOfRangeException.
        _transform.localPosition = _localPos[level];
        // Assigning parent keeps world scale, so the local scale is reset afterwards.
        _transform.localScale = Vector3.one;

        // Invoked after the animation, so it must not be null.
        _action = act;

        // Object On
        // 오브젝트 열기
        ObjectOn();
    }

    public override void ObjectOn()
    {
        _gameobject.SetActive(true);
        // If the object is deactivated before the coroutine ends, the action and the pool return
        // never happen.
        StartCoroutine(PlayAniProc());
    }

    /// <summary>
    /// Processing animation playback
    /// 애니메이션 재생 처리
    /// </summary>
    IEnumerator PlayAniProc()
    {
        // Wait 0.7 seconds
        // 0.7초 대기
        yield return new WaitForSeconds(0.7f);

        // Play animation
        // 애니메이션 재생
        _ani.Play();
        // The sprite stays hidden through the 0.7 s delay and appears only as the animation
        // starts.
        _ribbonSpr.enabled = true;

        // Wait for Animtion to finish
        // 애니메이션 완료 대기
        while (_ani.isPlaying)
        {
            yield return null;
        }

        // SFX : when the ribbon has fully expanded
        // 효과음 : 리본이 다 펼쳐졌을 때
        UnitySingleton<SoundManager>.Instance.PlayEFT(SoundClip.BANG, 1f);

        // Execute Custom Auto Event
        // 사용자 정의 동작 이벤트 실행
        _action.Invoke();

        // Calls ObjectOff after execution completes
        // 실행이 완료 된 후 ObjectOff 호출
        ObjectOff();
    }

    public override void ObjectOff()
    {
        // Detached first so the pooled instance does not stay under, or get destroyed with, the
        // old parent.
        _transform.parent = null;
        UnitySingleton<ObjectPool>.Instance.ReturnObject(POOL_NAME.RIBBONROT, this);
    }
}
