/// <summary>
/// How a card deck or table is paid for or unlocked. NONE rows are not shown in the shop.
/// </summary>
public enum CARD_COST_KIND
{
    NONE,
    FREE,
    STAR,
    IAB,
    EVENT,
    FREE_HIDE,
    FREE_HIDE_STORECLEAR,
    STAR_CARDCOUNT,
    STAR_STORECOUNT,
    STAR_GUESTCOUNT,
    STAR_CARDOWN,
    STAR_RIBBON_1LV_COUNT,
    STAR_RIBBON_2LV_COUNT,
    STAR_RIBBON_3LV_COUNT,
}
