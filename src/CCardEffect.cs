using UnityEngine;
using System.Collections;

/// <summary>
/// Pooled sparkle played where a card lands on a foundation (and on a bought menu), then returned
/// to the CARDEFFECT pool.
/// </summary>
public class CCardEffect : CObject
{
	// The sparkle lasts half a second.
	private const float _playTime = 0.5f;

	private ParticleSystem _particle;

	public override void Awake()
	{
		base.Awake();
		_particle = _transform.Find("Effect").GetComponent<ParticleSystem>();
	}

	/// <summary>
	/// Placed at the target but parented beside it, so the sparkle stays where the card landed
	/// and is not switched off with the card.
	/// </summary>
	public override CObject SetPosition(Transform transform)
	{
		_transform.parent = transform.parent;
		_transform.localScale = Vector3.one;
		_transform.position = transform.position;

		ObjectOn();

		return this;
	}

	public override void ObjectOn()
	{
		_gameobject.SetActive(true);
		StartCoroutine(PlayProc());
	}

	private IEnumerator PlayProc()
	{
		_particle.Play();

		float fs = 0f;
		while (fs < _playTime)
		{
			fs += Time.deltaTime;
			yield return null;
		}

		ObjectOff();
	}

	public override void ObjectOff()
	{
		_particle.Stop();
		_transform.parent = null;
		UnitySingleton<ObjectPool>.Instance.ReturnObject(POOL_NAME.CARDEFFECT, this);
	}
}
