/// <summary>
/// The bonus a card deck gives (ExportCardDeck.kind, ExportTable.kind). 0 means no effect, which
/// UIPopupShop tests as kind == 0.
/// </summary>
public enum CARD_EFFECT_KIND
{
    NONE,
    COIN,
    STAR,
    HINT,
    UNDO,
    SHUFFLE,
    BALLOON_X2,
}
