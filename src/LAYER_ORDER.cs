/// <summary>
/// Layers passed to NGUITools.CreateUI as (int)LAYER_ORDER.
/// </summary>
public enum LAYER_ORDER
{
    BACKGROUND,
}
