/*
 * Serializable table rows for game text, tutorial steps and tutorial text; the text rows keep one
 * string per language, picked by AppManager.LanguageCode.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class ExportGameText
{
    public string id;
    public List<string> text;

    /// <summary>
    /// Ignored so the derived value is never treated as a JSON field.
    /// </summary>
    [Newtonsoft.Json.JsonIgnore]
    public string Text
    {
        get { return text[AppManager.LanguageCode]; }
    }
}

[Serializable]
public class ExportTutorial
{
    public int category;
    public int id;
    public int playable;
    public int round;
    public int item;
}

[Serializable]
public class ExportTutorialText
{
    public int category;
    public int id;
    public List<string> desc;
    public string Desc
    {
        get { return desc[AppManager.LanguageCode]; }
    }
}
