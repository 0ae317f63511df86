/// <summary>
/// Buff of a table (ExportTable.buffKind). No kind is named in code; the table data holds the value
/// as a number.
/// </summary>
public enum CARD_BUFF_KIND
{
}
