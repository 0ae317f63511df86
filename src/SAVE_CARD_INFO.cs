using System;

/// <summary>
/// One card of a saved game. A value type: GameSaveData reuses one instance and adds copies.
/// </summary>
[Serializable]
public struct SAVE_CARD_INFO
{
    public int _index;
    public bool _isActive;
    public bool _isActiveCard;
    public int _cardNum;
    public int _depth;
    public int _preDepth;
    public CARD_LINE _line;
    public int _parentCardIndex;
    public CARD_LINE _basePosLine;
    public CARD_LINE _resultPosLine;
    public POOL_NAME _poolName;
    public CARD_STATUS _status;
    public CARD_POSITION _position;
}
