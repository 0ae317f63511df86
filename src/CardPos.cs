/// <summary>
/// Side of the screen the stock is on (UserOptionData.card_pos).
/// </summary>
public enum CardPos
{
    Left,
    Right,
}
