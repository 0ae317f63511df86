using System;

/// <summary>
/// An in-app product; id is (int)PURCHASE_KIND. price is the fallback price in USD shown when the
/// store gives none.
/// </summary>
[Serializable]
public class ExportIAB
{
    public int id;
    public double price;
    public int price_hatch;
    public int category;
    public int count;
}
