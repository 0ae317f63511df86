/// <summary>
/// Part of the table a colour is asked for (DataManager.GetTableColor).
/// </summary>
public enum TABLE_COLOR
{
    TABLE,
    DROP,
    BOT,
    ITEM,
    LOBBYICON,
    LOBBYLABEL,
}
