/// <summary>
/// Game languages in the order UIPopupConfig cycles through them. The value is the index into every
/// localized text list (AppManager.LanguageCode), so the order must stay as it is.
/// </summary>
public enum AppLanguage
{
    ENG,
    KOR,
    JPN,
    CHI,
    TAI,
    RUS,
    SPA,
    GER,
    TUR,
}
