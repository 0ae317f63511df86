/*
 * Wraps a guest's Animator and its UI2DSprite parts. Init runs from Awake and only once; it caches
 * the transform, the animator and every sprite, inactive ones included, and faces right. Callers
 * then change animation, speed, facing, alpha and sort depth through this component.
 */
using UnityEngine;

public class CookUnitAnimator : MonoBehaviour
{
	public enum AniState
	{
		Idle = 0,
		Walk = 1,
        Jump = 2,
		Greeting = 3,
		Run = 4,
        GreetingEvent = 5,
        Dance = 6,
	}

	[HideInInspector]
	public Transform transCache;

	[HideInInspector]
	public Transform transAnimator;

	public Animator animator;

	[HideInInspector]
	public UI2DSprite[] spriteList;

	int depthOrder;
	public int DepthOrder
	{
		get { return depthOrder; }
		set
		{
			if (depthOrder == value)
			{
				return;
			}
			// Only the difference is applied to each sprite, which keeps their relative order;
			// going from 2 to 5 adds 3 to every sprite's depth.
			int addOrder = value - depthOrder;

			depthOrder = value;

			for (int ii = 0; ii < spriteList.Length; ++ii)
			{
				spriteList[ii].depth += addOrder;
			}
		}
	}

	public float Speed
	{
		get { return animator.speed; }
		set { animator.speed = value; }
	}

	[SerializeField]
	bool directionRight;
	public bool DirectionRight
	{
		get { return directionRight; }
		set
		{
			directionRight = value;
            // Facing left is a 180 degree turn about Y of the animator transform alone.
            transAnimator.rotation = (directionRight) ? Quaternion.identity : Quaternion.Euler(new Vector3(0f, 180f, 0f)) ;
		}
	}

	void Awake()
	{
		Init();
	}

	public void Init()
	{
		if (transCache != null)
			return;

		transCache = transform;

		if (animator == null)
		{
			animator = transCache.GetComponentInChildren<Animator>();
		}

		transAnimator = animator.transform;

		spriteList = GetComponentsInChildren<UI2DSprite>(true);

		DirectionRight = true;
    }

	public void SetAniState(AniState state)
	{
        // GreetingEvent fires a one-shot trigger; every other state sets the integer State
        // parameter to the enum value.
        if (state == AniState.GreetingEvent)
        {
            animator.SetTrigger("GreetingEvent");
        }
        else
        {
            animator.SetInteger("State", (int)state);
        }
	}

	public void SetAniPlay(AniState state, float normalizedTime)
	{
		// Plays, on layer 0, the animator state named exactly like the enum member.
		animator.Play(state.ToString(), 0, normalizedTime);
	}

	public void SetSpriteAlpha(float alpha)
	{
		for (int ii = 0; ii < spriteList.Length; ++ii)
		{
			spriteList[ii].alpha = alpha;
		}
	}
}
