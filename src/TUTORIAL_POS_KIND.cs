/// <summary>
/// Target of a tutorial move: another card, an empty column base, a foundation (A) or none.
/// </summary>
public enum TUTORIAL_POS_KIND
{
    NONE,
    CARD,
    BASE,
    A,
}
