/// <summary>
/// Event (super sale) packages, in the order they open. UserEventData compares ids with &lt;= and
/// keeps NONE (0) when no package is open.
/// </summary>
public enum EVENT_PACKAGE_ID
{
    NONE,
    ID_01,
    ID_02,
    ID_03,
    ID_04,
    ID_05,
}
