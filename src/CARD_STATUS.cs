/// <summary>
/// Which side of a card faces up. The default, BACK, is a face-down card.
/// </summary>
public enum CARD_STATUS
{
    BACK,
    FRONT,
}
