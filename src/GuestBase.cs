using UnityEngine;

/// <summary>
/// GuestBase의 Monobehaviour
/// </summary>
public class GuestBase : MonoBehaviour
{

    //getter
    public Transform transCache { get; private set; }
    //unit_center Transform
    public Transform unitCenter { get; private set; }
    //애니메이터
    public CookUnitAnimator unitAnimator;

    //GuestData 
    public ExportCookGuest cookGuestData { get; set; }

    public int GuestID 
    {
        get 
        {
            // With no guest data the ID is 0.
            return cookGuestData == null ? 0 : cookGuestData.id;
        }
    }
    

    //방향
    public bool DirectionRight 
    {
        get 
        {
            // Direction and depth are held by the animator, so unitAnimator must be set by Init
            // before these are used.
            return unitAnimator.DirectionRight;
        }
        set 
        {
            unitAnimator.DirectionRight = value;
        }
    }
    
    //캐릭터 파츠 그리는 depth 값
    public virtual int OrderDepth 
    {
        get 
        {
            return unitAnimator.DepthOrder;
        }
        set 
        {
            unitAnimator.DepthOrder = value;
        }
    }
    

    //<summary>
    //Monobehaviour 시작시
    //</summary>
    void Awake()
    {
        //- 스크립트 초기화
        Init();
    }

    //<summary>
    //초기화
    //</summary>
    public virtual void Init()
    {
        // A non-null transCache marks Init as done, so calling it from both Awake and a subclass
        // runs the setup only once.
        if (transCache != null)
        {
            return;
        }
        transCache = transform;
        // The child named "center" may be missing; unitCenter is then null and the animator goes
        // on the root.
        unitCenter = transCache.Find("center");

        //- component check
        unitAnimator = transCache.GetComponentInChildren<CookUnitAnimator>();
        
        //Animator 해당 오브젝트에 없으면 직접 추가
        if (unitAnimator == null) 
        {
            //그래도 없으면
            if (unitCenter != null) 
            {
                // With no animator in the children, one is added on the center child if there is
                // one, otherwise on the root.
                unitAnimator = unitCenter.gameObject.AddComponent<CookUnitAnimator>();
            }
            else 
            {
                unitAnimator = transCache.gameObject.AddComponent<CookUnitAnimator>();
            }
        }
        //- component 초기화
        unitAnimator.Init();
    }

    //<summary>
    //속도조절
    //</summary>
    public virtual void SetSpeed(float speed)
    {
        unitAnimator.Speed = speed;
    }

    //<summary>
    //Ani 변경
    //</summary>
    public void SetAniState(CookUnitAnimator.AniState state)
    {
        unitAnimator.SetAniState(state);
    }

    //<summary>
    //스프라이트 투명도 조절
    //</summary>
    public void SetAlpha(float alpha)
    {
        unitAnimator.SetSpriteAlpha(alpha);
    }

    //<summary>
    //현재 StateName과 일치하면 현재 State의 PlayTime 지정
    //</summary>
    public void SetAniPlay(CookUnitAnimator.AniState state, float normalizedTime)
    {
        unitAnimator.SetAniPlay(state, normalizedTime);
    }
    
}
