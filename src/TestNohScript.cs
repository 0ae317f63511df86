/*
 * Debug harness that maps keys to test actions: keypad 4, 7, 8 and 9 send coupon and payment
 * requests through NetworkManager and keep the responses in inspector fields, Alpha1 and Alpha2
 * load workshop scenes, and a separate update routine runs FTP upload, download, directory and
 * metadata calls. The payment calls share state, because cancel and complete reuse the order id
 * stored by the last order response.
 */
using UnityEngine;


using ApiProtocol;

public class TestNohScript : MonoBehaviour
{
    private UIRoot ui_root;

    private UISprite btn;

    [SerializeField]
    private GameObject testPrefabs;

    public Camera _camera;

    public GameObject testTarget;

    public RectTransform rectTransform;

    public CookGuest[] guestList;

    /// <summary>
    /// Target render size in pixels; TestCapture reads rendery to size the camera.
    /// </summary>
    private int renderx = 1024;
    private int rendery = 1024;
    public float duration = 0.5f;

    public string coupon_no;
    public string coupon_uid;

    /// <summary>
    /// Holds the last coupon response so it can be inspected.
    /// </summary>
    [SerializeField]
    public ApiCouponRewardNotify coupon_notify;


    public string api_url = string.Empty;
    public string product_id = "ct_hint5";
    public STORE_TYPE store_type = STORE_TYPE.DEFAULT_STORE;
    public string signature;

    public string receipt = "RECEIPT_PLACEHOLDER";

    [SerializeField]
    public ApiPayOrderNotify order_notify;





    private FtpClient ftp_client;
    public string ftp_user = "testuser";
    public string ftp_pass = "FTP_PASSWORD_PLACEHOLDER";
    public string ftp_host = "192.168.0.20";
    public string ftp_path;
    public string ftp_data;

    void Awake()
    {
        UIPanel panel = NGUITools.CreateUI(false, (int)LAYER_ORDER.BACKGROUND);
        ui_root = panel.root;
    }

    /// <summary>
    /// Sets the orthographic size to rendery divided by the UI root's active height; with an active
    /// height of 720 that gives 1024 / 720 ≈ 1.42.
    /// </summary>
    void TestCapture()
    {
        float sw = Screen.width;
        float sh = Screen.height;
        float sa = sw / sh;

        float root_height = ui_root.activeHeight;
        float root_width = Mathf.Floor(root_height * sa);

        _camera.orthographicSize = (float)rendery / (float)ui_root.activeHeight;
    }



