/// <summary>
/// Main mission categories counted by name. The others are counted by number (3 ads, 8 shuffle,
/// 9 hint, 10 undo, 18 data save).
/// </summary>
public enum MISSION_ID
{
    CHECK_ATTEND = 1,
}
