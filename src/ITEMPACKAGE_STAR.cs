/// <summary>
/// Star pack sizes; the value is the count the shop shows when the store gives none.
/// </summary>
public enum ITEMPACKAGE_STAR
{
    STAR100 = 100,
    STAR500 = 500,
}
