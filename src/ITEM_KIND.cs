/// <summary>
/// The three play items. AdsBalloon draws one with Random.Range(0, 3).
/// </summary>
public enum ITEM_KIND
{
    HINT,
    UNDO,
    SHUFFLE,
}
