/*
 * Shows the player's play statistics popup and a hidden duplicate of it that is used for sharing.
 * OnAwake writes every stat into two labels, one on screen and one under the share texture.
 * InitGraph then colors and sizes a seven-day play-count bar chart and starts GraphProc to grow
 * the on-screen bars. While that coroutine runs, _graphProc is non-null and the share buttons do
 * nothing, and closing the popup stops it. A share button records the target in _shareKind,
 * renders the share camera into a 1024x1024 texture and hands it to AppManager, and ShareResult
 * resets the target afterward.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;


public class UIPopupRecord : UIPopupBase
{
    /// <summary>
    /// Label colors by role: index 0 for the dates and counts of ordinary bars, 1 for the count
    /// over any of the three top-ranked bars, and 2 for the date under a bar with the largest
    /// count.
    /// </summary>
    private Color[] _labelColor = new Color[]
    {
        new Color(0.329f, 0.329f, 0.329f, 1f),
        new Color(1f, 1f, 1f, 1f),
        new Color(1f, 0f, 0.447f, 1f),
    };
    /// <summary>
    /// Bar and bubble colors by rank: 0 for the largest distinct count, 1 for the second, 2 for the
    /// third and 3 for every other day.
    /// </summary>
    private Color[] _spriteColor = new Color[]
    {
        new Color(1f, 0f, 0.447f, 1f),
        new Color(0f, 0.729f, 1f, 1f),
        new Color(0.521f, 0.792f, 0.129f, 1f),
        new Color(0.662f, 0.701f, 0.717f, 1f),
    };
    /// <summary>
    /// Bar width and full height. A bar's height is 130 scaled by its count divided by the largest
    /// count.
    /// </summary>
    private Dimension _baseDimension = new Dimension(30, 130);

    //Info 
    private UILabel _rateValue;
    private UILabel _winningStreakValue;
    private UILabel _totalGameCountValue;
    private UILabel _winGameCountValue;
    private UILabel _bestCoinCountValue;
    private UILabel _totalGameTimeValue;
    private UILabel _bestWinTimeValue;
    private UILabel _avgWinTimeValue;

    //Ranking
    private GameObject _rankingObj;
    private UISprite _rankingIcon;


    //Close
    private GameObject _closeBtn;

    //Graph
    private GameObject[] _graphObjs;
    private UILabel[] _date;
    private UILabel[] _playCount;
    private UISprite[] _graph;
    private UISprite[] _bubble;
    /// <summary>
    /// Running bar animation, or null once it has finished or been stopped. Share buttons check it,
    /// because the share bars get their heights only when it ends.
    /// </summary>
    private IEnumerator _graphProc;

    //Share
    private SHARE_KIND _shareKind = SHARE_KIND.NONE;
    private GameObject _shareObj;

    //Info 
    private UILabel _shareRateValue;
    private UILabel _shareWinningStreakValue;
    private UILabel _shareTotalGameCountValue;
    private UILabel _shareWinGameCountValue;
    private UILabel _shareBestCoinCountValue;
    private UILabel _shareTotalGameTimeValue;
    private UILabel _shareBestWinTimeValue;
    private UILabel _shareAvgWinTimeValue;

    //Graph
    private GameObject[] _shareGraphObjs;
    private UILabel[] _shareDate;
    private UILabel[] _sharePlayCount;
    private UISprite[] _shareGraph;
    private UISprite[] _shareBubble;

    private Camera _shareCamera;
    private IngameUIController _ingameUIController;
    private UISprite _bg;
    private int rectx;
    private int recty;
    private Vector3[] bgPos = new Vector3[]
    {
       new Vector3(0f, 600f, 0f),
       new Vector3(0f, 475f, 0f),
    };
    private Dimension[] bgDimension = new Dimension[]
    {
        new Dimension(600, 1100),
        new Dimension(600, 840)
    };
	/// <summary>
	/// Size in pixels of the shared capture. rendery also sets the share camera's orthographic
	/// size.
	/// </summary>
	private int renderx = 1024;
	private int rendery = 1024;
	/// <summary>
	/// Finds each widget by its path under this popup and fills the on-screen and share copies with
	/// the same text, so the capture matches what is shown. The graph arrays must be filled before
	/// InitGraph runs, because InitGraph writes into them straight away.
	/// </summary>
	protected override void OnAwake()
    {
        base.OnAwake();
        _ingameUIController = GameObject.Find("UI Root/IngameUI").GetComponent<IngameUIController>();

        _bg = transform.Find("Bg").GetComponent<UISprite>();
        _shareObj = transform.Find("Bg/ShareTexture").gameObject;

        //Info        

        //Rate

        _rateValue = transform.Find("Bg/Rate/Value").GetComponent<UILabel>();
        _shareRateValue = _shareObj.transform.Find("Rate/Value").GetComponent<UILabel>();
        // With no wins the rate is shown as 0% directly. Otherwise it is wins over total games
        // times 100 with one decimal, so 3 wins in 8 games shows 37.5%.
        if (UnitySingleton<AppManager>.Instance.UserPlay.winGameCount == 0)
        {
            _rateValue.text = _shareRateValue.text = "0%";
        }
        else
        {
            _rateValue.text = _shareRateValue.text = string.Format("{0:#,##0.0}%", (float)UnitySingleton<AppManager>.Instance.UserPlay.winGameCount / UnitySingleton<AppManager>.Instance.UserPlay.totalGameCount * 100);
        }
        //WinningStreak
        _winningStreakValue = transform.Find("Bg/WinningStreak/Value").GetComponent<UILabel>();
        _shareWinningStreakValue = _shareObj.transform.Find("WinningStreak/Value").GetComponent<UILabel>();
        _winningStreakValue.text = _shareWinningStreakValue.text = string.Format("{0:#,##0}", UnitySingleton<AppManager>.Instance.UserPlay.bestWinningStreak);
        //TotalGameCount
        _totalGameCountValue = transform.Find("Bg/TotalGameCount/Value").GetComponent<UILabel>();
        _shareTotalGameCountValue = _shareObj.transform.Find("TotalGameCount/Value").GetComponent<UILabel>();
        _totalGameCountValue.text = _shareTotalGameCountValue.text = string.Format("{0:#,##0}", UnitySingleton<AppManager>.Instance.UserPlay.totalGameCount);
        //WinGameCount
        _winGameCountValue = transform.Find("Bg/WinGameCount/Value").GetComponent<UILabel>();
        _shareWinGameCountValue = _shareObj.transform.Find("WinGameCount/Value").GetComponent<UILabel>();
        _winGameCountValue.text = _shareWinGameCountValue.text = string.Format("{0:#,##0}", UnitySingleton<AppManager>.Instance.UserPlay.winGameCount);
        //BestCoinCount
        _bestCoinCountValue = transform.Find("Bg/BestCoinCount/Value").GetComponent<UILabel>();
        _shareBestCoinCountValue = _shareObj.transform.Find("BestCoinCount/Value").GetComponent<UILabel>();
        _bestCoinCountValue.text = _shareBestCoinCountValue.text = string.Format("{0:#,##0}", UnitySingleton<AppManager>.Instance.UserPlay.bestCoinCount);
        //TotalGameTime
        _totalGameTimeValue = transform.Find("Bg/TotalGameTime/Value").GetComponent<UILabel>();
        _shareTotalGameTimeValue = _shareObj.transform.Find("TotalGameTime/Value").GetComponent<UILabel>();
        // Times are stored as ticks and turned into localized hour, minute and second text by
        // GetTime.
        _totalGameTimeValue.text = _shareTotalGameTimeValue.text = GetTime(UnitySingleton<AppManager>.Instance.UserPlay.totalGameTime);
        //BestWinTime
        _bestWinTimeValue = transform.Find("Bg/BestWinTime/Value").GetComponent<UILabel>();
        _shareBestWinTimeValue = _shareObj.transform.Find("BestWinTime/Value").GetComponent<UILabel>();
        _bestWinTimeValue.text = _shareBestWinTimeValue.text = GetTime(UnitySingleton<AppManager>.Instance.UserPlay.bestWinTime);
        //AvgWinTime
        _avgWinTimeValue = transform.Find("Bg/AvgWinTime/Value").GetComponent<UILabel>();
        _shareAvgWinTimeValue = _shareObj.transform.Find("AvgWinTime/Value").GetComponent<UILabel>();
        _avgWinTimeValue.text = _shareAvgWinTimeValue.text = GetTime(UnitySingleton<AppManager>.Instance.GetAvgWinTime());

        //Ranking
        _rankingObj = transform.Find("Bg/Ranking").gameObject;
        _rankingIcon = _rankingObj.transform.Find("icon").GetComponent<UISprite>();
        UIButtonEvent btnEvent = UIButtonEvent.Get(_rankingObj);
        btnEvent.AddClickEvent(OnClickRanking);
        btnEvent.AddClickEvent(btnEvent.PlaySoundClick);

        _rankingIcon.spriteName = "AOS_leaderboard";
        _rankingIcon.MakePixelPerfect();


        //Close
        _closeBtn = transform.Find("Bg/Close").gameObject;
        btnEvent = UIButtonEvent.Get(_closeBtn);
        btnEvent.AddClickEvent(OnClickClose);
        btnEvent.AddClickEvent(btnEvent.PlaySoundClick);

        //Graph
        _graphObjs = new GameObject[7];
        _date = new UILabel[7];
        _playCount = new UILabel[7];
        _graph = new UISprite[7];
        _bubble = new UISprite[7];

        _shareGraphObjs = new GameObject[7];
        _shareDate = new UILabel[7];
        _sharePlayCount = new UILabel[7];
        _shareGraph = new UISprite[7];
        _shareBubble = new UISprite[7];

        for (int i = 0; i < 7; i++)
        {
            //Info 
            _graphObjs[i] = transform.Find(string.Format("Bg/Graph/{0}", i)).gameObject;
            _date[i] = _graphObjs[i].transform.Find("Label").GetComponent<UILabel>();
            _graph[i] = _graphObjs[i].transform.Find("Graph").GetComponent<UISprite>();
            _bubble[i] = _graphObjs[i].transform.Find("Bubble").GetComponent<UISprite>();
            _playCount[i] = _bubble[i].transform.Find("Label").GetComponent<UILabel>();

            //Share
            _shareGraphObjs[i] = _shareObj.transform.Find(string.Format("Graph/{0}", i)).gameObject;
            _shareDate[i] = _shareGraphObjs[i].transform.Find("Label").GetComponent<UILabel>();
            _shareGraph[i] = _shareGraphObjs[i].transform.Find("Graph").GetComponent<UISprite>();
            _shareBubble[i] = _shareGraphObjs[i].transform.Find("Bubble").GetComponent<UISprite>();
            _sharePlayCount[i] = _shareBubble[i].transform.Find("Label").GetComponent<UILabel>();
        }
        InitGraph();

        _shareCamera = transform.Find("Camera").GetComponent<Camera>();
    }

    /// <summary>
    /// Prepares the chart from playCountGraph, which must hold exactly seven entries. Slots are
    /// filled in reverse, so data[6] lands in slot 0 and data[0] in slot 6. It writes dates, zero
    /// counts, rank colors and zero heights, collects each day's target height in data order, then
    /// starts GraphProc with both lists.
    /// </summary>
    private void InitGraph()
    {
        List<PlayCountGraph> data = UnitySingleton<AppManager>.Instance.UserPlay.playCountGraph;

        int maxValue = 0;

        int graphIndex = 0;
        DateTime dateTime = new DateTime();

        // Writes month.day dates, for example 03.05 for March 5, and zero counts so the animation
        // starts from nothing.
        for (int i = 6; i >= 0; i--)
        {
            if (maxValue < data[i].count)
            {
                maxValue = data[i].count;
            }

            dateTime = new DateTime(data[i]._dateTime);
            _date[graphIndex].text = _shareDate[graphIndex].text = string.Format("{0:00}.{1:00}", dateTime.Month, dateTime.Day);
            _playCount[graphIndex].text = _sharePlayCount[graphIndex].text = string.Format("{0:#,##0}", 0);
            graphIndex++;
        }

        // Collects each positive count once, so days with zero plays never take a rank.
        List<int> distinctCounts = new List<int>();
        for (int i = 0; i < data.Count; i++)
        {
            if (data[i].count <= 0) continue;

            if (distinctCounts.Count <= 0)
            {
                distinctCounts.Add(data[i].count);
            }
            else
            {
                if (distinctCounts.Contains(data[i].count) == false)
                {
                    distinctCounts.Add(data[i].count);
                }
            }
        }
        // Sorts in descending order, so the first three entries are the top three distinct counts.
        distinctCounts.Sort(new PlayCountGraphComparer());

        // A rank stays -1 when there are too few distinct counts. With counts 8, 8, 4 and zeros,
        // max is 8, sub1 is 4 and sub2 stays -1, so both days with 8 get the top color.
        int max = -1;
        int sub1 = -1;
        int sub2 = -1;
        for (int i = 0; i < distinctCounts.Count; i++)
        {
            if (i == 0) max = distinctCounts[i];
            else if (i == 1) sub1 = distinctCounts[i];
            else if (i == 2) sub2 = distinctCounts[i];
        }

        float rate = 0;
        // graphIndex runs down from 6 while i runs up, which matches the reversed slot order used
        // for the dates.
        graphIndex = data.Count - 1;
        List<int> dimension = new List<int>();
        for (int i = 0; i < data.Count; i++)
        {
            // Days with equal counts share a rank, so every day equal to max gets full height.
            // Heights are only stored here; the bars are set to 0 so GraphProc can grow them.
            if (max.Equals(data[i].count))
            {
                _sharePlayCount[graphIndex].color = _playCount[graphIndex].color = _labelColor[1];
                _shareDate[graphIndex].color = _date[graphIndex].color = _labelColor[2];
                _shareBubble[graphIndex].color = _bubble[graphIndex].color = _spriteColor[0];
                _shareGraph[graphIndex].color = _graph[graphIndex].color = _spriteColor[0];
                dimension.Add(_baseDimension.y);
                _graph[graphIndex].SetDimensions(_baseDimension.x, 0);
                _shareGraph[graphIndex].SetDimensions(_baseDimension.x, 0);
            }
            else if (sub1.Equals(data[i].count))
            {
                _sharePlayCount[graphIndex].color = _playCount[graphIndex].color = _labelColor[1];
                _shareDate[graphIndex].color = _date[graphIndex].color = _labelColor[0];
                _shareBubble[graphIndex].color = _bubble[graphIndex].color = _spriteColor[1];
                _shareGraph[graphIndex].color = _graph[graphIndex].color = _spriteColor[1];
                // Heights scale against max. For example, 5 plays when max is 10 gives (int)(130 *
                // 0.5) = 65.
                rate = (float)data[i].count / (float)max;
                dimension.Add((int)(_baseDimension.y * rate));
                _graph[graphIndex].SetDimensions(_baseDimension.x, 0);
                _shareGraph[graphIndex].SetDimensions(_baseDimension.x, 0);
            }
            else if (sub2.Equals(data[i].count))
            {
                _sharePlayCount[graphIndex].color = _playCount[graphIndex].color = _labelColor[1];
                _shareDate[graphIndex].color = _date[graphIndex].color = _labelColor[0];
                _shareBubble[graphIndex].color = _bubble[graphIndex].color = _spriteColor[2];
                _shareGraph[graphIndex].color = _graph[graphIndex].color = _spriteColor[2];
                rate = (float)data[i].count / (float)max;
                dimension.Add((int)(_baseDimension.y * rate));
                _graph[graphIndex].SetDimensions(_baseDimension.x, 0);
                _shareGraph[graphIndex].SetDimensions(_baseDimension.x, 0);
            }
            else
            {
                _sharePlayCount[graphIndex].color = _playCount[graphIndex].color = _labelColor[0];
                _shareDate[graphIndex].color = _date[graphIndex].color = _labelColor[0];
                _shareBubble[graphIndex].color = _bubble[graphIndex].color = _spriteColor[3];
                _shareGraph[graphIndex].color = _graph[graphIndex].color = _spriteColor[3];
                // Days with zero plays get height 0. This also covers a week with no plays, where
                // max is -1 and dividing by it would give a negative height.
                if (data[i].count <= 0)
                {
                    rate = 0;
                }
                else
                {
                    rate = (float)data[i].count / (float)max;
                }
                
                dimension.Add((int)(_baseDimension.y * rate));
                _graph[graphIndex].SetDimensions(_baseDimension.x, 0);
                _shareGraph[graphIndex].SetDimensions(_baseDimension.x, 0);
            }
            graphIndex--;
        }

        _graphProc = GraphProc(data, dimension);
        StartCoroutine(_graphProc);
    }

    /// <summary>
    /// Grows each on-screen bar and its count from zero to the target over about half a second,
    /// because fs rises by twice the frame time until it reaches 1. dimension and data are read in
    /// data order while i walks the slots down from the last one, the same pairing InitGraph uses.
    /// After the loop, exact final values go to both the on-screen and share widgets, and clearing
    /// _graphProc unlocks sharing.
    /// </summary>
    private IEnumerator GraphProc(List<PlayCountGraph> data, List<int> dimension)
    {
        float fs = 0;
        int index = 0;

        UnitySingleton<SoundManager>.Instance.PlayEFT(SoundClip.DATA_BAR, 1f);
        while (fs < 1)
        {
            fs += Time.deltaTime * 2f;
            index = 0;
            for (int i = data.Count - 1; i >= 0; i--)
            {
                // Lerp clamps fs at 1, and CeilToInt makes any bar that has started growing at
                // least one pixel tall.
                _graph[i].SetDimensions(_baseDimension.x, Mathf.CeilToInt(Mathf.Lerp(0, dimension[index], fs)));
                _playCount[i].text = string.Format("{0:#,##0}", Mathf.CeilToInt(Mathf.Lerp(0, data[index].count, fs)));
                index++;
            }

            yield return null;
        }

        index = 0;
        for (int i = data.Count - 1; i >= 0; i--)
        {
            _graph[i].SetDimensions(_baseDimension.x, dimension[index]);
            _shareGraph[i].SetDimensions(_baseDimension.x, dimension[index]);
            _playCount[i].text = _sharePlayCount[i].text = string.Format("{0:#,##0}", data[index].count);
            index++;
        }

        _graphProc = null;
    }

    /// <summary>
    /// Formats a tick count as localized text in one of three layouts: seconds only under a minute,
    /// minutes and seconds under an hour, otherwise hours, minutes and seconds. Past one day the
    /// days are folded into the hour count, so 26 hours 5 minutes gives 26 hour, 5 min, 0 sec, with
    /// thousands grouping on the hours.
    /// </summary>
    private string GetTime(long tick)
    {
        TimeSpan ts = new TimeSpan(tick);

        if (ts.TotalHours < 1)
        {
            if (ts.TotalMinutes < 1)
            {
                return string.Format("{0:#0}{1}", ts.Seconds, UnitySingleton<DataManager>.Instance.GetGameText("sec"));
            }
            else
            {
                return string.Format("{0:#0}{1}{2:#0}{3}", ts.Minutes, UnitySingleton<DataManager>.Instance.GetGameText("min"), ts.Seconds, UnitySingleton<DataManager>.Instance.GetGameText("sec"));
            }
        }
        if (ts.TotalDays > 1)
        {
            int hour = (ts.Days * 24) + ts.Hours;
            return string.Format("{0:#,##0}{1}{2:#0}{3}{4:#0}{5}", hour, UnitySingleton<DataManager>.Instance.GetGameText("hour"), ts.Minutes, UnitySingleton<DataManager>.Instance.GetGameText("min"), ts.Seconds, UnitySingleton<DataManager>.Instance.GetGameText("sec"));
        }

        return string.Format("{0:#0}{1}{2:#0}{3}{4:#0}{5}", ts.Hours, UnitySingleton<DataManager>.Instance.GetGameText("hour"), ts.Minutes, UnitySingleton<DataManager>.Instance.GetGameText("min"), ts.Seconds, UnitySingleton<DataManager>.Instance.GetGameText("sec"));
    }

    /// <summary>
    /// Opens the leaderboard only when a network connection is present. Otherwise it pushes a
    /// notice popup whose response handler simply closes it.
    /// </summary>
    private void OnClickRanking()
    {
        if (AppManager.IsNetworkConnected() == false)
        {
            UIPopupBase popup = Push(UIPopupPrefab.Ok);
            popup.popupTween = UIPopupTween.Tween;
            popup.PopupTitle = UnitySingleton<DataManager>.Instance.GetGameText("notice");
            popup.PopupText = UnitySingleton<DataManager>.Instance.GetGameText("checkinternet");

            popup.onPopupMessage = (UIPopupBase popupBase) =>
            {
                UIPopupBase.Pop(popupBase);
                return;
            };
            return;
        }

        UnitySingleton<SocialManager>.Instance.ShowLeaderBoard();
    }


    /// <summary>
    /// Stops the bar animation first so it no longer touches the widgets of a closing popup. It
    /// then hides the full banner ad and closes through OnPopupCustom.
    /// </summary>
    private void OnClickClose()
    {
        if(_graphProc != null)
        {
            StopCoroutine(_graphProc);
            _graphProc = null;
        }
        UnitySingleton<AdsManager>.Instance.ShowFullBanner(false);
        OnPopupCustom();
    }

    /// <summary>
    /// Ignored while the bars are still growing, because the share copies get their heights only
    /// when GraphProc ends.
    /// </summary>
    public void OnClickTwitter()
    {
        if (_graphProc != null)
        {
            return;
        }

        _shareKind = SHARE_KIND.TWITTER;
        CaptureScreen();
    }

    /// <summary>
    /// Same guard as the Twitter button, so the capture never shows unfinished share bars.
    /// </summary>
    public void OnClickFacebook()
    {
        if (_graphProc != null)
        {
            return;
        }

        _shareKind = SHARE_KIND.FACEBOOK;
        CaptureScreen();
    }

    /// <summary>
    /// Same guard as the other share buttons.
    /// </summary>
    public void OnClickInsta()
    {
        if (_graphProc != null)
        {
            return;
        }

        _shareKind = SHARE_KIND.INSTA;
        CaptureScreen();
    }

    //Capture the screen
    public void CaptureScreen()
    {
        StartCoroutine(RenderToTexture());

    }

    /// <summary>
    /// Renders the share camera off screen and passes the picture to AppManager. The orthographic
    /// size is rendery over the UI root's active height, for example 1024 / 1280 = 0.8. It waits
    /// for the end of the frame so the render and the read happen after drawing. ReadPixels copies
    /// from the active RenderTexture, so rt is active only for the read and is unbound before it is
    /// destroyed.
    /// </summary>
    private IEnumerator RenderToTexture()
    {
        _shareCamera.orthographicSize = (float)rendery / (float)_ingameUIController._uiRoots.activeHeight;
        
        yield return new WaitForEndOfFrame();

        //set the render size
        int renderSizeX = renderx;
        int renderSizeY = rendery;

		int targetWidth = renderx;
		int targetHeight = rendery;

		RenderTexture rt = new RenderTexture(renderSizeX, renderSizeY, 24);
        Texture2D screenShot = new Texture2D(targetWidth, targetHeight, TextureFormat.RGB24, false);

        _shareCamera.targetTexture = rt;
        _shareCamera.Render();
        RenderTexture.active = rt;
        screenShot.ReadPixels(new Rect(rectx, recty, renderSizeX, renderSizeY), 0, 0);
        screenShot.Apply();

        RenderTexture.active = null;
        _shareCamera.targetTexture = null;

        Destroy(rt);
        // The texture goes to AppManager tagged SHARE_CALL.STAT, with ShareResult as the
        // completion callback.
        UnitySingleton<AppManager>.Instance.ShareScreenshot(_shareKind, screenShot, SHARE_CALL.STAT, ShareResult);
    }

    /// <summary>
    /// Runs when sharing finishes, whatever the outcome, and clears the share target.
    /// </summary>
    private void ShareResult(bool value)
    {
        _shareKind = SHARE_KIND.NONE;
    }
}

/// <summary>
/// Orders integers from largest to smallest: a larger value compares as earlier, so 3, 9, 5 sorts
/// to 9, 5, 3.
/// </summary>
public class PlayCountGraphComparer : IComparer<int>
{
    public int Compare(int a, int b)
    {
        if(a > b)
        {
            return -1;
        }
        else if(a< b)
        {
            return 1;
        }
        else
        {
            return 0;
        }
    }
}
