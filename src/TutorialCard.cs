/// <summary>
/// Identifies a tutorial card by pool and card number, with a position kind and a line number that
/// defaults to 0.
/// </summary>
public struct TutorialCard
{
    public POOL_NAME _poolName;
    public int _cardNum;
    public TUTORIAL_POS_KIND _posKind;
    public int _lineNum;

    public TutorialCard(POOL_NAME pool, int num, TUTORIAL_POS_KIND posKind, int lineNum = 0)
    {
        _poolName = pool;
        _cardNum = num;
        _posKind = posKind;
        _lineNum = lineNum;
    }
}
