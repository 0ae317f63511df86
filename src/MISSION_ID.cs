/// <summary>
/// Main mission categories counted by name. The others are counted by number (3 ads, 4 wins in a
/// row, 8 shuffle, 9 hint, 10 undo, 11 stars, 13 share, 16 coins, 17 deck change, 18 data save) or
/// read from the saved totals (UserMainMissionData.GetCurrentCount).
/// </summary>
public enum MISSION_ID
{
    CHECK_ATTEND = 1,
}
