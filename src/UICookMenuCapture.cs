/*
 * Fills a share card with a menu's name, description, detail image and store clerk image, then
 * renders targetCamera into a 1024 by 1024 texture kept in capture. SetMenuInfo should run before
 * ScreenCapture so the card shows the chosen menu. Each new capture destroys the previous texture,
 * and OnDestroy frees the last one.
 */
using UnityEngine;


/// <summary>
/// Capture용 Menu 스크립트
/// </summary>
public class UICookMenuCapture : MonoBehaviour
{

    [SerializeField]
    Camera targetCamera = null;         //캡쳐상 카메라

    [SerializeField]
    UILabel ui_title = null;            //메뉴 이름
    [SerializeField]
    UILabel ui_info = null;             //메뉴 설명
    [SerializeField]
    UITexture ui_menu = null;           //메뉴 이미지
    [SerializeField]
    UITexture ui_clerk = null;          //셔프 이미지

    //capture image
    public Texture2D capture = null;

    ExportCookStore cookStoreData = null;
    ExportCookMenu cookMenuData = null;


    /// <summary>
    /// 캡쳐 이미지 삭제
    /// </summary>    
    void CaptrueDestroy()
    {
        //- capture memory delete
        if (capture != null)
        {
            // A Texture2D built at runtime is not freed by garbage collection alone, so it is
            // destroyed explicitly.
            Destroy(capture);
        }
        capture = null;
    }

    void OnDestroy()
    {
        CaptrueDestroy();
    }

    /// <summary>
    /// 메뉴 정보
    /// </summary>    
    public void SetMenuInfo(ExportCookMenu data)
    {
        cookMenuData = data;
        if (cookMenuData == null)
        {
            return;
        }

        DataManager data_mgr = UnitySingleton<DataManager>.Instance;
        // The clerk image is set only when a store with this sid exists; otherwise the previous
        // clerk texture stays.
        cookStoreData = data_mgr.GetCookStoreById(cookMenuData.sid);

        ui_title.text = cookMenuData.Name;
        ui_info.text = cookMenuData.Description;

        //- set texture
        {
            ui_menu.mainTexture = ResourceHelper.LoadAssetTexture(string.Format("Tower/Menu/{0}", cookMenuData.res_detail));
            ui_menu.MakePixelPerfect();
        }
        if (cookStoreData != null)
        {
            ui_clerk.mainTexture = ResourceHelper.LoadAssetTexture(string.Format("Tower/ShareClerk/Share_{0}", cookStoreData.clerk));   //공유하기
            ui_clerk.MakePixelPerfect();
        }
    }

    /// <summary>
    /// 스크린 캡쳐
    /// 1024 * 1024
    /// </summary>    
    public void ScreenCapture(System.Action onComplete)
    {
        UIRoot root = ui_menu.root;
        // Sizes the camera from the UI root's virtual height; an activeHeight of 1280 gives 0.8.
        targetCamera.orthographicSize = (1024f / root.activeHeight);

        // Frees the old texture before the new capture replaces it.
        CaptrueDestroy();
        //- screen capture      
        StartCoroutine(UtilityTools.ScreenCaptureCamera(targetCamera, 1024, 1024, (screen_shot) => {
            // The new texture belongs to this component until the next capture or its destruction.
            capture = screen_shot;
            if (onComplete != null)
            {
                onComplete();
            }
        }));

    }
}
