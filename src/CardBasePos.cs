/*
 * Tracks one board slot: the card placed on it, a counter of cards stacked there, and the slot's
 * 2D collider. The collider stays enabled only while the counter is zero or below. Init clears the
 * counter and the card but leaves the collider as it is.
 */
using UnityEngine;

public class CardBasePos : MonoBehaviour
{
	public Transform _transform { get; private set; }
	public bool _isActive { get; private set; }
	public CCard _childCard { get; private set; }
	public int _cardIndex { get; private set; }
	public int _index { get; private set; }

	public bool GetColliderEnable { get { return _collider.enabled; } }

	[SerializeField]
	private Collider2D _collider;

	public CARD_LINE _cardLine;
	public INDEX_KIND _indexKind;

	private void Awake()
	{
		_transform = transform;
		// Overwrites any collider assigned in the inspector with the one on this object.
		_collider = _transform.GetComponent<Collider2D>();
		_index = _indexKind.ToInt32();
	}

	public void SetChildCard ( CCard card )
	{
		_childCard = card;
	}

	public void RemoveChild ()
	{
		_childCard = null;
	}

	public int SetResultCard ( bool isPlus )
	{
		if ( isPlus )
		{
			++_cardIndex;
		}
		else
		{
			--_cardIndex;
		}

		// For example, a counter of 0 with isPlus true becomes 1, disabling the collider and
		// returning 1; a later false call brings it back to 0 and re-enables it.
		if ( _cardIndex > 0 )
		{
			_collider.enabled = false;
		}
		else
		{
			_collider.enabled = true;
		}
		return _cardIndex;
	}

	public void Init ()
	{
		_cardIndex = 0;
		_childCard = null;
	}

	public void SwitchCollider ( bool value )
	{
		// The flag is stored even when the collider already matches and the method returns early.
		_isActive = value;
		if ( _collider.enabled == value )
		{
			return;
		}
		_collider.enabled = value;
	}

}
