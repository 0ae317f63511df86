/// <summary>
/// Cooking town themes; the value is the theme id (ExportCookTheme.theme_id, AppManager.ThemeID),
/// the same numbers DataManager and CardManager test as 0, 1000 and 2000.
/// </summary>
public enum THEME_ID
{
    NORMAL = 0,
    HALLOWEEN = 1000,
    CHRISTMAS = 2000,
}
