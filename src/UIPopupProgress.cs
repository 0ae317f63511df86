/*
 * Shows a loading indicator whose two coroutines run while AppManager.ShowProgress is true. One
 * plays the sprite animation and, after each run, moves to the next of four sprite names. The
 * other adds one dot to the "Loading" text every 0.4 seconds, cycling through four texts. Both end
 * by themselves once ShowProgress turns false, and StopLoading can end them earlier.
 */
using System.Collections;
using UnityEngine;

public class UIPopupProgress : UIPopupBase
{
    UISprite _spr;                    //프로그레스 스프라이트..
    UILabel _label;
    AppManager _appManager;           //앱매니저
    Animation _ani;                   //애니메이션
    IEnumerator _loadingProc;         //프로그레스 프로세스..
    IEnumerator _loadingLabelProc;    //레이블 프로세스..
    string[] _sprName = { "L_D", "L_C", "L_S", "L_H", };
    string[] _loaindLabel = { "Loading", "Loading.", "Loading..", "Loading...", };
    
    protected override void OnAwake()
    {
        base.OnAwake();

        if (null == _appManager)            { _appManager   = UnitySingleton<AppManager>.Instance; }
        
        _spr = transform.Find("Sprite").GetComponent<UISprite>();
        _ani = _spr.GetComponent<Animation>();
        _label = transform.Find("Label").GetComponent<UILabel>();

        _loadingProc = Loading();
        _loadingLabelProc = LoadingLabel();

        StartCoroutine(_loadingProc);
        StartCoroutine(_loadingLabelProc);
    }
    
	//로딩 돌아가는 프로세스
    IEnumerator Loading()
    {
        int index = 0;
        _spr.spriteName = _sprName[index];
        // ShowProgress is checked again only after each animation run ends, so the sprite loop can
        // outlast the flag by up to one run.
        while (_appManager.ShowProgress == true)
        {
            _ani.Play();
            while (_ani.isPlaying == true)
            {
                yield return null;
            }

            index += 1;
            // The index wraps after the fourth entry, matching the four entries in _sprName and
            // _loaindLabel.
            if(index >= 4) { index = 0; }
            _spr.spriteName = _sprName[index];
        }
	}
	
    //로딩 레이블 돌아가는 프로세스.
	IEnumerator LoadingLabel()
    {
        int index = 0;
        
        float fs = 0.0f;

        _label.text = _loaindLabel[index];
        while (_appManager.ShowProgress == true)
        {
            fs += Time.deltaTime;
            if (fs >= 0.4f)
            {
                // Subtracting 0.4 instead of resetting to zero keeps the leftover time, for
                // example 0.43 becomes 0.03, so the dot pace does not drift with frame length.
                fs -= 0.4f;
                index += 1;
                if (index >= 4) { index = 0; }
            }
            _label.text = _loaindLabel[index];
            yield return null;
        }
	}
	
    //로딩돌리는 코루틴 사라져라~~
    public void StopLoading()
    {
        // Each reference is cleared after stopping, so a second call to StopLoading does nothing.
        if(_loadingProc != null)
        {
            StopCoroutine(_loadingProc);
            _loadingProc = null;
        }    
        if(_loadingLabelProc != null)
        {
            StopCoroutine(_loadingLabelProc);
            _loadingLabelProc = null;
        }
    }
}
