/// <summary>
/// Card deck designs; the value is the deck sid (ExportCardDeck.sid, the Cards/{sid} atlas and
/// UserItemData.currentCardDeck). Every deck has a member, because the match game picks a design
/// from 1 to Enum.GetValues(...).Length - 1; NONE (0) is never a deck. The names follow the deck
/// tracking names in AppsFlyerManager ("2_aosol_card" is deck 2).
/// </summary>
public enum CARD_DECK_KIND
{
    NONE,
    BASIC,
    AGEOFSOLITAIRE,
    COOKIE,
    DOG,
    CUPCAKE,
    CAT,
    FLOWER,
    CLASSIC,
    SIMPLE,
    BIG,
    RETRO,
    ALICE,
    FLAMINGO,
    BLACKLABEL,
    PANDA,
    FRUIT,
    HARPSEAL,
    LEAF,
    PASTEL,
    UNICORN,
    SPACE,
    SKELETON,
    AGEOF2048,
    OLDPAPER,
    OZ,
    VACANSE,
    SHIBA,
    ROYALCAT,
    ICECREAM,
    MAHJONGCITY,
    CHECKPATTERN,
    DOUGHNUTS,
    FORESTFRIENDS,
    WELCOME,
    HALLOWEEN,
    CHRISTMAS,
    KNIT,
    SOLITAIREFARM,
}
