/// <summary>
/// Undo pack sizes; the value is the count the shop shows when the store gives none.
/// </summary>
public enum ITEMPACKAGE_UNDO
{
    UNDO05 = 5,
    UNDO25 = 25,
}
