/// <summary>
/// What the match game result popup shows: the start, a cleared round or a failed one.
/// </summary>
public enum MATCH_POPUP_KIND
{
    START,
    CLEAR,
    FAIL,
}
