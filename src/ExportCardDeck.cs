using System;
using System.Collections.Generic;

/// <summary>
/// A card deck of the shop. costValue is the unlock threshold of the STAR_* kinds: a count for
/// most kinds, a deck sid for STAR_CARDOWN. text_id names the art under CardShop/.
/// </summary>
[Serializable]
public class ExportCardDeck
{
    public int sid;
    public int sort;
    public int cost;
    public CARD_COST_KIND costkind;
    public int costValue;
    public CARD_EFFECT_KIND kind;
    public int effect;
    public string limitdate;
    public string text_id;

    /// <summary>
    /// Only the STAR_* kinds with a condition can be locked; every other kind is open.
    /// </summary>
    public bool IsUnLock()
    {
        AppManager appManager = UnitySingleton<AppManager>.Instance;
        DataManager dataManager = UnitySingleton<DataManager>.Instance;

        switch (costkind)
        {
            case CARD_COST_KIND.STAR_CARDCOUNT:
                return appManager.UserItem.CardDeckOwnCount() >= costValue;

            case CARD_COST_KIND.STAR_STORECOUNT:
                return dataManager.GetCookStoreList().FindAll(a => a.IsUnlock).Count >= costValue;

            case CARD_COST_KIND.STAR_GUESTCOUNT:
                return appManager.UserCook.GetGuestCollectedCount() >= costValue;

            case CARD_COST_KIND.STAR_CARDOWN:
                return appManager.IsOwnCard(costValue);

            case CARD_COST_KIND.STAR_RIBBON_1LV_COUNT:
                return RibbonStoreCount(1) >= costValue;

            case CARD_COST_KIND.STAR_RIBBON_2LV_COUNT:
                return RibbonStoreCount(2) >= costValue;

            case CARD_COST_KIND.STAR_RIBBON_3LV_COUNT:
                return RibbonStoreCount(3) >= costValue;
        }

        return true;
    }

    public bool IsUserOwnCardDeck()
    {
        return UnitySingleton<AppManager>.Instance.UserItem.cardOwnDeck.Contains(sid);
    }

    // 리본 레벨이 level 이상인 매장 수
    private int RibbonStoreCount(int level)
    {
        return UnitySingleton<DataManager>.Instance.GetCookStoreList().FindAll(a => a.GetRibbonLevel() >= level).Count;
    }
}
