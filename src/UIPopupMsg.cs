/// <summary>
/// What a popup answers through popupParam.msg. Ok is 0: callers also test the value as 0 and cast
/// it to their own enums (FUNCTION_MESSAGE.YES, MESSAGE.OK), whose first answer is 0 too.
/// </summary>
public enum UIPopupMsg
{
    Ok = 0,
    Cancel = 1,
    Custom = 2,

    OK = Ok,
}
