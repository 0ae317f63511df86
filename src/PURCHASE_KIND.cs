/// <summary>
/// In-app products. The value is the product's id in ExportIAB and ExportIABInfo (UIPopupPackage
/// casts the id straight to this enum). The order follows the product tracking names in
/// AppsFlyerManager. NONE (0) is no product.
/// </summary>
public enum PURCHASE_KIND
{
    NONE,
    HINT5,
    HINT25,
    UNDO5,
    UNDO25,
    SHUFFLE5,
    SHUFFLE25,
    SPECIAL,
    STAR100,
    STAR500,
    ADSKIP,
    Limited01,
    Limited02,
    EVENTPACKAGE_01,
    EVENTPACKAGE_02,
    EVENTPACKAGE_03,
    EVENTPACKAGE_04,
    EVENTPACKAGE_05,
    CHRISTMAS_OZ,
    CHRISTMAS_ALICE,
}
