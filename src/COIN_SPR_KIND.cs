/// <summary>
/// Which coin sprite AppManager.GetCoinSprNames returns: the one in play or the one on results.
/// </summary>
public enum COIN_SPR_KIND
{
    INGAME,
    RESULT,
}
