/// <summary>
/// Bonus item of a lucky card. None (0) is the default of a user with no lucky bonus.
/// </summary>
public enum LUCKY_CARD_ITEM
{
    None,
    Coin,
}
