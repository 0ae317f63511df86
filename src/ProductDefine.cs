/// <summary>
/// Pairs a PURCHASE_KIND with a product id, a store id, an APPSFLYER_EVENT value and the isConsume
/// flag, each set once by the constructor.
/// </summary>
public class ProductDefine
{
    public PURCHASE_KIND purchaseKind;
    public string productId;
    public string stroeId;
    public APPSFLYER_EVENT adjustEvent;
    public bool isConsume;

    public ProductDefine(PURCHASE_KIND kind, string _id, string _storeId, APPSFLYER_EVENT _event, bool _isConsume)
    {
        purchaseKind = kind;
        productId = _id;
        stroeId = _storeId;
        adjustEvent = _event;
        isConsume = _isConsume;
    }
}
