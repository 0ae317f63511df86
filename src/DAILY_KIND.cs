/// <summary>
/// Daily reward cards. The value is the ExportDailyReward id and the row position: UIPopupDailyReward
/// builds its fallback table in this order and removes entries at these positions.
/// </summary>
public enum DAILY_KIND
{
    JACKPOT,
    HINT1,
    HINT2,
    UNDO1,
    UNDO2,
    SHUFFLE1,
    SHUFFLE2,
    COIN,
}
