using System;

/// <summary>
/// A how-to page: texture1 and texture2 name images under TutorialTexture/.
/// </summary>
[Serializable]
public class ExportHowto
{
    public int category;
    public string texture1;
    public string texture2;
}
