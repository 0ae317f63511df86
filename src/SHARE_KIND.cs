/// <summary>
/// Social app a screenshot is shared to. NONE means no share is in progress.
/// </summary>
public enum SHARE_KIND
{
    NONE,
    TWITTER,
    FACEBOOK,
    INSTA,
}
