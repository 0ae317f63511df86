/*
 * Fills a guest info card and captures it into a texture. SetGuestInfo shows question-mark
 * placeholders for an uncollected guest and returns without a model. A collected guest gets its
 * name, description and prefab, posed in the greeting animation. ScreenCapture renders
 * targetCamera into a 1024x1024 texture held in capture, and the old texture is destroyed before
 * each new capture and when this object is destroyed.
 */
using UnityEngine;

public class UIGuestCapture : MonoBehaviour {

    ExportCookGuest cookGuestData;

    [SerializeField]
    Camera targetCamera;

    [SerializeField]
    UILabel ui_title;
    
    [SerializeField]
    UILabel ui_info;

    [SerializeField]
    UISprite ui_hidden;

    [SerializeField]
    Transform transGuest;

    public Texture2D capture;

    void OnDestroy()
    {
        CaptrueDestroy();
    }

    void CaptrueDestroy()
    {
        // Destroy releases the texture object itself; clearing the field afterwards lets callers
        // test capture for null.
        if(capture != null)
        {
            Destroy(capture);
        }
        capture = null;
    }

    public void SetGuestInfo(ExportCookGuest data)
    {
        cookGuestData = data;

        //prefab연출
        UtilityTools.DestroyChild(transGuest);

        bool is_collected = cookGuestData.IsCollected();
        if (!is_collected)
        {
            ui_title.text = "???";
            ui_info.text = "? ? ?";

            ui_hidden.enabled = true;

            return;
        }
        else
        {
            ui_title.text = cookGuestData.Name;
            ui_info.text = cookGuestData.Description;

            ui_hidden.enabled = false;
        }

        GameObject prefab = ResourceHelper.LoadAssetPrefab(string.Format("Prefab/Guest/{0}", cookGuestData.res));
        if (prefab != null)
        {
            GameObject guestObject = Instantiate(prefab, Vector3.zero, Quaternion.identity, transGuest);
            guestObject.name = prefab.name;

            GuestBase guest = guestObject.GetComponent<GuestBase>();
            // GuestBase is added when the prefab has none, so Init and the animation call still
            // work.
            if (guest == null)
            {
                guest = guestObject.AddComponent<GuestBase>();
            }

            guest.Init();
            guest.transCache.localPosition = Vector3.zero;
            guest.SetAniState(CookUnitAnimator.AniState.Greeting);
        }
    }

    public void ScreenCapture(System.Action onComplete)
    {
        UIRoot root = ui_hidden.root;
        // Orthographic size becomes 1024 divided by the UI root's active height; an active height
        // of 1280 gives 0.8.
        targetCamera.orthographicSize = 1024f / root.activeHeight;

        CaptrueDestroy();

        StartCoroutine(UtilityTools.ScreenCaptureCamera(targetCamera, 1024, 1024, (screen_shot) =>
            {
                capture = screen_shot;

                if (onComplete != null)
                    onComplete();
            }));
    }
}
