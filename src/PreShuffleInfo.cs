using System;

/// <summary>
/// A card face: its number 1..13 (ace 1, king 13) and its suit.
/// </summary>
[Serializable]
public class PreShuffleInfo
{
    public int _cardNum;
    public POOL_NAME _poolName;
}
