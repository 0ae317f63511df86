using System;

/// <summary>
/// One background music track: name is the clip name under Sound/BGM.
/// </summary>
[Serializable]
public class ExportBgmList
{
    public int id;
    public string name;
}
