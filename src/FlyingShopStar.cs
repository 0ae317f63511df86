/*
 * Flies a pooled star icon from startPos to endPos along a curve, shrinking it from its
 * pixel-perfect size to 32x32. It sits under the given parent or, when none is passed, under the
 * top panel. On arrival it calls the callback once with 1 and returns itself to the SHOPSTAR pool.
 */
using System;
using System.Collections;
using UnityEngine;

public class FlyingShopStar : CObject
{
	private UISprite _icon;
	private Action<Int32> _action;
	
	private Dimension _originalDimension;
	private Dimension _dimension = new Dimension(32, 32);
	
	public override void Awake()
	{
		base.Awake();
		
		_icon = _transform.Find("icon").GetComponent<UISprite>();
		
	}
	
	public void Init(Vector3 startPos, Vector3 endPos, Action<Int32> action, Transform parent = null)
	{
		_action = action;
		
		if (null == parent)
		{
			_transform.parent = TopUI.Instance._topPanel.transform;
		}
		else
		{
			_transform.parent = parent;
		}
		
		_transform.localScale = Vector3.one;
		_transform.position = startPos;
		
		_icon.MakePixelPerfect();
		_originalDimension = new Dimension(_icon.width, _icon.height);
		
		ObjectOn();
		
		StartCoroutine(moveProc(startPos, endPos));
	}
	
	private IEnumerator moveProc(Vector3 start, Vector3 end)
	{
		float fs = 0f;
		// Only the z of this offset is kept. x and y become the start plus a random offset, x from
		// -1.5 to 1.4 and y from -2.0 to -1.1, so the curve bends toward a point just below the
		// start.
		Vector3 mid = (end - start) * 0.3f;
		Vector3 temp = new Vector3();
		
		mid.y = start.y + UnityEngine.Random.Range(-20, -10) * 0.1f;
		mid.x = start.x + UnityEngine.Random.Range(-15, 15) * 0.1f;
		
		while (fs < 1f)
		{
			fs += Time.deltaTime * 2f;
			
			temp = Vector3.Lerp(start, mid, fs);
			_transform.position = Vector3.Lerp(temp, end, fs);
			_icon.SetDimensions(
				(Int32)Mathf.Lerp(_originalDimension.x, _dimension.x, fs),
				(Int32)Mathf.Lerp(_originalDimension.y, _dimension.y, fs)
			);
			yield return null;
		}
		
		_transform.position = end;
		_icon.SetDimensions(_dimension.x, _dimension.y);
		
		if (_action != null)
		{
			_action(1);
			_action = null;
		}
		
		ObjectOff();
	}
	
	public override void ObjectOn()
	{
		_gameobject.SetActive(true);
	}
	
	public override void ObjectOff()
	{
		ObjectPool.Instance.ReturnObject(POOL_NAME.SHOPSTAR, this);
	}
}
