/// <summary>
/// Answer of a confirm popup read as (FUNCTION_MESSAGE)popupParam.msg; YES is the OK button, the
/// popup message value 0.
/// </summary>
public enum FUNCTION_MESSAGE
{
    YES,
}
