/// <summary>
/// A popup's answer (UIPopupBase.popupParam): the message, a number whose meaning each popup
/// defines, and an optional object.
/// </summary>
public class PopupMessage
{
    public UIPopupMsg msg;

    public int param;

    public object obj;
}
