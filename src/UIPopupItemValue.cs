/*
 * Popup that lays out an icon and a value label as one row centered on x = 0 with ItemMargin
 * between them. The layout runs on Start and can be rerun after the sprite or text changes.
 */
using UnityEngine;


public class UIPopupItemValue : UIPopupBase
{
    public int ItemMargin = 30;

    [SerializeField]
    private UISprite ui_icon;
    [SerializeField]
    private UILabel ui_value;

    public string ItemSprite
    {
        get { return ui_icon.spriteName; }
        set { ui_icon.spriteName = value; }
    }

    public string ItemValue
    {
        get { return ui_value.text; }
        set { ui_value.text = value; }
    }

    protected override void OnStart()
    {
        RepositionItemValue();
    }

    public void RepositionItemValue()
    {
        // Starting at minus half the row width centers the row, and the pivotOffset terms move
        // from each widget's left edge to its pivot. For example, icon 40, margin 30 and label 50
        // give a start of -60, a centered icon at -40 and a centered label at 35.
        var value = -(ui_icon.width + ItemMargin + ui_value.width) * 0.5f;
        
        ui_icon.transform.SetLocalPositionX(value + ui_icon.width * ui_icon.pivotOffset.x);
        value += ui_icon.width;
        
        value += ItemMargin;
        ui_value.transform.SetLocalPositionX(value + ui_value.width * ui_value.pivotOffset.x);
    }
}
