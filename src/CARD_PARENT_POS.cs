/// <summary>
/// Where the card table sits in the lobby: raised for play, in the middle, or dropped down.
/// </summary>
public enum CARD_PARENT_POS
{
    MID,
    DOWN,
    UP,
}
