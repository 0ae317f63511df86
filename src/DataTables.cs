/*
 * Row types for exported data tables, read and written as JSON through Newtonsoft attributes.
 * Localized rows keep one string per language in a list. Their Name, Desc or Text property returns
 * the entry at AppManager.LanguageCode. These properties are marked JsonIgnore, so only the raw
 * lists are serialized. The other rows hold plain numbers, enum kinds and strings with no logic.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

[Serializable]
public class ExportCardDeckText
{
    public int sid;
    public List<string> text;
    public List<string> desc;
    [Newtonsoft.Json.JsonIgnore]
    public string Name { get { return text[AppManager.LanguageCode]; } }
    [Newtonsoft.Json.JsonIgnore]
    public string Desc { get { return desc[AppManager.LanguageCode]; } }
}

[Serializable]
public class ExportTable
{
    public int sid;
    public int sort;
    public int cost;
    public CARD_COST_KIND costkind;
    public CARD_EFFECT_KIND kind;
    public int effect;
    public CARD_BUFF_KIND buffKind;
    public int buffValue;
    /// <summary>
    /// Kept as a raw string; nothing in this class parses it.
    /// </summary>
    public string limitdate;
}

[Serializable]
public class ExportTableText
{
    public int sid;
    public List<string> text;
    [Newtonsoft.Json.JsonIgnore]
    public string Name { get { return text[AppManager.LanguageCode]; } }
}

[Serializable]
public class ExportTableProperty
{
    /// <summary>
    /// Every field is a plain int with no validation or range check in this class.
    /// </summary>
    public int mid;
    public int sid;
    public int tr;
    public int tg;
    public int tb;
    public int dr;
    public int dg;
    public int db;
    public int br;
    public int bg;
    public int bb;
    public int ir;
    public int ig;
    public int ib;
    public int cr1;
    public int cg1;
    public int cb1;
    public int cr2;
    public int cg2;
    public int cb2;
    public int cr3;
    public int cg3;
    public int cb3;
    public int lr;
    public int lg;
    public int lb;
    public int llr;
    public int llg;
    public int llb;
}

[Serializable]
public class ExportDailyReward
{
    public int id;
    public string name;
    public int count;
    public int rate;
}

[Serializable]
public class ExportMainMission
{
    public int category;
    public int id;
    public int count;
    public int reward;
}

[Serializable]
public class ExportMainMissionText
{
    public int category;
    /// <summary>
    /// Unlike ExportMainMissionTextData, id here is a string, not an int.
    /// </summary>
    public string id;
    public List<string> name;
    [Newtonsoft.Json.JsonIgnore]
    public string Name { get { return name[AppManager.LanguageCode]; } }
}

[Serializable]
public class ExportMainMissionTextData
{
    public int id;
    public List<string> name;
    [Newtonsoft.Json.JsonIgnore]
    public string Name { get { return name[AppManager.LanguageCode]; } }
}

[Serializable]
public class ExportDailyMission
{
    public int id;
    public List<int> level;
}

[Serializable]
public class ExportCookText
{
    public string id;
    public List<string> text;
    [Newtonsoft.Json.JsonIgnore]
    public string Text { get { return text[AppManager.LanguageCode]; } }
}

/// <summary>
/// Unlike the rows above, this class and ExportLuckyCardRate carry no Serializable attribute.
/// </summary>
public class ExportLuckyBonus
{
    public int id;
    public LUCKY_CARD_ITEM item;
    public int count;
    public int rate;
}

public class ExportLuckyCardRate
{
    public int id;
    public int card_rate;
    public int win_rate;
}
