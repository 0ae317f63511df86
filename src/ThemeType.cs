/// <summary>
/// Kind of a cooking town theme (ExportCookTheme.type). An Event theme is on between its sdate and
/// edate; 0 is a theme that is not an event.
/// </summary>
public enum ThemeType
{
    Event = 1,
}
