/*
 * Localized title and text of a how-to category; Title and Desc pick the entry at
 * AppManager.LanguageCode from each list.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class ExportHowtoText
{
    public int category;
    public List<string> title;
    public List<string> desc;

    [Newtonsoft.Json.JsonIgnore]
    public string Title { get { return title[AppManager.LanguageCode]; } }
    [Newtonsoft.Json.JsonIgnore]
    public string Desc { get { return desc[AppManager.LanguageCode]; } }
}
