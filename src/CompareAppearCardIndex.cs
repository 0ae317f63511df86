using System.Collections.Generic;

/// <summary>
/// Orders stock cards by card index, lowest first.
/// </summary>
public class CompareAppearCardIndex : IComparer<CCard>
{
    public int Compare(CCard a, CCard b)
    {
        return a._index.CompareTo(b._index);
    }
}
