/*
 * Plays a pooled star particle effect attached to a given transform and returns itself to the pool
 * when the particles stop. SetPosition reparents and calls ObjectOn, which activates the object
 * and starts a coroutine that waits for playback to end and then calls ObjectOff.
 */
using UnityEngine;
using System.Collections;

public class BoxOpenEffect : CObject {

	ParticleSystem _particle;

	public BoxOpenEffect() : base()
	{

	}

	public override void Awake()
	{
		base.Awake();
		_particle = _transform.Find("star").GetComponent<ParticleSystem>();
		_transform.parent = UnitySingleton<TopUI>.Instance._topPanel.transform;
		_transform.localScale = Vector3.one;
	}

	public override CObject SetPosition(Transform transform)
	{
		_transform.parent = transform;
		_transform.position = transform.position;
		_transform.localScale = Vector3.one;
		ObjectOn();
		return this;
	}
	public override void ObjectOn()
	{
		_gameobject.SetActive(true);
		StartCoroutine (ParticleProc());
	}

	IEnumerator ParticleProc()
	{
		_particle.Play ();
		// Checks once per frame, so the return to the pool happens on the first frame after the
		// particle system reports it is no longer playing.
		while (_particle.isPlaying) {
			yield return null;
		}
		ObjectOff ();
	}

	public override void ObjectOff()
	{
		// Detaching first means a pooled instance is no longer under the transform it was last
		// attached to.
		_transform.parent = null;
		UnitySingleton<ObjectPool>.Instance.ReturnObject(POOL_NAME.BOXOPEN ,this);
	}
}
