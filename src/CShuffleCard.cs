/*
 * Animates one pooled card back during a shuffle. SetShuffleCard skins and places the card, and
 * StartMove springs it from start to end, or with isTopOnly from end back to start and then to
 * end. It then calls the callback with true and returns the card to the pool.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary> 셔플 카드 </summary>
public class CShuffleCard : CObject
{
	public UISprite _back;

	Vector3 _start;
	Vector3 _end;
	Action<bool> _action;

    AudioSource _audioSource;
    public override void Awake()
    {
        base.Awake();
        _audioSource = _transform.GetComponent<AudioSource>();
    }
    bool _istopOnly;
	public override void SetShuffleCard(Vector3 start, Vector3 end, int currentCardId, string backSprName, Action<bool> action, int depth, bool isTopOnly = false)
	{
        _istopOnly = isTopOnly;
        // Reparents under the CardManager before setting the world position, so the card starts
        // exactly at start whatever the parent's transform.
        _transform.parent = UnitySingleton<CardManager>.Instance._transform;
		_transform.position = start;
		_transform.localScale = Vector3.one;
		_start = start;
		_end = end;
		_back.atlas = ResourceHelper.LoadResource<UIAtlas>(string.Format("Cards/{0}", currentCardId));
		_back.spriteName = backSprName;
		_back.depth = depth;
		_action = action;
		ObjectOn();
	}

	public override void ObjectOn()
	{
		_gameobject.SetActive(true);
		StartCoroutine("StartMove");		
	}

	System.Collections.IEnumerator StartMove()
	{
		UnitySingleton<SoundManager>.Instance.PlayEFT(SoundClip.CARD_OVER);
		float fs = 0f;
        // The normal path takes about two thirds of a second (step times 1.5); the top-only path
        // runs two legs of about a third of a second each.
        if (_istopOnly == false)
        {
            while (fs < 1f)
            {
                fs += Time.smoothDeltaTime * 1.5f;
                _transform.position = NGUIMath.SpringLerp(_start, _end, 5f, fs);
                yield return null;
            }
        }
        else
        {
            while (fs < 1f)
            {
                fs += Time.smoothDeltaTime * 3f;
                _transform.position = NGUIMath.SpringLerp(_end, _start, 5f, fs);
                yield return null;
            }
            // Snaps to start so the second leg begins exactly there.
            _transform.position = _start;

            fs = 0f;
            while (fs < 1f)
            {
                fs += Time.smoothDeltaTime * 3f;
                _transform.position = NGUIMath.SpringLerp(_start, _end, 5f, fs);
                yield return null;
            }            
        }

		// The callback runs before the card is returned to the pool.
		_action(true);
		ObjectOff();
	}

    public override void ObjectOff()
	{
		UnitySingleton<ObjectPool>.Instance.ReturnObject(POOL_NAME.SHUFFLECARD, this);
	}
}
