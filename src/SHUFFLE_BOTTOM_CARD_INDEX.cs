using UnityEngine;

/// <summary>
/// A card's face and where it lay before a shuffle, handed to the card that takes its place.
/// </summary>
public class SHUFFLE_BOTTOM_CARD_INDEX
{
    public int _cardNum;
    public POOL_NAME _poolName;
    public Color _color;
    public float _x;
    public float _y;

    public SHUFFLE_BOTTOM_CARD_INDEX()
    {
    }

    public SHUFFLE_BOTTOM_CARD_INDEX(CCard card)
    {
        _cardNum = card._cardNum;
        _poolName = card._poolName;
        _color = card._numSprStartColor;
        Vector3 pos = card._transform.position;
        _x = pos.x;
        _y = pos.y;
    }
}
