/// <summary>
/// Tables with their own look; the value is the table sid (ExportTable.sid,
/// UserItemData.currentTable). The plain tables 1 to 11 and the later ones have no member.
/// </summary>
public enum TABLE_KIND
{
    ALICE = 12,
    OZ = 13,
    HALLOWEEN = 14,
    CHRISTMAS = 15,
}
