using System;

/// <summary>
/// One item of an event package; item_id is the deck (Card) or table (Table) sid.
/// </summary>
[Serializable]
public class ExportIABEventItem
{
    public enum Item
    {
        Coin,
        Star,
        Hint,
        Undo,
        Shuffle,
        Card,
        Table,
    }

    public int id;
    public EVENT_PACKAGE_ID eid;
    public Item item;
    public int item_id;
    public int count;
}
