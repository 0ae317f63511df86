/*
 * Flies a pooled shop item icon (hint, undo or shuffle) in a straight line from startPos to endPos
 * under the top panel, scaling it from its pixel-perfect size to 80x80. Init sets the sprite and
 * starts moveProc. When the flight ends, the callback receives 1 and the item kind once, then the
 * object returns to the SHOPITEM pool.
 */
using System;
using System.Collections;
using UnityEngine;

public class FlyingShopItem : CObject
{
	private UISprite _icon;
	private Action<Int32, ITEM_KIND> _action;
	
	private ITEM_KIND _itemKind;
	private Dimension _originalDimension;
	private Dimension _dimension = new Dimension(80, 80);
	
	public override void Awake()
	{
		base.Awake();
		
		_icon = _transform.Find("icon").GetComponent<UISprite>();
		
	}
	
	public void Init(ITEM_KIND kind, Vector3 startPos, Vector3 endPos, Action<Int32, ITEM_KIND> action)
	{
		_action = action;
		
		_transform.parent = TopUI.Instance._topPanel.transform;
		_transform.localScale = Vector3.one;
		_transform.position = startPos;
		_itemKind = kind;
		
		switch (kind)
		{
			case ITEM_KIND.HINT : _icon.spriteName = "shophint"; break;
			case ITEM_KIND.UNDO : _icon.spriteName = "shopundo"; break;
			case ITEM_KIND.SHUFFLE : _icon.spriteName = "shopshuffle"; break;
		}
		
		// Resetting to the sprite's native size makes the start dimension fresh, not the 80x80
		// that moveProc leaves from an earlier flight.
		_icon.MakePixelPerfect();
		_originalDimension = new Dimension(_icon.width, _icon.height);
		
		ObjectOn();
		
		StartCoroutine(moveProc(startPos, endPos));
	}
	
	private IEnumerator moveProc(Vector3 start, Vector3 end)
	{
		float fs = 0f;
		while (fs < 1f)
		{
			// A rate of 2 per second makes the flight last about half a second.
			fs += Time.deltaTime * 2f;
			
			_transform.position = Vector3.Lerp(start, end, fs);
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
			_action(1, _itemKind);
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
		ObjectPool.Instance.ReturnObject(POOL_NAME.SHOPITEM, this);
	}
}
