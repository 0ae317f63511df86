using System;
using System.Collections.Generic;

/// <summary>
/// Lucky spin settings from the remote config. The lists override the rows of the same id in the
/// lucky tables.
/// </summary>
[Serializable]
public class DBLuckySetting
{
    public int SpinCost;
    public List<ExportLuckyBonus> BonusList;
    public List<ExportLuckyCardRate> CardRateList;
}
