/// <summary>
/// Which undo move CCard.UndoCard plays for a card: between the stock and the waste, back to the
/// waste (TOP), to a column base (BOTTOM), to a foundation (RESULT) or onto another card (CARD).
/// </summary>
public enum UNDO_KIND
{
    APPEARTOBASE,
    BASETOAPPEAR,
    TOP,
    BOTTOM,
    RESULT,
    CARD,
}
