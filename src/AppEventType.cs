/// <summary>
/// Events AppManager sends to the callbacks registered with AddAppEventCallabck.
/// </summary>
public enum AppEventType
{
    MENUPURCHASE,
    ResolutionChange,
    FontChange,
}