    // Update is called once per frame
    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
        }

        if (Input.GetKeyUp(KeyCode.Escape))
        {
        }

        if (Input.GetKeyUp(KeyCode.Keypad0))
        {
        }

        if (Input.GetKeyUp(KeyCode.Keypad1))
        {
        }

        if (Input.GetKeyUp(KeyCode.Keypad2))
        {
        }

        if (Input.GetKeyUp(KeyCode.Keypad3))
        {
        }

        if (Input.GetKeyUp(KeyCode.Keypad4))
        {
            CallApiCouponReward();
        }

        if (Input.GetKeyUp(KeyCode.Keypad5))
        {
        }

        if (Input.GetKeyUp(KeyCode.Keypad6))
        {
        }

        if (Input.GetKeyUp(KeyCode.Keypad7))
        {
            CallApiPayOrder();
        }

        if (Input.GetKeyUp(KeyCode.Keypad8))
        {
            CallApiPayCancel();
        }

        if (Input.GetKeyUp(KeyCode.Keypad9))
        {
            CallApiPayComplete();
        }

        // Returning here skips the Alpha key checks for that frame.
        if (Input.GetKeyUp(KeyCode.KeypadPeriod))
        {
            return;
        }



        if (Input.GetKeyUp(KeyCode.Alpha1))
        {
            // Returns after the load so Alpha2 is not also handled in the same frame.
            SceneHelper.LoadScene((int)SCENE_INDEX.CookWorkshopScene);
            return;
        }


        if (Input.GetKeyUp(KeyCode.Alpha2))
        {
            SceneHelper.LoadScene((int)SCENE_INDEX.BBQWorkshopScene);
        }
    }

    public void CallApiCouponReward()
    {
        ApiCouponRewardRequest request = new ApiCouponRewardRequest();
        request.coupon_no = coupon_no;
        request.uid = coupon_uid;

        UnitySingleton<NetworkManager>.Instance.ApiCouponReward(request, (result, notify) => {

            coupon_notify = notify;
        });
    }

    /// <summary>
    /// Sends an order for product_id and store_type with an empty user id; the response is stored
    /// in order_notify for the cancel and complete calls.
    /// </summary>
    private void CallApiPayOrder()
    {
        ApiPayOrderRequest request = new ApiPayOrderRequest();
        request.product_id = product_id;
        request.store_type = store_type;
        request.user_id = string.Empty;

        UnitySingleton<NetworkManager>.Instance.ApiPayOrder(request, (result, notify) => {
            UnityDebugger.Debugger.Log(result + " - " + notify);


            order_notify = notify;
        });
    }

    /// <summary>
    /// Reads order_id from the last order response, so the keypad 7 order must have completed
    /// first.
    /// </summary>
    private void CallApiPayCancel()
    {
        ApiPayCancelRequest request = new ApiPayCancelRequest();
        request.order_id = order_notify.order_id;

        UnitySingleton<NetworkManager>.Instance.ApiPayCancel(request, (result, notify) => {
            UnityDebugger.Debugger.Log(result + " - " + notify);
        });
    }

    /// <summary>
    /// Completes the stored order with the receipt and signature fields as set in the inspector.
    /// </summary>
    private void CallApiPayComplete()
    {
        ApiPayCompleteRequest request = new ApiPayCompleteRequest();
        request.order_id = order_notify.order_id;
        request.receipt = receipt;
        request.signature = signature;

        UnitySingleton<NetworkManager>.Instance.ApiPayComplete(request, (result, notify) => {
            UnityDebugger.Debugger.Log(result + " - " + notify);
        });
    }


    /// <summary>
    /// Each key builds a new FtpClient from the host, user and password fields, so changes to them
    /// take effect on the next press; every action works on ftp_path.
    /// </summary>
    private void UpdateFTPTest()
    {
        if (Input.GetMouseButtonDown(0))
        {
        }

        if (Input.GetKeyUp(KeyCode.Escape))
        {
        }

        if (Input.GetKeyUp(KeyCode.Keypad0))
        {
        }

        if (Input.GetKeyUp(KeyCode.Keypad1))
        {
            // Uploads the text in ftp_data encoded as UTF-8.
            byte[] array = System.Text.Encoding.UTF8.GetBytes(ftp_data);

            ftp_client = new FtpClient(ftp_host, ftp_user, ftp_pass);
            ftp_client.UploadBytes(ftp_path, array);
        }

        if (Input.GetKeyUp(KeyCode.Keypad2))
        {
            ftp_client = new FtpClient(ftp_host, ftp_user, ftp_pass);
            // Downloads the file and decodes it as UTF-8.
            byte[] bytes = ftp_client.DownloadBytes(ftp_path);
            string str = System.Text.Encoding.UTF8.GetString(bytes);
        }

        if (Input.GetKeyUp(KeyCode.Keypad3))
        {
            ftp_client = new FtpClient(ftp_host, ftp_user, ftp_pass);
            ftp_client.CreateDirectory(ftp_path);
        }

        if (Input.GetKeyUp(KeyCode.Keypad4))
        {
            ftp_client = new FtpClient(ftp_host, ftp_user, ftp_pass);
            long filesize = ftp_client.GetFileSize(ftp_path);
        }

        if (Input.GetKeyUp(KeyCode.Keypad5))
        {
            ftp_client = new FtpClient(ftp_host, ftp_user, ftp_pass);
            // Lists names only, logging each entry; Keypad6 logs the detailed listing the same
            // way.
            string[] filelist = ftp_client.DirectoryListSimple(ftp_path);

            for (int i = 0; i < filelist.Length; i++)
            {
                UnityDebugger.Debugger.Log("FTP : " + filelist[i]);
            }

        }

        if (Input.GetKeyUp(KeyCode.Keypad6))
        {
            ftp_client = new FtpClient(ftp_host, ftp_user, ftp_pass);
            string[] filelist = ftp_client.DirectoryListDetailed(ftp_path);

            for (int i = 0; i < filelist.Length; i++)
            {
                UnityDebugger.Debugger.Log("FTP : " + filelist[i]);
            }

        }

        if (Input.GetKeyUp(KeyCode.Keypad7))
        {
            ftp_client = new FtpClient(ftp_host, ftp_user, ftp_pass);
            long time = ftp_client.GetFileModifiedDateTime(ftp_path);
        }

        if (Input.GetKeyUp(KeyCode.Keypad8))
        {
        }

        if (Input.GetKeyUp(KeyCode.Keypad9))
        {
        }
    }


    /// <summary>
    /// Sums the byte length of every file under the directory, including subfolders; an empty tree
    /// yields 0, and files of 100 and 250 bytes give 350. A missing directory makes GetFiles throw.
    /// </summary>
    public static long GetDirectorySize(string parentDirectory)
    {
        System.IO.FileInfo[] fi = new System.IO.DirectoryInfo(parentDirectory).GetFiles("*.*", System.IO.SearchOption.AllDirectories);
        long size = 0;
        for (int i = 0; i < fi.Length; i++)
        {
            size += fi[i].Length;
        }
        return size;
    }

    void TestAssetBundle()
    {

    }
}
