using System;
using System.Collections.Generic;

/// <summary>
/// One line a guest can say. CookGuest picks Enter..Exit by number (2..4) and casts an event
/// theme id to the event's entry state, so those values are fixed.
/// </summary>
[Serializable]
public class ExportCookGuestTalk
{
    public enum TalkState
    {
        None = 0,
        Touch = 1,
        Enter = 2,
        Order = 3,
        Exit = 4,
        HalloweenEnter = 1000,
        ChristmasEnter = 2000,
    }

    public int id;
    public int theme;
    public TalkState state;
    public List<string> text;

    [Newtonsoft.Json.JsonIgnore]
    public string Text { get { return text[AppManager.LanguageCode]; } }
}
