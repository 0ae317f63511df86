using System;
using System.Collections.Generic;

/// <summary>
/// Package details of a product; iabid is (int)PURCHASE_KIND, cardid the deck the package gives.
/// </summary>
[Serializable]
public class ExportIABInfo
{
    public int iabid;
    public int cardid;
    public int category;
    public List<string> desc;

    [Newtonsoft.Json.JsonIgnore]
    public string Desc { get { return desc[AppManager.LanguageCode]; } }
}
