/*
 * Pooled card-select particle effect: SetPosition places it, ObjectOn plays one of six select
 * sounds, shows it and starts Wait, which plays the particle and returns the object to its pool
 * once it stops.
 */
using UnityEngine;
using System.Collections;

public class Big_CardDirEff_R : CObject
{
	ParticleSystem _particle;
	IngameUIController _ingameUIController;
	public Big_CardDirEff_R() { }

	public override void Awake()
	{
		base.Awake ();
		_ingameUIController = GameObject.Find ("UI Root/IngameUI").GetComponent<IngameUIController> ();
		_particle = _transform.Find ("CardDirectEffect_R").GetComponent<ParticleSystem> ();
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
		// The sound plays here rather than in Wait; with integer bounds it picks Card_Select_0
		// through Card_Select_0 + 5.
		UnitySingleton<SoundManager>.Instance.PlayEFT (SoundClip.Card_Select_0 + Random.Range (0, 6), 1f);
		_gameobject.SetActive (true);
		StartCoroutine (Wait ());
	}
	IEnumerator Wait()
	{
		_particle.Play ();
		while (_particle.isPlaying) {
			yield return null;
		}
		ObjectOff();
	}
	public override void ObjectOff ()
	{
		UnitySingleton<ObjectPool>.Instance.ReturnObject (POOL_NAME.BIG_CARDDIREFF_R, this);
	}
}
