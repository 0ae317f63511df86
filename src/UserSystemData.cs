/*
 * Per-user system state stored under short JSON keys: the sync platform and id, a mailbox id, a
 * share flag, a sign-in flag and the theme ids whose popup has been shown. showThemePopup is
 * created lazily, and each theme id is recorded at most once.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

[Serializable]
public class UserSystemData
{
    [Newtonsoft.Json.JsonProperty("US0")] public PLATFORM_KIND syncPlatform;
    [Newtonsoft.Json.JsonProperty("US1")] public string syncID;
    [Newtonsoft.Json.JsonProperty("US2")] public int mailBoxId;
    [Newtonsoft.Json.JsonProperty("US3")] public bool fbShare;
    [Newtonsoft.Json.JsonProperty("US4")] public bool isGpgsSingInNo;
    [Newtonsoft.Json.JsonProperty("US5")] public List<int> showThemePopup;

    public void SetMailBoxId(int id)
    {
        mailBoxId = id;
    }

    public void SetFbShare(bool value)
    {
        fbShare = value;
    }

    public void SetShowThemePopup(int themeId)
    {
        if (showThemePopup == null)
            showThemePopup = new List<int>();

        if (showThemePopup.Contains(themeId) == false)
            showThemePopup.Add(themeId);
    }

    /// <summary>
    /// A null list means no theme was recorded, so this returns false and creates an empty list as
    /// a side effect.
    /// </summary>
    public bool IsShowThemePopup(int themeId)
    {
        if (showThemePopup == null)
        {
            showThemePopup = new List<int>();
            return false;
        }

        if (showThemePopup.Contains(themeId))
            return true;

        return false;
    }
}
