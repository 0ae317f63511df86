using UnityEngine;

/// <summary>
/// Pooled "O" stamp laid on a correct card of the match game. It stays until the card goes back to
/// its pool; the card then calls ObjectOff, which returns the stamp to the MATCHCARD_O pool.
/// </summary>
public class CardSuccess_O : CObject
{
	private Animation _ani;

	public override void Awake()
	{
		base.Awake();
		_ani = _gameobject.GetComponent<Animation>();
	}

	/// <summary>
	/// Placed on the card, beside it in the hierarchy, with the card's scale.
	/// </summary>
	public override CObject SetPosition(Transform transform, Vector3 scale)
	{
		_transform.parent = transform.parent;
		_transform.localScale = scale;
		_transform.position = transform.position;

		ObjectOn();

		return this;
	}

	public override void ObjectOn()
	{
		_gameobject.SetActive(true);
		_ani.Play();
	}

	public override void ObjectOff()
	{
		if (_ani.isPlaying)
			_ani.Stop();

		_transform.parent = null;
		UnitySingleton<ObjectPool>.Instance.ReturnObject(POOL_NAME.MATCHCARD_O, this);
	}
}
