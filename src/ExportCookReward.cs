using System;

/// <summary>
/// A reward for clearing a store or a menu of theme tid (0 = default set). For Card, count is the
/// deck sid.
/// </summary>
[Serializable]
public class ExportCookReward
{
    public enum Category
    {
        Store,
        Menu,
    }

    public enum ItemType
    {
        Hint,
        Undo,
        Shuffle,
        Star,
        Card,
    }

    public Category cate;
    public int tid;
    public ItemType item;
    public int count;
}
