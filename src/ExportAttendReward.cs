using System;

/// <summary>
/// One day of a 15-day attendance group. tid is the deck sid of a CardDeck reward.
/// </summary>
[Serializable]
public class ExportAttendReward
{
    public enum RewardType
    {
        CardDeck,
        Coin,
        Star,
        Hint,
        Undo,
        Shuffle,
        ItemSet,
    }

    public int id;
    public int gid;
    public int day;
    public RewardType reward;
    public int tid;
    public int count;
}
