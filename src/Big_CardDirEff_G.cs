/*
 * Pooled card-select particle effect: SetPosition places it, ObjectOn shows it and starts Wait,
 * which plays one of six select sounds and the particle, then returns the object to its pool once
 * the particle stops.
 */
using UnityEngine;
using System.Collections;

public class Big_CardDirEff_G : CObject
{
	ParticleSystem _particle;
	IngameUIController _ingameUIController;
	public Big_CardDirEff_G() { }

	public override void Awake()
	{
		base.Awake ();
		_ingameUIController = GameObject.Find ("UI Root/IngameUI").GetComponent<IngameUIController> ();
		_particle = _transform.Find ("CardDirectEffect_G").GetComponent<ParticleSystem> ();
	}
	public override void SetPosition (Vector3 position)
	{
		// Parenting to the UI root first means the scale of one is relative to it; unparenting
		// keeps the world transform, so the effect keeps that scale.
		_transform.parent = _ingameUIController._uiRootTr;
		_transform.localScale = Vector3.one;
		_transform.position = position;
		_transform.parent = null;

		ObjectOn ();
	}

	public override void ObjectOn ()
	{
		_gameobject.SetActive (true);
		StartCoroutine (Wait ());
	}
	IEnumerator Wait()
	{
		UnitySingleton<SoundManager>.Instance.PlayEFT (SoundClip.Card_Select_0 + Random.Range (0, 6), 1f);
		_particle.Play ();

		// Polled once per frame; the pool only gets the object back after the particle finishes.
		while (_particle.isPlaying) {
			yield return null;
		}
		ObjectOff();
	}
	public override void ObjectOff ()
	{
		UnitySingleton<ObjectPool>.Instance.ReturnObject (POOL_NAME.BIG_CARDDIREFF_G, this);
	}
}
