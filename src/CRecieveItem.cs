using System;

/// <summary>
/// Items waiting to be handed out (push message, mailbox, coupon, rewards). Each Set adds to what
/// is already waiting; Init clears everything.
/// </summary>
public class CRecieveItem
{
    public int _coin;
    public int _star;
    public int _hint;
    public int _undo;
    public int _shuffle;
    public int _cardId;

    // 받을 아이템이 있음
    public bool _canReward;

    public void Init()
    {
        _coin = 0;
        _star = 0;
        _hint = 0;
        _undo = 0;
        _shuffle = 0;
        _cardId = 0;
        _canReward = false;
    }

    public void SetCoin(int count)
    {
        _coin += count;
        CheckReward(count);
    }

    public void SetStar(int count)
    {
        _star += count;
        CheckReward(count);
    }

    public void SetHint(int count)
    {
        _hint += count;
        CheckReward(count);
    }

    public void SetUndo(int count)
    {
        _undo += count;
        CheckReward(count);
    }

    public void SetShuffle(int count)
    {
        _shuffle += count;
        CheckReward(count);
    }

    public void SetCardID(int card_id)
    {
        _cardId = card_id;
        CheckReward(card_id);
    }

    private void CheckReward(int count)
    {
        if (count > 0)
        {
            _canReward = true;
        }
    }
}
