/// <summary>
/// Platform the cloud save is linked to (UserSystemData.syncPlatform). None and NONE are the same
/// value, the default of a user with no link.
/// </summary>
public enum PLATFORM_KIND
{
    None,
    NONE = None,
    GoogleGames,
    GameCenter,
    FACEBOOK,
}
