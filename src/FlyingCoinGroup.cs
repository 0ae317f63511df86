/*
 * Flies a pooled coin sprite from a source transform along a curve to the top UI's coin icon, or
 * to a given world position, shrinking it from _start to _end size on the way. Each placement
 * method sets the speed, the target and an optional reward count, then ObjectOn starts
 * CoinFlyProc. CoinFlyProc moves the coin, may grant _count stars and save, triggers the top UI
 * coin animation, and returns the instance to the pool through ObjectOff. _isMove stays true from
 * placement until the flight ends.
 */
using UnityEngine;
using System.Collections;

public class FlyingCoinGroup : CObject
{
	private UISprite _sprite;
	public Dimension _start = new Dimension(80, 80);
	public Dimension _end = new Dimension(32, 32);
	/// <summary>
	/// Stars granted when the flight ends; only SetPositionWithCount sets it.
	/// </summary>
	private int _count;
	
	public bool _isMove { get; private set; }
	
	private Vector3 _descPos;
	private bool _existDescPos;
	
	private float _speed;
	
	private bool _playCoinSound = true;
	public bool PlayCoinSound
	{
		get { return _playCoinSound; }
		set { _playCoinSound = value; }
	}
	
	public override void Awake()
	{
		base.Awake();
		_sprite = _transform.Find("Sprite").GetComponent<UISprite>();
	}
	
	public override CObject SetPosition(Transform transform)
	{
		_speed = 0.5f;
		_isMove = true;
		// Parenting to the source first means the unit local scale yields the source's scale.
		// Reassigning the parent afterwards keeps that world transform, now under the top panel.
		_transform.parent = transform;
		_transform.localScale = Vector3.one;
		_transform.position = transform.position;
		_transform.parent = TopUI.Instance._topPanel.transform;
		_existDescPos = false;
		
		ObjectOn();
		
		return this;
	}
	
	public void SetPosition(Transform transform, float speed = 0.5f)
	{
		_speed = speed;
		_isMove = true;
		_transform.parent = transform;
		_transform.localScale = Vector3.one;
		_transform.position = transform.position;
		_transform.parent = TopUI.Instance._topPanel.transform;
		_existDescPos = false;
		
		ObjectOn();
	}
	
	public override CObject SetPosition(Transform transform, Vector3 position)
	{
		_speed = 0.5f;
		_isMove = true;
		_transform.parent = transform;
		_transform.localScale = Vector3.one;
		_transform.position = position;
		_transform.parent = TopUI.Instance._topPanel.transform;
		_existDescPos = false;
		
		ObjectOn();
		
		return this;
	}
	
	public void FlyingCoin(Transform transform, Vector3 descPos)
	{
		_speed = 0.5f;
		_isMove = true;
		_transform.parent = transform;
		_transform.localScale = Vector3.one;
		_transform.position = transform.position;
		_transform.parent = TopUI.Instance._topPanel.transform;
		_descPos = descPos;
		_existDescPos = true;
		
		ObjectOn();
	}
	
	public void SetPositionWithCount(Transform transform, int count)
	{
		_speed = 0.5f;
		_isMove = true;
		_count = count;
		_transform.parent = transform;
		_transform.localScale = Vector3.one;
		_transform.position = transform.position;
		_transform.parent = TopUI.Instance._topPanel.transform;
		_existDescPos = false;
		
		ObjectOn();
	}
	
	public override void ObjectOn()
	{
		_sprite.spriteName = AppManager.GetCoinSprNames(COIN_SPR_KIND.INGAME);
		_sprite.SetDimensions(_start.x, _start.y);
		_gameobject.SetActive(true);
		StartCoroutine("CoinFlyProc");
	}
	
	private IEnumerator CoinFlyProc()
	{
		if (_playCoinSound)
		{
			SoundManager.Instance.PlayEFT(SoundClip.COIN_UP, 0.7f);
		}
		
		float fs = 0f;
		
		Vector3 start = _transform.position;
		Vector3 end = Vector3.zero;
		
		if (!_existDescPos)
		{
			end = TopUI.Instance._coinIconPos.position;
		}
		else
		{
			end = _descPos;
		}
		
		// Only the z of this 30% offset survives. Below, x and y are replaced by a small random
		// offset from the start: Range(-20,-10) yields -20..-11, so y drops 1.1 to 2.0 units.
		Vector3 mid = (end - start) * 0.3f;
		Vector3 temp = new Vector3();
		
		mid.y = start.y + UnityEngine.Random.Range(-20, -10) * 0.1f;
		mid.x = start.x + UnityEngine.Random.Range(-5, 15) * 0.1f;
		
		float speed = _speed;
		while (fs < 1f)
		{
			// The nested Lerp gives (1-fs)²·start + fs(1-fs)·mid + fs·end, bending the path toward
			// mid. Speed grows by one per second, so from 0.5 fs reaches 1 after about one second.
			// Lerp clamps fs above 1, so the last frame lands on end.
			fs += Time.smoothDeltaTime * speed;
			speed += Time.deltaTime;
			temp = Vector3.Lerp(start, mid, fs);
			_transform.position = Vector3.Lerp(temp, end, fs);
			
			_sprite.SetDimensions(
				(int)Mathf.Lerp(_start.x, _end.x, fs),
				(int)Mathf.Lerp(_start.y, _end.y, fs)
			);
			yield return null;
		}
		_isMove = false;
		
		// _count is cleared once granted, so a reused pooled instance grants nothing unless
		// SetPositionWithCount is called again.
		if (_count > 0)
		{
			int count = _count;
			_count = 0;
			AppManager.Instance.SetStarAdd(count, true);
			AppManager.Instance.UserInfoSave();
		}
		TopUI.Instance.PlayCoinAni(true);
		
		ObjectOff();
	}
	
	public override void ObjectOff()
	{
		_existDescPos = false;
		
		ObjectPool.Instance.ReturnObject(POOL_NAME.FLYINGCOINGROUP, this);
	}
}
