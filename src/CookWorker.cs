using UnityEngine;
using System.Collections;


/// <summary>
/// 조리사 스크립트
/// </summary>
public class CookWorker : GuestBase
{
    //default 이동속도
    const float DefaultMoveSpeed = 0.1f;

    //- 진입점
    [SerializeField]
    private Vector3 enterPosition;
    public Vector3 EnterPosition { get { return enterPosition; } set { enterPosition = value; } }

    //- 퇴장점
    [SerializeField]
    private Vector3 exitPosition;
    public Vector3 ExitPosition { get { return exitPosition; } set { exitPosition = value; } }

    //- 이동속도
    [SerializeField]
    private float moveSpeed = 1f;
    private float MoveSpeed { get { return moveSpeed; } set { moveSpeed = value; } }
    /// <summary>
    /// Final speed is the serialized multiplier times 0.1, so a multiplier of 5 moves 0.5 world
    /// units per second.
    /// </summary>
    private float MoveSpeedFinal { get { return DefaultMoveSpeed * moveSpeed; } }

    //- 상태
    [SerializeField]
    private WorkerState workState = WorkerState.None;
    /// <summary>
    /// 현재 상태
    /// </summary>
    public WorkerState state 
    {
        get { return workState; }
        private set
        {
            // prevState only changes on a real transition, so setting the same state twice keeps
            // the older previous state.
            if (workState != value) 
            {
                prevState = workState;
                workState = value;
            }            
        }        
    }
    /// <summary>
    /// 이전 상태
    /// </summary>
    public WorkerState prevState { get; private set; }

    //- 상태 변경시에 불리는 이벤트
    public System.Action<CookWorker> onStateChangeEvent = null;

    //- 보여지기
    private bool visibleRender = true;
    /// <summary>
    /// 보여지기
    /// </summary>
    public bool VisibleRender 
    {
        get { return visibleRender; }
        set 
        {
            if (visibleRender == value) 
            {
                return;
            }

            visibleRender = value;
            // Toggles every part sprite of the animator; the early return above skips this loop
            // when the value is unchanged.
            for (int i = 0; i < unitAnimator.spriteList.Length; i++) 
            {
                unitAnimator.spriteList[i].enabled = visibleRender;
            }
        }
    }
    

    private Coroutine stateRoutine = null;



    //<summary>
    //최초 초기화
    //</summary>
    public override void Init() 
    {
        //최초 1회만
        if (transCache != null) 
        {
            return;
        }

        //- base init
        base.Init();

        //- 상태 지정
        state = WorkerState.None;        
    }

    /// <summary>
    /// 상태 변경
    /// </summary>    
    public void SetState(WorkerState _state)
    {
        //같은 상태 이면 return
        if (state == _state)
        {
            // Re-entering the current state returns here, so its running coroutine keeps going and
            // the change event does not fire.
            return;
        }

        //- 현재 상태 변경
        state = _state;

        //- 정지 처리
        if (stateRoutine != null)
        {
            // The old routine must stop before a new one starts, or two routines would both call
            // OnStateComplete and fight over the state.
            StopCoroutine(stateRoutine);
        }

        //- 대기 상태 Coroutine
        if (state == WorkerState.Wait)
        {
            stateRoutine = StartCoroutine(DoWaitRoutine());
        }
        //- 이동 상태 Coroutine
        else if (state == WorkerState.Move)
        {
            stateRoutine = StartCoroutine(DoMoveRoutine());
        }
        //- 인사 상태 Coroutine
        else if (state == WorkerState.Greeting)
        {
            stateRoutine = StartCoroutine(DoGreetingRoutine());
        }
        //- 이벤트 상태중 점프 Coroutine
        else if (state == WorkerState.EventJump)
        {
            stateRoutine = StartCoroutine(DoEventJumpRoutine());
        }
        //- 이벤트 상태중 인사 Coroutine
        else if (state == WorkerState.EventGreeting)
        {
            stateRoutine = StartCoroutine(DoEventGreetingRoutine());
        }
        //- Ani Idle로 전환 Coroutine
        else
        {
            // None, Exit and any other value get no routine and just fall back to the idle
            // animation.
            stateRoutine = null;
            unitAnimator.SetAniState(CookUnitAnimator.AniState.Idle);
        }

        //- 상태 변경시에 불리는 이벤트
        if (onStateChangeEvent != null) 
        {
            // Fires after the new routine has started, so listeners see the new state and
            // prevState already set.
            onStateChangeEvent(this);
        }
        
    }

    
    /// <summary>
    /// 상태 완료시 호출
    /// </summary>
    void OnStateComplete()
    {
        //- 대기 완료 -> 이동
        if (state == WorkerState.Wait)
        {
            //랜덤 이동속도 부여
            MoveSpeed = Random.Range(3, 10);

            //이동
            SetState(WorkerState.Move);
        }
        //- 이동 완료 -> 인사나 대기
        else if (state == WorkerState.Move)
        {
            //인사
            if (Random.Range(0, 2) == 0)
            {
                // Random.Range(0, 2) with ints returns 0 or 1, giving an even split between
                // greeting and waiting.
                SetState(WorkerState.Greeting);
            }
            //대기
            else
            {
                SetState(WorkerState.Wait);
            }
        }
        //- 인사 완료 시 이동
        else if (state == WorkerState.Greeting)
        {
            //랜덤 이동속도 부여
            MoveSpeed = Random.Range(3, 10);

            //이동
            SetState(WorkerState.Move);
        }
    }

