/*
 * Pooled card-select particle effect: SetPosition places it, ObjectOn shows it and starts Wait,
 * which plays the particle and one of six select sounds, then returns the object to its pool once
 * the particle stops.
 */
using UnityEngine;
using System.Collections;

public class Big_CardDirEff_B : CObject
{
	ParticleSystem _particle;
	IngameUIController _ingameUIController;
	public Big_CardDirEff_B() { }

	public override void Awake()
	{
		base.Awake ();
		_ingameUIController = GameObject.Find ("UI Root/IngameUI").GetComponent<IngameUIController> ();
		_particle = _transform.Find ("CardDirectEffect_B").GetComponent<ParticleSystem> ();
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
		_particle.Play ();
		// Random.Range with ints excludes the upper bound, so clips Card_Select_0 through
		// Card_Select_0 + 5 are picked.
		UnitySingleton<SoundManager>.Instance.PlayEFT (SoundClip.Card_Select_0 + Random.Range (0, 6), 1f);
		while (_particle.isPlaying) {
			yield return null;
		}
		ObjectOff();
	}
	public override void ObjectOff ()
	{
		UnitySingleton<ObjectPool>.Instance.ReturnObject (POOL_NAME.BIG_CARDDIREFF_B, this);
	}
}
