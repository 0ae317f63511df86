/*
 * Routes the game's server calls. The Api methods start coroutines from one shared
 * ApiMessageHandler, and each reports back through a callback. The UseInfo methods store a user's
 * info record as AES-encrypted JSON under a key built from the user id. The Ftp methods store the
 * same record over FTP on a background thread: a FtpUserResult object carries the client, path and
 * data into the worker thread, which sets is_complete when done, and a coroutine polls that flag
 * each frame before calling the callback on the main thread. Init copies the app credentials and
 * request timeout into the handler.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Text;

using ApiProtocol;
using ApiProtocol.Client;

using Object = UnityEngine.Object;        

/// <summary>
/// Coroutines started by the methods below run on this component, so they stop if its GameObject is
/// deactivated or destroyed.
/// </summary>
public class NetworkManager : UnitySingleton<NetworkManager> {
    #region Ftp Data
    private const string FtpHost = "ftp://ftp.example";
    private const string FtpID = "FTP_USER_PLACEHOLDER";
    private const string FtpPW = "FTP_PASSWORD_PLACEHOLDER";
    #endregion

    #region Constructor
    /// <summary>
    /// Copied into the shared handler in Init.
    /// </summary>
    public const int HTTP_REQUEST_TIMEOUT = 45;
    public const string AppID = "APP_ID_PLACEHOLDER";
    public const string AppKey = "APP_KEY_PLACEHOLDER";
    #endregion

    #region ApiMessageHandler
    // api message handler
    ApiMessageHandler apiMessageHandler = new ApiMessageHandler();

    /// <summary>
    /// Each Api wrapper from here to ApiCouponReward only starts the handler's matching coroutine
    /// on this component. The caller builds the request, and onComplete receives the result and the
    /// typed notify once the coroutine delivers them.
    /// </summary>
    public void ApiPayOrder(
        ApiPayOrderRequest request, 
        Action<ApiResult, ApiPayOrderNotify> onComplete
    ) {
        StartCoroutine(apiMessageHandler.ApiPayOrder(request, onComplete));
    }    

    public void ApiPayCancel(
        ApiPayCancelRequest request, 
        Action<ApiResult, ApiPayCancelNotify> onComplete
    ) {
        StartCoroutine(apiMessageHandler.ApiPayCancel(request, onComplete));
    }    

    public void ApiPayComplete(
        ApiPayCompleteRequest request, 
        Action<ApiResult, ApiPayCompleteNotify> onComplete
    ) {
        StartCoroutine(apiMessageHandler.ApiPayComplete(request, onComplete));
    }

    public void ApiDataPush(
        ApiDataPushRequest request, 
        Action<ApiResult, BaseNotify> onComplete
    ) {
        StartCoroutine(apiMessageHandler.ApiDataPush(request, onComplete));
    }    

    public void ApiDataPull(
        ApiDataPullRequest request, 
        Action<ApiResult, ApiDataPullNotify> onComplete
    ) {
        StartCoroutine(apiMessageHandler.ApiDataPull(request, onComplete));
    }

    public void ApiCouponReward(
        ApiCouponRewardRequest request,
        Action<ApiResult, ApiCouponRewardNotify> onComplete
    ) {
        StartCoroutine(apiMessageHandler.ApiCouponReward(request, onComplete));
    }
    
    // upload log message 
    public void LogMessageFlush(Action<ApiResult> onComplete = null) {
        // The client info string has three comma-separated fields: a fixed leading field, then the
        // device model and the operating system as reported by Unity.
        string clientInfo = string.Format(
            "{0}, {1}, {2}", "1.2.6", 
            SystemInfo.deviceModel, SystemInfo.operatingSystem
        );
        
        StartCoroutine(apiMessageHandler.LogMessageFlush(clientInfo, onComplete));
    }

    // write log message
    public void LogMessageWrite(string log_type, string message, string stackTrace) {
        // No coroutine is started here; LogMessageFlush is the call that starts one for the log
        // upload.
        apiMessageHandler.LogMessageWrite(log_type, message, stackTrace);
    }
    #endregion

    #region Ftp
    public void FtpUseInfoUpload(string user_id, UserInfoData userinfo, Action<FtpUserResult> onComplete) {
        // Colons become underscores before the id goes into the remote file name, so "a:b" maps to
        // "a_b_userinfo.dat"; ids that differ only by ':' versus '_' share one file.
        user_id = user_id.Replace(":", "_");

        FtpUserResult ftpResult = new FtpUserResult();
        ftpResult.is_complete = false;
        // Each call creates its own FtpClient and result object; the result object is the only
        // thing the worker thread and the polling coroutine share.
        ftpResult.ftpClient = new FtpClient(FtpHost, FtpID, FtpPW);
        ftpResult.userInfo = userinfo;
        ftpResult.ftpPath = string.Format("{0}_userinfo.dat", user_id);
        
        Thread ftpThread = new Thread(new ParameterizedThreadStart(FtpUserInfoUploadProc));
        // A background thread does not keep the process alive on exit.
        ftpThread.IsBackground = true;
        ftpThread.Start(ftpResult);

        // onComplete runs from the coroutine on the main thread after the worker sets is_complete,
        // never from the worker thread itself.
        StartCoroutine(FtpThreadCheck(ftpResult, () => {
            if(onComplete != null) {
                onComplete(ftpResult);
            }
        }));
    }

    public void FtpUserInfoDownload(string user_id, Action<FtpUserResult> onComplete) {
        user_id = user_id.Replace(":", "_");

        FtpUserResult ftpResult = new FtpUserResult();
        ftpResult.is_complete = false;
        ftpResult.ftpClient = new FtpClient(FtpHost, FtpID, FtpPW);
        ftpResult.userInfo = null;
        ftpResult.ftpPath = string.Format("{0}_userinfo.dat", user_id);

        Thread ftpThread = new Thread(new ParameterizedThreadStart(FtpUserInfoDownloadProc));
        ftpThread.IsBackground = true;
        ftpThread.Start(ftpResult);

        StartCoroutine(FtpThreadCheck(ftpResult, () => {
            if(onComplete != null) {
                onComplete(ftpResult);
            }
        }));
    }    

    /// <summary>
    /// Runs on the worker thread. It serializes userInfo to JSON, AES-encrypts the UTF-8 bytes with
    /// a 256-bit setting and uploads them to ftpPath. is_success follows the client's IsError flag;
    /// on an exception it is left as it was, and is_complete is set in every case so the polling
    /// coroutine always finishes.
    /// </summary>
    private void FtpUserInfoUploadProc(object ftp_result) {
        FtpUserResult ftpResult = (FtpUserResult)ftp_result;
        FtpClient cli = ftpResult.ftpClient;

        try {
            // 사용자 정보저장
            string jsonString = JsonHelper.SerializeObject(ftpResult.userInfo);
            byte[] encrypt = CryptUtil.AesEncrypt(Encoding.UTF8.GetBytes(jsonString), "CRYPT_KEY_PLACEHOLDER", 256);
            cli.UploadBytes(ftpResult.ftpPath, encrypt);
            ftpResult.is_success = (cli.IsError == false);
        }
        catch(Exception) {
        }

        ftpResult.is_complete = true;
    }

    /// <summary>
    /// Runs on the worker thread and resets userInfo and is_success first, so an exception or an
    /// unexpected reply reports failure with no data.
    /// </summary>
    private void FtpUserInfoDownloadProc(object ftp_result) {
        FtpUserResult ftpResult = (FtpUserResult)ftp_result;
        FtpClient cli = ftpResult.ftpClient;

        ftpResult.userInfo = null;
        ftpResult.is_success = false;

        try {
            byte[] decrypt = cli.DownloadBytes(ftpResult.ftpPath);
            if(cli.IsError) {
                // FTP reply 550 (file unavailable) counts as success with null userInfo, so a
                // missing file reports success while other errors report failure.
                if((int)cli.ResponseCode == 550) {
                    ftpResult.is_success = true;
                }
            }
            else if(decrypt != null) {
                byte[] bytes = CryptUtil.AesDecrypt(decrypt, DataManager.CRYPT_PASS, 256);
                string jsonString = Encoding.UTF8.GetString(bytes);
                ftpResult.userInfo = JsonHelper.DeserializeObject<UserInfoData>(jsonString);
                ftpResult.is_success = true;
            }
        }
        catch(Exception) {
        }

        // Set last, after userInfo and is_success, because the polling coroutine reads those
        // fields as soon as it sees this flag.
        ftpResult.is_complete = true;
    }


    /// <summary>
    /// Waits one frame, then polls is_complete once per frame, then waits one more frame before
    /// calling onFinish. It has no timeout of its own.
    /// </summary>
    IEnumerator FtpThreadCheck(FtpUserResult ftpresult, Action onFinish) {
         yield return null;

         while(ftpresult.is_complete == false) {
             yield return null;
         }
         yield return null;

        if(onFinish != null) {
            onFinish();
        }
     }    
     #endregion
    
    // init 
    protected override void Init() {
        // Copies the class constants into the shared handler.
        apiMessageHandler.SetAppKey(NetworkManager.AppID, NetworkManager.AppKey);
        apiMessageHandler.HTTP_REQUEST_TIMEOUT = NetworkManager.HTTP_REQUEST_TIMEOUT;
    }  

    #region UseInfo
    /// <summary>
    /// Stores the record through ApiDataPush under the key "&lt;id&gt;_userinfo", so user "a:b"
    /// gives the key "a_b_userinfo". The JSON is AES-encrypted into a base64 string for the
    /// request.
    /// </summary>
    public void UseInfoUpload(string user_id, UserInfoData userinfo, 
        Action<ApiResult, BaseNotify> onComplete
    ) {
        // : => _, remove
        user_id = user_id.Replace(":", "_");
        
        // 사용자 정보저장
        string jsonString = JsonHelper.SerializeObject(userinfo);
        string cryptBase64 = CryptUtil.AesEncryptBase64(jsonString, "CRYPT_KEY_PLACEHOLDER");

        ApiDataPushRequest request = new ApiDataPushRequest();
        request.key = string.Format("{0}_userinfo", user_id);
        request.base64 = cryptBase64;

        ApiDataPush(request, onComplete);
    }
    
    /// <summary>
    /// Reads the record stored by UseInfoUpload, using the same "&lt;id&gt;_userinfo" key.
    /// </summary>
    public void UserInfoDownload(string user_id, 
        Action<ApiResult, UserInfoData> onComplete
    ) {
        // : => _, remove
        user_id = user_id.Replace(":", "_");

        ApiDataPullRequest request = new ApiDataPullRequest();
        request.key = string.Format("{0}_userinfo", user_id);
        ApiDataPull(request, (
            ApiResult result, 
            ApiDataPullNotify notify
        ) => {
            UserInfoData userInfo = null;
            // Decrypts only when the call succeeded and returned data. Otherwise onComplete still
            // runs with the original result and a null UserInfoData, so a missing record and a
            // failed call both give null.
            if(result.IsSuccess() == true && string.IsNullOrEmpty(notify.base64) == false) {
                string text = CryptUtil.AesDecryptBase64(notify.base64, "CRYPT_KEY_PLACEHOLDER");
                userInfo = JsonHelper.DeserializeObject<UserInfoData>(text);
            }
            if(onComplete != null) {
                onComplete(result, userInfo);
            }
        });
    }
    #endregion       
}
