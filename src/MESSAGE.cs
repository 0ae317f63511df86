/// <summary>
/// Answer of the match result popup. OK is also read as (MESSAGE)popupParam.msg from an OK/Cancel
/// popup, where OK is 0; CardManager handles param 0 (clear), 1 (fail) and 2 (retry after an ad).
/// </summary>
public enum MESSAGE
{
    OK,
    CANCEL,
    MOVE,
    FIVEABILITY,
}
