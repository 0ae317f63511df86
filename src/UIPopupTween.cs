/// <summary>
/// Whether a popup scales in when it opens and out when it closes, or appears and goes at once.
/// </summary>
public enum UIPopupTween
{
    NoTween,
    Tween,
}
