/// <summary>
/// Tab of the shop popup: items, card decks or tables (backgrounds).
/// </summary>
public enum SHOP_KIND
{
    ITEM,
    CARD,
    BACKGROUND,
}
