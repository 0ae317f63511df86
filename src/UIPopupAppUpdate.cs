/*
 * A popup whose OK button plays the click sound and opens the URL held in AppManager.MarketUrl.
 */
using UnityEngine;

public class UIPopupAppUpdate : UIPopupBase
{
    protected override void OnAwake ()
    {
        UIButtonEvent.Get(transform.Find("btn_ok").gameObject).onClick = OnClickBtnOK;
    }

    private void OnClickBtnOK()
    {
        PlaySoundBtnClick();
        
        Application.OpenURL(UnitySingleton<AppManager>.Instance.MarketUrl);
    }
}
