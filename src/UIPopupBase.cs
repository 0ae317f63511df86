using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of every popup. Push loads a popup by name from its prefab (Prefab/Popup/&lt;name&gt;) and
/// puts it on top of the popup stack, under the scene's UI Root. The popup answers through
/// popupParam and onPopupMessage (OnPopupOk/OnPopupCancel/OnPopupCustom/OnMessageParam); the
/// handler usually calls Pop, which closes it (with the close tween), calls OnCloseComplete and
/// destroys it.
/// Order of the hooks: OnAwake (on Push), OnStart (next frame), the open tween then
/// OnOpenComplete, and on Pop the close tween, OnCloseComplete and OnDestoryPopup.
/// </summary>
public class UIPopupBase : MonoBehaviour
{
    const string PopupPath = "Prefab/Popup/";

    public const UIPopupMsg OK = UIPopupMsg.Ok;

    public static class POPUP_MESSAGE
    {
        public const UIPopupMsg OK = UIPopupMsg.Ok;
    }

    static List<UIPopupBase> popupList = new List<UIPopupBase>();

    static Transform popupParent;

    public UILabel popupTitle;

    public UILabel popupText;

    /// <summary>
    /// The dimmed background behind the popup; a tap on it calls onClickBackground.
    /// </summary>
    public UISprite popupBG;

    public PopupMessage popupParam;

    public Action<UIPopupBase> onPopupMessage;

    public Action onClickBackground;

    public UIPopupTween popupTween = UIPopupTween.NoTween;

    /// <summary>
    /// Whether the back key closes the popup (as a Cancel).
    /// </summary>
    public bool IsKeyBackUsed = true;

    public bool isPopupTween { get; protected set; }

    public GameObject popupRoot
    {
        get { return gameObject; }
    }

    string popupName;

    bool isClosing;

    string title;

    string text;

    public string PopupTitle
    {
        get { return title; }
        set
        {
            title = value;
            if (popupTitle != null)
            {
                popupTitle.text = value ?? string.Empty;
            }
        }
    }

    public string PopupText
    {
        get { return text; }
        set
        {
            text = value;
            if (popupText != null)
            {
                popupText.text = value ?? string.Empty;
            }
        }
    }

    public Color BGColor
    {
        get { return popupBG != null ? popupBG.color : Color.clear; }
        set
        {
            if (popupBG != null)
            {
                popupBG.color = value;
            }
        }
    }

    public float BGAlpha
    {
        get { return popupBG != null ? popupBG.alpha : 0f; }
        set
        {
            if (popupBG != null)
            {
                popupBG.alpha = value;
            }
        }
    }

    #region stack

    public static int PopupCount
    {
        get
        {
            RemoveDestroyed();
            return popupList.Count;
        }
    }

    public static UIPopupBase Push(string name)
    {
        return Push(name, true);
    }

    /// <summary>
    /// Opens the popup of that prefab name on top of the others. useBackground shows the dimmed
    /// background behind it. Returns null (and logs) when there is no such prefab.
    /// </summary>
    public static UIPopupBase Push(string name, bool useBackground)
    {
        GameObject prefab = Resources.Load<GameObject>(PopupPath + name);
        if (prefab == null)
        {
            Debug.LogError("UIPopupBase.Push: no popup prefab " + PopupPath + name);
            return null;
        }

        GameObject go = NGUITools.AddChild(GetPopupParent().gameObject, prefab);
        go.name = name;

        UIPopupBase popup = go.GetComponent<UIPopupBase>();
        if (popup == null)
        {
            Debug.LogError("UIPopupBase.Push: " + name + " has no popup component");
            Destroy(go);
            return null;
        }

        popup.popupName = name;
        if (popup.popupBG != null)
        {
            popup.popupBG.gameObject.SetActive(useBackground);
        }

        RemoveDestroyed();
        popupList.Add(popup);

        // The open tween waits a frame, so the caller can still set popupTween and the texts.
        popup.StartCoroutine(popup.OpenProc());
        return popup;
    }

    /// <summary>
    /// Opens a common message popup. Its OK and Cancel buttons, bound to OnPopupOk and
    /// OnPopupCancel in the prefab, are bound here.
    /// </summary>
    public static UIPopupBase Push(UIPopupPrefab type)
    {
        UIPopupBase popup = Push("ui_popup_" + type.ToString().ToLower(), true);
        if (popup != null)
        {
            popup.SetButtonType(type);
            UIButtonEvent.Get(popup.transform.Find("btn_ok").gameObject).onClick = popup.OnPopupOk;
            UIButtonEvent.Get(popup.transform.Find("btn_cancel").gameObject).onClick = popup.OnPopupCancel;
        }
        return popup;
    }

    /// <summary>
    /// Closes the popup. A popup already closing is left alone, so a second Pop does nothing.
    /// </summary>
    public static void Pop(UIPopupBase popup)
    {
        if (popup == null || popup.isClosing)
        {
            return;
        }

        popup.isClosing = true;
        popup.OnPopupTweenClose(popup.CloseComplete);
    }

    /// <summary>
    /// The top popup that is not closing, or null.
    /// </summary>
    public static UIPopupBase CurrentPopup()
    {
        RemoveDestroyed();
        for (int i = popupList.Count - 1; i >= 0; i--)
        {
            if (!popupList[i].isClosing)
            {
                return popupList[i];
            }
        }
        return null;
    }

    /// <summary>
    /// The open popup pushed under that prefab name, or null.
    /// </summary>
    public static UIPopupBase GetPopupTagName(string name)
    {
        RemoveDestroyed();
        for (int i = popupList.Count - 1; i >= 0; i--)
        {
            if (!popupList[i].isClosing && popupList[i].popupName == name)
            {
                return popupList[i];
            }
        }
        return null;
    }

