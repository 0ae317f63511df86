/*
 * Declares the references for a cooking-store town screen: a target camera, two corner transforms,
 * NGUI camera and view widgets, a grid, a list of UICookStore views, cook-store data and manager
 * references; it has no methods, so nothing here fills them.
 */
using UnityEngine;
using System.Collections.Generic;
using ApiProtocol;

/// <summary>
/// 쿠킹 상점주들 화면
/// </summary>
public class UICookingTown : MonoBehaviour
{
    [HideInInspector]
    public Transform trans_cache;

    [SerializeField]
    Camera targetCamera;

    private Transform targetLeftTop, targetRightBottom;
    private UICamera ui_camera;
    private GameObject ui_camera_view;
    private Transform trans_camera;
    private UISprite ui_menu_shadow;
    private UIButtonEvent ui_box_event;

    // ViewRect Grid
    private Transform trans_content;
    private UIWidget ui_view_rect;
    private UIGrid ui_grid_view;

    /// <summary>
    /// UICookStore List
    /// </summary>
    List<UICookStore> cookStoreList = new List<UICookStore>();

    List<ExportCookStore> cookStoreDataList;
    AppManager appManager;
    DataManager dataManager;
}
