/// <summary>
/// Shuffle pack sizes; the value is the count the shop shows when the store gives none.
/// </summary>
public enum ITEMPACKAGE_SHUFFLE
{
    SHUFFLE05 = 5,
    SHUFFLE25 = 25,
}
