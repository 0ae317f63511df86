/// <summary>
/// Area a card is in: the stock and waste (TOP), the tableau (BOTTOM) or the foundations (RESULT).
/// </summary>
public enum CARD_POSITION
{
    TOP,
    BOTTOM,
    RESULT,
}
