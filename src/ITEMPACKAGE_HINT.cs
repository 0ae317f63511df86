/// <summary>
/// Hint pack sizes; the value is the count the shop shows when the store gives none.
/// </summary>
public enum ITEMPACKAGE_HINT
{
    HINT05 = 5,
    HINT25 = 25,
}
