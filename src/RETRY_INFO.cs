using System;

/// <summary>
/// One card of the opening deal, kept to replay the same deal. _parent is the card below it in its
/// column and _parentBase the column of a row-0 card; the unused one is -1.
/// </summary>
[Serializable]
public class RETRY_INFO
{
    public int _index;
    public CARD_LINE _cardLine;
    public int _cardNum;
    public int _depth;
    public POOL_NAME _poolName;
    public CARD_POSITION _position;
    public CARD_STATUS _status;
    public int _parent = -1;
    public int _parentBase = -1;
}
