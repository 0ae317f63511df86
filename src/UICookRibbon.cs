/*
 * Shows a row of ribbon sprites for a store, lit up to the store's ribbon level, and opens the
 * ribbon popup on click. SetCookStoreData stores the data and redraws, and RefreshUI hides the
 * object while there is no data or the plate is not open. IsUIPlateOpen and UIRibbonLevel remember
 * the last drawn state, so an animated refresh bounces only when the plate first opens or the
 * level changes.
 */
using UnityEngine;
using DG.Tweening;

/// <summary>
/// 상장 5개
/// </summary>
public class UICookRibbon : MonoBehaviour
{
    UISprite[] iconRibbonList;
    UIWidget ui_widget;

    ExportCookStore cookStoreData = null;
    static PopupMessage amf;


    //transform
    public Transform transCache { get; private set; }
    public BoxCollider2D boxCollider { get; private set; }

    public bool IsUIPlateOpen { get; private set; }
    public int UIRibbonLevel { get; private set; }

    public int Width
    {
        get
        {
            return ui_widget.width;
        }
    }
    public int Height
    {
        get
        {
            return ui_widget.height;
        }
    }

    // Use this for initialization
    void Awake()
    {
        Init();
    }

    /// <summary>
    /// Guarded by transCache so it runs once, whether called by Awake or earlier by other code.
    /// </summary>
    public void Init()
    {

        //최초 1회만
        if (transCache != null)
        {
            return;
        }
        transCache = transform;
        ui_widget = GetComponent<UIWidget>();
        boxCollider = GetComponent<BoxCollider2D>();

        //getter 세팅
        iconRibbonList = GetComponentsInChildren<UISprite>();

        //이벤트 연결
        UIButtonEvent.Get(this.gameObject).onClick = OnClickRibbonBox;
    }


    public void SetCookStoreData(ExportCookStore data)
    {
        cookStoreData = data;
        RefreshUI();
    }


    #region Function
    public void OnClickRibbonBox()
    {
        // Clicks are ignored until the stage manager allows starting.
        if (!(UnitySingleton<AppManager>.Instance._stageManager._canStart))
        {
            return;
        }

        // The popup also needs store data, an open plate and a tower that allows touch.
        if (cookStoreData == null || cookStoreData.IsRibbonPlateOpen() == false || UICookingTower.Instance.IsEnableTouch == false)
        {
            return;
        }

        UnitySingleton<SoundManager>.Instance.PlayButtonClick();

        UIPopupRibbon ui_popup = (UIPopupRibbon)UIPopupBase.Push("ui_popup_ribbon", true);
        ui_popup.SetCookStoreData(cookStoreData);
        // The popup closes by popping itself off the popup stack.
        ui_popup.onPopupMessage = (popupBase) =>
        {
            UIPopupBase.Pop(popupBase);
        };
    }

    //UI Refresh
    public void RefreshUI(bool is_ani = false)
    {
        // Marking the plate closed makes the next animated refresh after reopening play the
        // bounce.
        if (cookStoreData == null || cookStoreData.IsRibbonPlateOpen() == false)
        {
            IsUIPlateOpen = false;
            gameObject.SetActive(false);
            return;
        }
        if (gameObject.activeSelf == false)
        {
            gameObject.SetActive(true);
        }


        int ribbon_level = cookStoreData.GetRibbonLevel();
        for (int i = 0; i < iconRibbonList.Length; i++)
        {
            // With level 3 and five sprites, the first three show ribbon_on and the last two
            // ribbon_off.
            if (i < ribbon_level)
            {
                iconRibbonList[i].spriteName = "ribbon_on";
            }
            else
            {
                iconRibbonList[i].spriteName = "ribbon_off";
            }
        }

        if (is_ani)
        {
            //ui가 오픈중이지 않거나 레벨이 업데이트 됐을때
            if (IsUIPlateOpen == false || UIRibbonLevel != ribbon_level)
            {
                //터치시 약간 확대되었다 축소되는 hit 효과
                transCache.localScale = Vector3.one;
                // The scale is reset first so an interrupted bounce restarts from 1, then grows to
                // 1.35 and back over 0.15 seconds each way.
                transCache.DOScale(1.35f, 0.15f).SetEase(Ease.OutCubic).SetLoops(2, LoopType.Yoyo);
            }
        }

        // Recorded after drawing so the next refresh can tell whether the level changed.
        IsUIPlateOpen = true;
        UIRibbonLevel = ribbon_level;

    }



    #endregion Function
}
