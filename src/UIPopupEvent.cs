/*
 * Popup for a limited-time theme: Init stores the theme and its end time and starts a coroutine
 * that redraws the remaining time about once a second and closes the popup once the time has
 * passed. The button switches the tower to that theme, then closes.
 */
using System.Collections;

using UnityEngine;

using GameDataEditor;

public class UIPopupEvent : UIPopupBase
{
	Transform _transform = null;

	UILabel _timeLabel = null;

	UILabel _content = null;

	long _limitedTick = 0;
	ExportCookTheme _themeData = null;

	protected override void OnAwake()
    {
        base.OnAwake();

        _transform = transform;

        _timeLabel = _transform.Find("timeLabel").GetComponent<UILabel>();
    }
    
    /// <summary>
    /// Must be called after the popup is created, or no countdown runs.
    /// </summary>
    public void Init(ExportCookTheme themeData)
    {
    	_themeData = themeData;
    	_limitedTick = _themeData.edate.Ticks;
    	
    	StartCoroutine(LimitedTimeCheckProc());
    }

    public void OnClickBtn()
    {
    	UnitySingleton<AppManager>.Instance._stageManager.SetCanStart(false);

    	UICookingTower.Instance.TowerThemeChange( _themeData.theme_id, UnitySingleton<AppManager>.Instance._stageManager.CallbackThemeChange );		

		OnPopupCancel();
    }
    
    IEnumerator LimitedTimeCheckProc()
    {
    	float fs = 0f;
    	
    	AppManager appManager = UnitySingleton<AppManager>.Instance;
    	
    	System.TimeSpan span = new System.TimeSpan(_limitedTick - appManager.Now.Ticks);
    	if (span.Ticks < 0)
    	{
    		OnPopupCancel();
    		yield break;
    	}
    	else
    	{
        	// At one day or more it shows "D-2" for 2 days 5 hours; below a day it shows hours,
        	// minutes and seconds, such as "05:03:09".
        	if( span.TotalDays >= 1 )
        	{
        		_timeLabel.text = string.Format("D-{0}", span.Days);
        	}
        	else
        	{
        		_timeLabel.text = string.Format("{0:00}:{1:00}:{2:00}", span.Hours, span.Minutes, span.Seconds);
        	}
    	}

    	while (true)
    	{
    		fs += Time.deltaTime;
    		if (fs >= 1f)
    		{
    			// The sign test uses the span computed on the previous pass, so closing happens
    			// one pass after the time runs out.
    			if (span.Ticks < 0)
    			{
		    		OnPopupCancel();
		    		yield break;
    			}
    			else
    			{
	    			// Subtracting 1 instead of zeroing keeps the leftover fraction, so the redraws
	    			// do not fall behind.
	    			fs = fs - 1f;
		    		span = new System.TimeSpan(_limitedTick - appManager.Now.Ticks);
		    		if( span.TotalDays >= 1 )
		    		{
		    			_timeLabel.text = string.Format("D-{0}", span.Days);
		    		}
		    		else
		    		{
		    			_timeLabel.text = string.Format("{0:00}:{1:00}:{2:00}", span.Hours, span.Minutes, span.Seconds);
		    		}
    			}
    		}
    		
    		yield return null;
    	}
    }
}
