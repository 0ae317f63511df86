/*
 * Plays a one-shot particle effect at a world position and returns itself to the object pool once
 * the particles stop. SetPosition starts the effect through ObjectOn. Awake needs the scene object
 * "UI Root/IngameUI" and a child particle system of the named kind.
 */
using System.Collections;
using UnityEngine;

public class CardDirEff_B : CObject
{
	private ParticleSystem _particle;
	private IngameUIController _ingameUIController;

	public override void Awake()
	{
		base.Awake();

		_ingameUIController = GameObject.Find( "UI Root/IngameUI" ).GetComponent<IngameUIController>();
		_particle = _transform.Find( "CardDirectEffect_B" ).GetComponent<ParticleSystem>();
	}

	public override void SetPosition( Vector3 position )
	{
		_transform.parent = _ingameUIController._uiRootTr;
		_transform.localScale = Vector3.one;
		_transform.position = position;

		// Assigning the parent keeps the world transform, so the effect keeps the UI root's world
		// scale and position after detaching.
		_transform.parent = null;

		ObjectOn();
	}

	public override void ObjectOn()
	{
		_gameobject.SetActive( true );
		StartCoroutine( Wait() );
	}

	IEnumerator Wait()
	{
		_particle.Play();
		// Polls once per frame until the particles finish.
		while ( _particle.isPlaying )
		{
			yield return null;
		}
		ObjectOff();
	}

	public override void ObjectOff()
	{
		UnitySingleton<ObjectPool>.Instance.ReturnObject( POOL_NAME.CARDDIREFF_B, this );
	}
}
