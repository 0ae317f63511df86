using UnityEngine;
using System.Collections;

/// <summary>
/// Pooled star that flies along a curve to the star counter of the top bar, bumps it, then returns
/// itself to the COMBOSTARGROUP pool. The counter itself is updated by whoever launched the stars.
/// </summary>
public class ComboStarGroup : CObject
{
	private float _speed;

	/// <summary>
	/// Starts at position, parented to transform (a popup) so it draws above it.
	/// </summary>
	public override CObject SetPosition(Transform transform, Vector3 position)
	{
		_speed = 0.5f;
		_transform.parent = transform;
		_transform.localScale = Vector3.one;
		_transform.position = position;

		ObjectOn();

		return this;
	}

	/// <summary>
	/// Starts on transform; speed is the starting rate of the flight (0.5 takes about a second).
	/// </summary>
	public void SetPosition(Transform transform, float speed)
	{
		_speed = speed;
		_transform.parent = transform;
		_transform.localScale = Vector3.one;
		_transform.position = transform.position;

		ObjectOn();
	}

	public override void ObjectOn()
	{
		_gameobject.SetActive(true);
		StartCoroutine(FlyProc());
	}

	private IEnumerator FlyProc()
	{
		Vector3 start = _transform.position;
		Vector3 end = TopUI.Instance._comboStartPos.position;

		// The control point sits below and to either side of the start, so the stars spread out
		// before they gather at the counter.
		Vector3 mid = (end - start) * 0.3f;
		mid.y = start.y + UnityEngine.Random.Range(-20, -10) * 0.1f;
		mid.x = start.x + UnityEngine.Random.Range(-15, 15) * 0.1f;
		Vector3 temp;

		float fs = 0f;
		float speed = _speed;
		while (fs < 1f)
		{
			// The rate grows by one per second, so the flight speeds up.
			fs += Time.deltaTime * speed;
			speed += Time.deltaTime;
			temp = Vector3.Lerp(start, mid, fs);
			_transform.position = Vector3.Lerp(temp, end, fs);
			yield return null;
		}
		_transform.position = end;

		TopUI.Instance.PlayComboAni();

		ObjectOff();
	}

	public override void ObjectOff()
	{
		_transform.parent = null;
		UnitySingleton<ObjectPool>.Instance.ReturnObject(POOL_NAME.COMBOSTARGROUP, this);
	}
}
