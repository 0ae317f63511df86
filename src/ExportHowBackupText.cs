using System;
using System.Collections.Generic;

/// <summary>
/// A line of the data backup explainer; num is its order inside group gid.
/// </summary>
[Serializable]
public class ExportHowBackupText
{
    public int id;
    public int gid;
    public int num;
    public List<string> desc;

    [Newtonsoft.Json.JsonIgnore]
    public string Desc { get { return desc[AppManager.LanguageCode]; } }
}
