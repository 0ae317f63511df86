/*
 * Plays a two-stage star animation for the combo display. After SetPosition places the star at a
 * source transform, MoveProc grows it to 98x92 while moving it to the world origin. It then shows
 * the background, plays the animation, spawns a star effect and pauses 0.4 seconds. Next it flies
 * along a curve to the top UI's combo position while shrinking back to 32x32. At the end it starts
 * the combo animation, clears _isMove and returns to the pool.
 */
using UnityEngine;
using System;
using System.Collections;

public class FlyingStar : CObject
{
	private UISprite _starSpr;
	private UISprite _bg;
	private Animation _starAni;
	
	private static Dimension _startDimension = new Dimension(98, 92);
	private static Dimension _endDimension = new Dimension(32, 32);
	
	public bool _isMove { get; private set; }
	
	public override void Awake()
	{
		base.Awake();
		_starSpr = _transform.Find("Star").GetComponent<UISprite>();
		_starAni = _starSpr.GetComponent<Animation>();
		_bg = _transform.Find("Bg").GetComponent<UISprite>();
	}
	
	public override CObject SetPosition(Transform transform)
	{
		_isMove = true;
		_transform.parent = transform;
		_transform.localScale = Vector3.one;
		_transform.position = transform.position;
		_transform.parent = TopUI.Instance._topPanel.transform;
		_starSpr.SetDimensions(_endDimension.x, _endDimension.y);
		_bg.enabled = false;

		ObjectOn();

		return this;
	}
	
	public override void ObjectOn()
	{
		_gameobject.SetActive(true);
		
		StartCoroutine(MoveProc());
	}

	private IEnumerator MoveProc()
	{
		Vector3 start = _transform.position;
		Vector3 end = Vector3.zero;
		
		// The first stage runs from _endDimension (32x32) up to _startDimension (98x92); the
		// second stage below swaps them back.
		int startX = _endDimension.x;
		int endX = _startDimension.x;
		int startY = _endDimension.y;
		int endY = _startDimension.y;
		
		float fs = 0f;
		
		while (fs < 1f)
		{
			// At 5 per second this stage lasts about 0.2 seconds.
			fs += Time.smoothDeltaTime * 5f;
			_transform.position = Vector3.Lerp(start, end, fs);
			_starSpr.SetDimensions(
				(Int32)Mathf.Lerp(startX, endX, fs),
				(Int32)Mathf.Lerp(startY, endY, fs)
			);
			
			yield return null;
		}
		_starSpr.SetDimensions(endX, endY);
		_transform.position = end;
		
		start = end;
		end = TopUI.Instance._comboStartPos.position;
		_bg.enabled = true;
		_starAni.Play();
		ObjectPool.Instance.GetObject(POOL_NAME.STAREFFECT).SetPosition(_transform);

		fs = 0f;
		while (fs < 0.4f)
		{
			fs += Time.deltaTime;
			yield return null;
		}
		
		startX = _startDimension.x;
		endX = _endDimension.x;
		startY = _startDimension.y;
		endY = _endDimension.y;

		Vector3 mid = new Vector3(-0.4f, 0.8f, 1f);
		Vector3 temp = Vector3.zero;
		_bg.enabled = false;
		
		fs = 0f;
		float speed = 0.6f;
		while (fs < 1f)
		{
			// Speed starts at 0.6 and rises 4.5 per second, so fs ≈ 0.6t + 2.25t², reaching 1
			// after about 0.55 seconds.
			fs += Time.smoothDeltaTime * speed;
			speed += Time.deltaTime * 4.5f;

			temp = Vector3.Lerp(start, mid, fs);
			_transform.position = Vector3.Lerp(temp, end, fs);
			_starSpr.SetDimensions(
				(Int32)Mathf.Lerp(startX, endX, fs),
				(Int32)Mathf.Lerp(startY, endY, fs)
				);
			
			yield return null;
		}
		_starSpr.SetDimensions(endX, endY);
		
		TopUI.Instance.PlayComboAni();
		_isMove = false;
		ObjectOff();
	}

	public override void ObjectOff()
	{
		ObjectPool.Instance.ReturnObject(POOL_NAME.FLYINGSTAR, this);
	}
}
