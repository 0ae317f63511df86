/// <summary>
/// The extra coins and stars a cleared game pays because of the player's card decks.
/// AppManager.GetResultCardEffect works them out; the result, the shop and the purchase popup
/// read them.
/// </summary>
public class ResultCoinStar
{
	public int _coin;

	public int _star;
}
