/// <summary>
/// Index of a card slot that is not a card: the stock, the waste base, the column and foundation
/// bases. MOVE_INFO keeps these in _preIndex and _resultIndex beside card indices (0..51, -1 for
/// none), so the values start at 100 to stay apart from them.
/// </summary>
public enum INDEX_KIND
{
    APPEAR = 100,
    APPEARBASE,
    BASE1,
    BASE2,
    BASE3,
    BASE4,
    BASE5,
    BASE6,
    BASE7,
    RESULT1,
    RESULT2,
    RESULT3,
    RESULT4,
    BOT_1,
    BOT_2,
    BOT_3,
    BOT_4,
    BOT_5,
    BOT_6,
    BOT_7,
}
