/// <summary>
/// Draw mode: one card or three cards from the stock (UserOptionData.game_mode).
/// </summary>
public enum GameMode
{
    One,
    Three,
}
