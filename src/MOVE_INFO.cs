using System;

/// <summary>
/// One move on the undo stack: where the card came from and went to, and the coins before it.
/// </summary>
[Serializable]
public class MOVE_INFO
{
    public int _myIndex;
    public int _preIndex;
    public int _resultIndex;
    public int _depth;
    public bool _parentIsBack;
    public int _gameKindThree_PreIndex;
    public int _coin;
    public CARD_STATUS _status;
    public CARD_POSITION _position;
    public CARD_LINE _lineIndex;
    public int _preResultCount;

    public MOVE_INFO()
    {
    }

    public MOVE_INFO(int myIndex, int preIndex, int resultIndex, int depth, bool parentIsBack, int gameKindThree_PreIndex, int coin,
        CARD_STATUS status, CARD_POSITION position, CARD_LINE lineIndex, int preResultCount)
    {
        _myIndex = myIndex;
        _preIndex = preIndex;
        _resultIndex = resultIndex;
        _depth = depth;
        _parentIsBack = parentIsBack;
        _gameKindThree_PreIndex = gameKindThree_PreIndex;
        _coin = coin;
        _status = status;
        _position = position;
        _lineIndex = lineIndex;
        _preResultCount = preResultCount;
    }
}
