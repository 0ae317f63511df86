/// <summary>
/// Colour of a card number. DataManager.GetCardColor reads the r* fields for WHITE and the b*
/// fields for the others.
/// </summary>
public enum CARD_NUMBER_COLOR
{
    BLACK,
    RED,
    WHITE,
}
