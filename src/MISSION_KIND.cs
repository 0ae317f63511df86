/// <summary>
/// Tab of the mission popup: daily missions or main missions (achievements).
/// </summary>
public enum MISSION_KIND
{
    DAILY,
    MAIN,
}
