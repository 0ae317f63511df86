/*
 * Animates a pair of cards as the two wings of a pooled butterfly. SetPosition places the object
 * under the card manager, borrows the two card transforms as children of its Left and Right wings
 * and remembers their old parents. ObjectOn starts a coroutine that slides the cards to their wing
 * offsets over about a second, then plays the animation and sets _isReady. ObjectOff stops
 * everything, gives the cards back to their old parents and returns to the pool.
 */
using UnityEngine;
using System.Collections;

public class CButterFly : CObject {

	Transform _leftCard;
	Transform _rightCard;
	Transform _leftParent;
	Transform _rightParent;

	Transform _left;
	Transform _right;

	Animation _ani;

	public bool _isReady;

	IEnumerator _lerpPosProc;

	public CButterFly() : base()
	{

	}

	public override void Awake()
	{		
		base.Awake();
		_ani = _transform.GetComponent<Animation>();
		_left = _transform.Find("yRot/Left");
		_right = _transform.Find("yRot/Right");
	}

	/// <summary>
	/// Returns a random angle without applying it; Random.Range with ints excludes the maximum, so
	/// the result is -180.0 to 179.9 in 0.1 steps.
	/// </summary>
	public override float SetPosition(Vector3 position, Transform left, Transform right)
	{
		_isReady = false;
		_transform.parent = UnitySingleton<CardManager>.Instance._transform;
		_transform.localScale = Vector3.one;
		_transform.position = position;

		_leftCard = left;
		_rightCard = right;

		// Saved so ObjectOff can hand the cards back to where they came from.
		_leftParent = _leftCard.parent;
		_rightParent = _rightCard.parent;
		_leftCard.parent = _left;
		_rightCard.parent = _right;

		_leftCard.localRotation = Quaternion.identity;
		_leftCard.localScale = Vector3.one;
		_rightCard.localPosition = new Vector3(50,0,0);
		_rightCard.localScale = Vector3.one;
		_rightCard.localRotation = Quaternion.identity;

		float returnZrot = Random.Range(-1800,1800)*0.1f;
		_transform.localRotation = Quaternion.identity;

		ObjectOn();

		return returnZrot;
	}



	IEnumerator LerpPos()
	{
		Vector3 leftStart = _leftCard.localPosition;
		Vector3 rightStart = _rightCard.localPosition;

		Vector3 leftEnd = new Vector3(-50,0,0);
		Vector3 rightEnd = new Vector3(50,0,0);

		// fs grows by frame time, so the slide lasts about one second; Lerp clamps a final fs
		// above 1.
		float fs = 0;
		while (fs < 1)
		{
			fs += Time.deltaTime;
			_leftCard.localPosition = Vector3.Lerp(leftStart, leftEnd, fs);
			_rightCard.localPosition = Vector3.Lerp(rightStart, rightEnd, fs);
			yield return null;
		}
		// Snaps to the exact end positions in case the last step landed between frames.
		_leftCard.localPosition = new Vector3(-50,0,0);
		_rightCard.localPosition = new Vector3(50,0,0);
		_ani.Play();
		_isReady = true;
		_lerpPosProc = null;
	}

	public override void ObjectOn()
	{		
		_gameobject.SetActive (true);
		_lerpPosProc = LerpPos();
		StartCoroutine (_lerpPosProc);
	}

	public override void ObjectOff()
	{
		_ani.Stop();
		_leftCard.parent = _leftParent;
		_rightCard.parent = _rightParent;
		// Stopping the slide when the object is turned off early keeps it from moving the cards
		// after they are handed back.
		if (_lerpPosProc != null) {
			StopCoroutine (_lerpPosProc);
			_lerpPosProc = null;
		}
		UnitySingleton<ObjectPool>.Instance.ReturnObject(POOL_NAME.BUTTERFLY, this);
	}
}
