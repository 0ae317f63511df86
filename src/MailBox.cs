/*
 * Decides whether a server mailbox entry should reach the current user. It checks the entry's id
 * against the last one handled, then the time window, then the recipient list.
 */
using System;
using System.Collections.Generic;

[Serializable]
// 메일박스 서버 json
public class MailBox
{
    public DateTime DtStart;
    public DateTime DtEnd;
    public int MailBoxId;
    public List<string> UserIds;
    public List<MAILBOX_ITEM> ItemIds;
    public List<int> ItemCnt;

    public bool IsValidMail()
    {
        // Ids at or below the stored mailBoxId count as already handled, so only newer mailboxes
        // pass.
        if ( MailBoxId <= UnitySingleton<AppManager>.Instance.UserSystem.mailBoxId )
            return false;

        long now = UnitySingleton<AppManager>.Instance.Now.Ticks;

        if ( DtStart.Ticks > now || DtEnd.Ticks < now )
            return false;

        if ( UserIds == null || UserIds.Count == 0 )
            return false;

        // A first entry of "All" addresses everyone, so the per-user check is skipped.
        if ( UserIds[0].Equals("All" ) )
        {
            return true;
        }

        string id = UnitySingleton<SocialManager>.Instance.UserID;
        string fbid = UnitySingleton<FacebookManager>.Instance._userId;

        // With neither a social nor a Facebook id, no recipient can match.
        if ( string.IsNullOrEmpty(id) && string.IsNullOrEmpty(fbid) )
            return false; 

        for ( int i = 0; i < UserIds.Count; ++i )
        {
            if ( UserIds[i].Equals(id) || UserIds[i].Equals(fbid) )
                return true;
        }

        return false;
    }
}