    static void RemoveDestroyed()
    {
        popupList.RemoveAll(delegate (UIPopupBase p) { return p == null; });
    }

    /// <summary>
    /// Popups go under a "PopupRoot" child of the scene's UI Root (made when missing).
    /// </summary>
    static Transform GetPopupParent()
    {
        if (popupParent == null)
        {
            UIRoot uiRoot = FindObjectOfType<UIRoot>();
            if (uiRoot == null)
            {
                uiRoot = new GameObject("UI Root").AddComponent<UIRoot>();
            }

            GameObject go = new GameObject("PopupRoot");
            go.layer = uiRoot.gameObject.layer;
            popupParent = go.transform;
            popupParent.SetParent(uiRoot.transform, false);
        }
        return popupParent;
    }

    IEnumerator OpenProc()
    {
        yield return null;

        if (isClosing)
        {
            yield break;
        }

        OnPopupTweenOpen(OnOpenComplete);
    }

    void CloseComplete()
    {
        OnCloseComplete();
        popupList.Remove(this);
        Destroy(gameObject);
    }

    #endregion

    #region messages

    protected void Awake()
    {
        popupParam = new PopupMessage();

        if (popupTitle == null)
        {
            popupTitle = FindLabel("ui_title");
        }
        if (popupText == null)
        {
            popupText = FindLabel("ui_text");
        }
        if (popupBG == null)
        {
            GameObject bg = new GameObject("popupBG");
            bg.transform.SetParent(transform, false);
            popupBG = bg.AddComponent<UISprite>();
        }
        popupBG.color = new Color(0f, 0f, 0f, 0.6f);
        UIButtonEvent.Get(popupBG.gameObject).onClick = OnClickBG;

        OnAwake();
    }

    protected void Start()
    {
        OnStart();
    }

    protected void OnDestroy()
    {
        popupList.Remove(this);
        OnDestoryPopup();
    }

    UILabel FindLabel(string path)
    {
        Transform trans = transform.Find(path);
        return trans != null ? trans.GetComponent<UILabel>() : null;
    }

    void OnClickBG()
    {
        if (onClickBackground != null && !isPopupTween && !isClosing)
        {
            onClickBackground();
        }
    }

    #endregion

    #region answers

    public void OnPopupOk()
    {
        popupParam.msg = UIPopupMsg.Ok;
        SendPopupMessage();
    }

    public void OnPopupCancel()
    {
        popupParam.msg = UIPopupMsg.Cancel;
        SendPopupMessage();
    }

    /// <summary>
    /// Custom keeps popupParam.param, which the popup sets before calling it.
    /// </summary>
    public void OnPopupCustom()
    {
        popupParam.msg = UIPopupMsg.Custom;
        SendPopupMessage();
    }

    public void OnMessageParam(UIPopupMsg msg, int param, object obj = null)
    {
        popupParam.msg = msg;
        popupParam.param = param;
        popupParam.obj = obj;
        SendPopupMessage();
    }

    /// <summary>
    /// Hands the answer to onPopupMessage; with no handler the popup just closes. A closing popup
    /// takes no more answers.
    /// </summary>
    void SendPopupMessage()
    {
        if (isClosing)
        {
            return;
        }

        if (onPopupMessage != null)
        {
            onPopupMessage(this);
        }
        else
        {
            Pop(this);
        }
    }

    public void PlaySoundBtnClick()
    {
        UnitySingleton<SoundManager>.Instance.PlayButtonClick();
    }

    #endregion

    #region overridables

    protected virtual void OnAwake()
    {
    }

    protected virtual void OnStart()
    {
    }

    public virtual void OnOpenComplete()
    {
    }

    public virtual void OnCloseComplete()
    {
    }

    protected virtual void OnDestoryPopup()
    {
    }

    /// <summary>
    /// The back key: a Cancel when IsKeyBackUsed; returns whether the key was used.
    /// </summary>
    public virtual bool OnKeyBack()
    {
        if (IsKeyBackUsed)
        {
            OnPopupCancel();
        }
        return IsKeyBackUsed;
    }

    public virtual void SetButtonType(UIPopupPrefab type)
    {
    }

    /// <summary>
    /// Tween: scales up from 0.8 in 0.2 s on real time (the game may be paused), then onFinish.
    /// </summary>
    protected virtual void OnPopupTweenOpen(Action onFinish)
    {
        if (popupTween == UIPopupTween.NoTween || !gameObject.activeInHierarchy)
        {
            if (onFinish != null)
            {
                onFinish();
            }
            return;
        }

        isPopupTween = true;
        transform.localScale = new Vector3(0.8f, 0.8f, 1f);
        PlayScaleTween(0.2f, Vector3.one, onFinish);
    }

    /// <summary>
    /// Tween: scales down to 0.8 in 0.15 s on real time, then onFinish.
    /// </summary>
    protected virtual void OnPopupTweenClose(Action onFinish)
    {
        if (popupTween == UIPopupTween.NoTween || !gameObject.activeInHierarchy)
        {
            if (onFinish != null)
            {
                onFinish();
            }
            return;
        }

        isPopupTween = true;
        PlayScaleTween(0.15f, new Vector3(0.8f, 0.8f, 1f), onFinish);
    }

    void PlayScaleTween(float duration, Vector3 scale, Action onFinish)
    {
        TweenScale ts = TweenScale.Begin(gameObject, duration, scale);
        ts.ignoreTimeScale = true;
        ts.method = UITweener.Method.EaseOut;
        ts.SetOnFinished(delegate ()
        {
            isPopupTween = false;
            if (onFinish != null)
            {
                onFinish();
            }
        });
    }

    #endregion
}
