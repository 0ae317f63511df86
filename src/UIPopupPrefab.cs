/// <summary>
/// The common message popups (UIPopupCommon). UIPopupBase.Push loads each from the prefab named
/// "ui_popup_" + the lower-case value and sets its buttons with SetButtonType.
/// </summary>
public enum UIPopupPrefab
{
    Ok,
    OkCancel,
}
