using System;
using System.Collections.Generic;

/// <summary>
/// An event package (super sale), offered in file order. time is how many minutes the offer
/// stays; iab_terms_id is the deck a NoCardPlayer must not own yet.
/// </summary>
[Serializable]
public class ExportIABEvent
{
    public enum TermsKind
    {
        None,
        ClearStore,
    }

    public enum IabStatus
    {
        None,
        NoPlayer,
        Payer,
        NoCardPlayer,
    }

    public EVENT_PACKAGE_ID eid;
    public PURCHASE_KIND iab_id;
    public TermsKind terms;
    public int terms_id;
    public IabStatus iab_status;
    public int iab_terms_id;
    public double time;
    public double price;
    public int discount_percent;

    // DataManager에서 연결
    [Newtonsoft.Json.JsonIgnore]
    public List<ExportIABEventItem> itemList;
}
