/*
 * Review prompt that stores the chosen answer in popupParam.param (1 for OK, 2 for later, 3 for
 * nope) and closes through OnPopupCustom.
 */
using UnityEngine;


public class UIPopupReview : UIPopupBase
{
    protected override void OnAwake()
    {
        base.OnAwake();
    }
    
    public void OnClickOK()
    {
        popupParam.param = 1;
        OnPopupCustom();
    }
    
    public void OnClickLater()
    {
        popupParam.param = 2;
        OnPopupCustom();
    }
    
    public void OnClickNope()
    {
        popupParam.param = 3;
        OnPopupCustom();
    }

}
