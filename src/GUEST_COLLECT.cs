/// <summary>
/// Condition that collects a guest (ExportCookGuest.collect); collect_val is its parameter.
/// </summary>
public enum GUEST_COLLECT
{
    None,
    Normal,
    StoreOpenID,
    StoreClearID,
    CardOwnerID,
    CardHaveCount,
    ClerkHaveCount,
    BestWinningStreak,
    GamePlayCount,
    GamePlay3CardCount,
    HaveGuestCount,
    PlayingTimeHour,
    CurrentGameTime,
    Friday13th,
    BuyAdsSkipItem,
    DataSaveCount,
    BuyPackageItem,
    TableOwnerID,
    ThemeOpenID,
}
