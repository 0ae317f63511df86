/// <summary>
/// Gathers constant key names for game version, user info and user system.
/// </summary>
public class PrefsDefine
{
	public const string GameVersion = "GameVersion";
	public const string UserInfo = "UserInfo";
	public const string UserSystem = "UserSystem";
}
