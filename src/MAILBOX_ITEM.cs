/// <summary>
/// Item ids in a mail box entry or a coupon reward.
/// </summary>
public enum MAILBOX_ITEM
{
    COIN,
    STAR,
    UNDO,
    HINT,
    SHUFFLE,
}
