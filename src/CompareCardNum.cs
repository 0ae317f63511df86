using System.Collections.Generic;

/// <summary>
/// Orders cards by number, lowest first (ace before king).
/// </summary>
public class CompareCardNum : IComparer<CCard>
{
    public int Compare(CCard a, CCard b)
    {
        return a._cardNum.CompareTo(b._cardNum);
    }
}