    //<summary>
    //대기 상태 Coroutine
    //</summary>
    IEnumerator DoWaitRoutine()
    {
        // Waits a random 3.5 to 5 seconds in idle, then moves on to Move.
        unitAnimator.SetAniState(CookUnitAnimator.AniState.Idle);
        yield return new WaitForSeconds(Random.Range(3.5f, 5.0f));
        OnStateComplete();
    }

    //<summary>
    //이동 상태 Coroutine
    //</summary>
    IEnumerator DoMoveRoutine()
    {
        unitAnimator.SetAniState(CookUnitAnimator.AniState.Walk);

        float fs = 0f;
        // A walk ends at whichever comes first: reaching an edge, or this random 2.5 to 5 second
        // limit.
        float rand_time = Random.Range(2.5f, 5f);
        bool is_move = true;
        do
        {
            Vector3 pos = transCache.position;

            //- 방향이 오른쪽일때
            if (DirectionRight)
            {
                //이동해줌
                pos.x += Time.deltaTime * MoveSpeedFinal;
                // Clamps to the exit x and turns around, so the next walk heads back toward the
                // enter point.
                if (ExitPosition.x <= pos.x)
                {
                    is_move = false;

                    pos.x = ExitPosition.x;
                    DirectionRight = !DirectionRight;
                }
            }
            else
            {
                pos.x -= Time.deltaTime * MoveSpeedFinal;
                // Mirror of the right-hand case: clamps to the enter x and turns to face right
                // again.
                if (EnterPosition.x >= pos.x)
                {
                    is_move = false;

                    pos.x = EnterPosition.x;
                    DirectionRight = !DirectionRight;
                }
            }
            transCache.position = pos;

            fs += Time.deltaTime;
            if (rand_time < fs) 
            {
                is_move = false;            
            }

            yield return null;
        }
        while (is_move);


        //완료 처리
        OnStateComplete();
    }

    //<summary>
    //인사 상태 Coroutine
    //</summary>
    IEnumerator DoGreetingRoutine()
    {
        unitAnimator.SetAniState(CookUnitAnimator.AniState.GreetingEvent);
        // Idle is set right after the greeting event animation; what the animator does with the
        // pair is up to CookUnitAnimator.
        unitAnimator.SetAniState(CookUnitAnimator.AniState.Idle);

        yield return new WaitForSeconds(Random.Range(3.5f, 5.0f));
        OnStateComplete();
    }

    /// <summary>
    /// 이벤트 상태중 점프 Coroutine
    /// </summary>    
    IEnumerator DoEventJumpRoutine() 
    {
        unitAnimator.SetAniState(CookUnitAnimator.AniState.Jump);
        // Event states end at once without calling OnStateComplete, so the worker stays in them
        // until SetState is called again.
        yield break;
    }

    /// <summary>
    /// 이벤트 상태중 인사 Coroutine
    /// </summary>    
    IEnumerator DoEventGreetingRoutine() 
    {
        unitAnimator.SetAniState(CookUnitAnimator.AniState.Greeting);
        yield break;
    }

    public enum WorkerState
    {
        None,           //상태없음

        Wait,           //대기중
        Move,           //이동중
        Greeting,       //인사중

        EventJump,      //이벤트 점프
        EventGreeting,  //이벤트 환영

        /// <summary>
        /// Pinned to 6, the next value after EventGreeting, so the number stays fixed if entries
        /// are reordered.
        /// </summary>
        Exit = 6,       //퇴장
    }
}
