/*
 * Drives a popup for sound options: toggling background music, effects and voice, and previewing
 * and choosing music tracks from a scrolling list. Each toggle switches the option on the app
 * manager, saves the user info, then recolours the three icons through CheckSoundIcon.
 * _preBgmStatus holds the music setting the user chose, while previewing a track can switch music
 * on temporarily. Closing or stopping a preview switches music back off if it was only on for the
 * preview, then restarts the main music.
 */
using DG.Tweening;
using ExtensionsNetworkDefine;
using ModelDefine.Scripts.Character;
using Protocol;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIPopupSoundConfig : UIPopupBase
{
    private Transform _transform;
    private UISprite _bgmSpr;
    private UISprite _effectSpr;
    private UISprite _voiceSpr;
    private UISprite _bgmBtnSpr;
    private UISprite _effectBtnSpr;
    private UISprite _voiceBtnSpr;
    private CUIListView _bgmPlayListView;
    /// <summary>
    /// Id of the track being previewed, or -1 when none is playing.
    /// </summary>
    public int _currentPlayBgm { get; private set; }
    [SerializeField] private List<ExportBgmList> userBgmList;

    // 설정 수정 여부 확인
    private bool _isModify;
    /// <summary>
    /// Music setting taken when the popup opens and again after each OnClickBgm; BgmOn calls from
    /// previews leave it unchanged, so it can be restored.
    /// </summary>
    private bool _preBgmStatus;

    private static PopupMessage _popupCallBack;
    /// <summary>
    /// Index 0 colours an enabled option and index 1 a disabled one; the same applies to
    /// _soundBtnColor.
    /// </summary>
    private Color[] _soundColor = { Color.white, new Color(155/ 255f, 155 / 255f, 155 / 255f) };
    private Color[] _soundBtnColor = { new Color(166 / 255f, 215 / 255f, 2 / 255f), new Color(54 / 255f, 54 / 255f, 54 / 255f)};
    private Vector3[] _couponeLocalPos = { new Vector3(0, -770, 0), new Vector3(0, -860, 0) };
    private int[] _bgSize = { 780, 870, 960};

    private UISprite _checkSpr;
    private Color[] _checkBoxColor = { new Color(27 / 255f, 88 / 255f, 170 / 255f, 255 / 255f), new Color(166 / 255f, 215 / 255f, 2 / 255f, 255 / 255f) };
    private bool _isCheckAll;
    /// <summary>
    /// The sprites must be found before CheckSoundIcon and CheckSelectAll, which colour them.
    /// </summary>
    protected override void OnAwake()
    {
        base.OnAwake();        
        _transform = transform;

        _bgmBtnSpr = _transform.Find("Bg/Bgm").GetComponent<UISprite>();
        _bgmSpr = _bgmBtnSpr.transform.Find("Sprite").GetComponent<UISprite>();
        _effectBtnSpr = _transform.Find("Bg/Effect").GetComponent<UISprite>();
        _effectSpr = _effectBtnSpr.transform.Find("Sprite").GetComponent<UISprite>();
        _voiceBtnSpr = _transform.Find("Bg/Voice").GetComponent<UISprite>();
        _voiceSpr = _voiceBtnSpr.transform.Find("Sprite").GetComponent<UISprite>();
        _checkSpr = _transform.Find("Bg/SelectAll/CheckBox/Check").GetComponent<UISprite>();

        CheckSoundIcon();
        CheckSelectAll();

        // Filled before the list view is initialised, since its count and item callbacks read this
        // list.
        userBgmList = UnitySingleton<DataManager>.Instance.GetBgmList();

        _bgmPlayListView = new CUIListView();
        _bgmPlayListView.m_scItemList = _transform.Find("Bg/ScrollObj/Scroll View").gameObject;
        _bgmPlayListView.m_pfItem = Resources.Load<GameObject>("Prefab/Objectpool/BgmItem");
        _bgmPlayListView.OnUpdateItem = OnUpdateItem;
        _bgmPlayListView.OnGetItemCount = OnGetItemCount;
        _bgmPlayListView.Init();
        _bgmPlayListView.SetFocus(0);
        
        _currentPlayBgm = -1;

        _isModify = false;

        _preBgmStatus = UnitySingleton<AppManager>.Instance.UserOption.bgm;
    }

    /// <summary>
    /// Acts as a toggle: when every track is selected it clears them all, otherwise it adds every
    /// track id from the data manager. The checkbox and the visible items are then refreshed.
    /// </summary>
    public void OnClickSelectAll()
    {
        if (_isCheckAll)
        {
            UnitySingleton<AppManager>.Instance.UserOption.AllClearBgmList();
        }
        else
        {
            List<ExportBgmList> bgmCollect = UnitySingleton<DataManager>.Instance.GetBgmList();
            for (int i = 0; i < bgmCollect.Count; i++) UnitySingleton<AppManager>.Instance.UserOption.AddBgm(bgmCollect[i].id);
        }
        CheckSelectAll();
        _bgmPlayListView.Refresh();
    }

    public void CheckSelectAll()
    {
        _isCheckAll = UnitySingleton<AppManager>.Instance.UserOption.IsBgmSelectedAll();
        // The check mark shows only when all tracks are selected.
        _checkSpr.enabled = _isCheckAll;
        if (_isCheckAll) _checkSpr.color = _checkBoxColor[1];
        else _checkSpr.color = _checkBoxColor[0];
    }

    private void OnUpdateItem(int index, GameObject item)
    {
        item.GetComponent<CBgmItem>().Init(userBgmList[index], this);
    }

    private int OnGetItemCount()
    {
        return userBgmList.Count;
    }

    private void CheckSoundIcon()
    {
        if (UnitySingleton<AppManager>.Instance.UserOption.bgm)
        {
            _bgmSpr.color = _soundColor[0];
            _bgmBtnSpr.color = _soundBtnColor[0];
        }
        else
        {
            _bgmSpr.color = _soundColor[1];
            _bgmBtnSpr.color = _soundBtnColor[1];
        }
        if (UnitySingleton<AppManager>.Instance.UserOption.effect)
        {
            _effectSpr.color = _soundColor[0];
            _effectBtnSpr.color = _soundBtnColor[0];
        }
        else
        {
            _effectSpr.color = _soundColor[1];
            _effectBtnSpr.color = _soundBtnColor[1];
        }
        if (UnitySingleton<AppManager>.Instance.UserOption.voice)
        {
            _voiceSpr.color = _soundColor[0];
            _voiceBtnSpr.color = _soundBtnColor[0];
        }
        else
        {
            _voiceSpr.color = _soundColor[1];
            _voiceBtnSpr.color = _soundBtnColor[1];
        }

        // Applies the volumes after the icons reflect the current options.
        UnitySingleton<AppManager>.Instance.SetUserSoundVolume();
    }

    public void OnClickBgm()
    {
        UnitySingleton<AppManager>.Instance.SwitchBgm();
        UnitySingleton<AppManager>.Instance.UserInfoSave();
        CheckSoundIcon();
        _preBgmStatus = UnitySingleton<AppManager>.Instance.UserOption.bgm;
    }

    /// <summary>
    /// Toggles music rather than forcing it on, and leaves _preBgmStatus unchanged, so a preview
    /// does not count as the user's choice.
    /// </summary>
    private void BgmOn()
    {
        UnitySingleton<AppManager>.Instance.SwitchBgm();
        UnitySingleton<AppManager>.Instance.UserInfoSave();
        CheckSoundIcon();
    }

    public void OnClickEffect()
    {
        UnitySingleton<AppManager>.Instance.SwitchEffect();
        UnitySingleton<AppManager>.Instance.UserInfoSave();
        CheckSoundIcon();
    }
    public void OnClickVoice()
    {
        UnitySingleton<AppManager>.Instance.SwitchVoice();
        UnitySingleton<AppManager>.Instance.UserInfoSave();
        CheckSoundIcon();
    }

    public void OnClickClose()
    {
        UnitySingleton<AppManager>.Instance.UserInfoSave();
        OnPopupCancel();
    }

    public override void OnCloseComplete()
    {
        // Music was off before and is on now only because of a preview, so toggling it turns it
        // back off.
        if (!_preBgmStatus && _preBgmStatus != UnitySingleton<AppManager>.Instance.UserOption.bgm) BgmOn();

        UnitySingleton<SoundManager>.Instance.MainBgmStart();
        // Opens the config popup once this one has closed; that popup is popped when it sends its
        // message.
        UIPopupBase ui = Push("ui_popup_config", true);
        ui.onPopupMessage = (popupBase) =>
        {
            Pop(popupBase);
        };
    }

    /// <summary>
    /// Previewing while music is off turns it on first: with _preBgmStatus false and music off,
    /// BgmOn toggles it on, and OnCloseComplete or StopCurrentPlayBgm later turns it off again.
    /// </summary>
    public void SetCurrentPlayBgm(int id)
    {
        if (!_preBgmStatus && !UnitySingleton<AppManager>.Instance.UserOption.bgm) BgmOn();

        UnitySingleton<SoundManager>.Instance.StopMainBgm();
        // Reset before the items refresh, so IsPlayBgm returns false for every id while they
        // update.
        _currentPlayBgm = -1;
        LinkedList<CListViewItem> bgmList = _bgmPlayListView.GetList();
        foreach (CListViewItem data in bgmList)
        { 
            data.m_GameObject.GetComponent<CBgmItem>().CheckPlayBtn();
        }
        _currentPlayBgm = id;
        // Track ids start at 1 and clip indices at 0, so id 3 plays clip 2.
        UnitySingleton<SoundManager>.Instance.PlayBGM((SoundClip)(_currentPlayBgm - 1), true, 1f, 0f, true);
        _isModify = true;
    }

    public void StopCurrentPlayBgm()
    {
        _currentPlayBgm = -1;
        // Same restore rule as OnCloseComplete: it turns music off only if it was off before and
        // is on now.
        if (!_preBgmStatus && _preBgmStatus !=UnitySingleton<AppManager>.Instance.UserOption.bgm) BgmOn();
        UnitySingleton<SoundManager>.Instance.MainBgmStart();
    }

    public bool IsPlayBgm(int id)
    {
        // Returns false for every id when _currentPlayBgm is -1.
        return _currentPlayBgm == id;
    }
}
