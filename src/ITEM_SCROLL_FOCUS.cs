/// <summary>
/// Part of the item shop to scroll to: the item packs or the star packs.
/// </summary>
public enum ITEM_SCROLL_FOCUS
{
    ITEM,
    STAR,
}
