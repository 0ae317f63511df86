/*
 * Bundles a daily present's kind, count and rate, all set together by the constructor.
 */
using UnityEngine;

public struct DailyPresentInfo
{
    public DAILY_KIND _kind;
    public int _count;
    public int _rate;

    public DailyPresentInfo(DAILY_KIND kind, int count, int rate)
    {
        _kind = kind;
        _count = count;
        _rate = rate;
    }
}
