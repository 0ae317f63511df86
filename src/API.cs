/*
 * Serializable result carriers: ErrorInfo holds a success flag, numeric code and message,
 * ResultInfo adds a raw byte payload readable as UTF-8 text, and FtpUserResult tracks completion
 * and success of an FTP user operation with its client, user data and path.
 */
using UnityEngine;
using System;
using System.Text;
using UnityEngine.SceneManagement;

[System.Serializable]
public class ErrorInfo
{
    public bool success;
    public int code;
    public string msg;
}

[System.Serializable]
public class ResultInfo : ErrorInfo
{
    public const int ERROR_STATUS_OK = 0;

    /// <summary>
    /// With every default, new ResultInfo() describes success with code 0, no message and no
    /// payload.
    /// </summary>
    public ResultInfo(bool is_success = true, int error_code = ERROR_STATUS_OK, string error_msg = null, byte[] bytes = null)
    {
        success = is_success;
        code = error_code;
        msg = error_msg;
        Bytes = bytes;
    }

    public byte[] Bytes { get; set; }
    /// <summary>
    /// Decodes Bytes again on every read; nothing is cached.
    /// </summary>
    public string Text { get { return Encoding.UTF8.GetString(Bytes); } }
}

[System.Serializable]
public class FtpUserResult
{
    public bool is_complete = false;
    public bool is_success = false;

    public FtpClient ftpClient;
    public UserInfoData userInfo;
    public string ftpPath;
}
