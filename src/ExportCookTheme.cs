using System;

/// <summary>
/// A tower theme. An Event theme is open between sdate and edate (both inclusive); res_bg names
/// the background prefab under Prefab/CookingTown.
/// </summary>
[Serializable]
public class ExportCookTheme
{
    public int theme_id;
    public ThemeType type;
    public DateTime sdate;
    public DateTime edate;
    public string res_bg;
}
