/*
 * Wraps a native Android notification plugin in a singleton. SetLocalNotification builds and
 * schedules one notification and returns its id, which a caller keeps for CancelNotificationId.
 * The other methods cancel every notification or list pending ones through the same plugin
 * manager.
 */
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine;

public class LocalNotiManager : UnitySingleton<LocalNotiManager>
{

    public LocalNotiManager() { }

    protected override void Init()
    {

    }



    #region ======= UNITY NOTIFICATION LIBRARY CALLBACK

    public void LocalNotiInit()
    {
    }

    private void OnNotificationScheduleResult(SA.Common.Models.Result res)
    {
        string status = string.Empty;

        // The scheduling result only picks a status message here.
        if (res.IsSucceeded)
        {
            status = "Notification was successfully scheduled";
        }
        else //실패시 알림
        {
            status = "Notification scheduling failed";
        }
    }

    private void OnNotificationIdLoaded(int notificationId)
    {
    }

    #endregion

    /// <summary>
    /// 로컬알림 등록, 새로운 아이디번호와 기존 아이디번호
    /// </summary>
    public int SetLocalNotification(string title, string message, int time, int localNotiID = -1, bool isSilent = false)
    {
        int notiIDResult = -1;

        // -1 marks "no id": the default draws the next id from the plugin's factory, while passing
        // 7 schedules under 7 and returns 7.
        if (localNotiID == -1) //번호 없을 경우 새로운 번호 발행
        {
            notiIDResult = SA.Common.Util.IdFactory.NextId;
        }
        else //번호 있을경우
        {
            notiIDResult = localNotiID;
        }

        AndroidNotificationBuilder notificationBuilder = new AndroidNotificationBuilder(notiIDResult, title, message, time);
        notificationBuilder.SetIconName("iclauncher");

        // Only one of these builder calls runs. Silent notifications use SetSilentNotification,
        // and all others go through SetVibration.
        if (isSilent)
            notificationBuilder.SetSilentNotification();
        else
            notificationBuilder.SetVibration(isSilent);

        // The notification is not displayed while the app is in the foreground.
        notificationBuilder.ShowIfAppIsForeground(false);


        // If no manager instance exists, nothing is scheduled, but the id is still returned.
        if ((AndroidNotificationManager.Instance) != null)
        {
            AndroidNotificationManager.Instance.ScheduleLocalNotification(notificationBuilder);
        }

        return notiIDResult;
    }

    /// <summary>
    /// 지역알림 취소
    /// </summary>
    /// <param name="id"></param>
    public void CancelNotificationId(int id)
    {
        //해당 아이디 지역 알림 삭제
        AndroidNotificationManager.Instance.CancelLocalNotification(id, true);
    }

    /// <summary>
    /// 지역 알림 전체 취소
    /// </summary>
    public void CancelAllNotification()
    {
        AndroidNotificationManager.Instance.CancelAllLocalNotifications();
    }

    /// <summary>
    /// includeAll goes to the plugin unchanged.
    /// </summary>
    public List<LocalNotificationTemplate> LoadPendingNoti_AOS(bool includeAll)
    {
        return AndroidNotificationManager.Instance.LoadPendingNotifications(includeAll);
    }

    public List<ISN_LocalNotification> LoadPendingNoti_IOS(bool includeAll)
    {
        return null;
    }



    void OnDestroy()
    {
    }



}
