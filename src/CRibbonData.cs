using System;

/// <summary>
/// One ribbon level from the remote config: its star cost and coin bonus.
/// </summary>
[Serializable]
public class CRibbonData
{
    public int star;
    public int coin;
}
