using System;

/// <summary>
/// One ribbon level of a store (sid 0 = the rows shared by stores without their own). cost is in
/// stars, bonus is the coin bonus the level adds.
/// </summary>
[Serializable]
public class ExportCookRibbon
{
    public int id;
    public int sid;
    public int level;
    public int cost;
    public int bonus;
}
