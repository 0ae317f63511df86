/// <summary>
/// Tableau column (or foundation slot) of a card. ONE..SEVEN are 0..6 because CardManager deals with
/// (CARD_LINE)j and indexes the 7 column lists and the 4 foundation bases by the value. NONE is
/// -1, outside every list.
/// </summary>
public enum CARD_LINE
{
    NONE = -1,
    ONE,
    TWO,
    THREE,
    FOUR,
    FIVE,
    SIX,
    SEVEN,
}
