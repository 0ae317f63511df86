/*
 * Consent popup whose Confirm button stays grey with its collider off until the checkbox is
 * ticked. Confirming calls SetConfirmPolicy, saves user info and then runs the base popup's custom
 * result, while a separate handler opens the policy page.
 */
using UnityEngine;

public class UIPopupGdpr : UIPopupBase
{
    UISprite _checkSpr;
    UISprite _confirmBtnSpr;
    BoxCollider2D _confirmCollider;

    bool _isAccept;

    /// <summary>
    /// Index 0 is the active tint and index 1 the inactive grey.
    /// </summary>
    Color[] confirmColor = { new Color(0.2f, 0.819f, 1, 1), new Color(0.58f, 0.58f, 0.58f, 1) };

    protected override void OnAwake()
    {
        base.OnAwake();
        _checkSpr = this.transform.Find("Bg/Accept/CheckBox/Check").GetComponent<UISprite>();
        _checkSpr.enabled = false;
        _isAccept = false;

        _confirmBtnSpr = transform.Find("Bg/Confirm").GetComponent<UISprite>();
        _confirmCollider = _confirmBtnSpr.GetComponent<BoxCollider2D>();
        _confirmBtnSpr.color = confirmColor[1];
        _confirmCollider.enabled = false;
    }

    public void OnClickAccept()
    {
        // XOR with true flips the flag, so each click toggles. The collider follows the flag, so
        // unticking also makes Confirm unclickable again.
        _isAccept ^= true;
        _checkSpr.enabled = _isAccept;
        _confirmCollider.enabled = _isAccept;
        if(_isAccept)
        {
            _confirmBtnSpr.color = confirmColor[0];
        }
        else
        {
            _confirmBtnSpr.color = confirmColor[1];
        }
    }

    public void OnClickConfirm()
    {
        UnitySingleton<AppManager>.Instance.SetConfirmPolicy();
        UnitySingleton<AppManager>.Instance.UserInfoSave();

        this.OnPopupCustom();
    }

    public void OnClickOpenPolicy()
    {
        Application.OpenURL("http://policy.example/privacy-policy/");
    }
}
