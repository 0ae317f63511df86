// Stand-in for Stan's Assets local notifications (AndroidNotificationManager, SA.Common.*): scheduled notifications are kept in a list and logged.
using System.Collections.Generic;
using UnityEngine;

namespace SA.Common.Pattern
{
	class StandInMarker { }
}

namespace SA.Common.Models
{
	public class Result
	{
		public bool IsSucceeded { get; internal set; }
	}
}

namespace SA.Common.Util
{
	public static class IdFactory
	{
		static int _last;
		public static int NextId { get { return ++_last; } }
	}
}

public class AndroidNotificationBuilder
{
	internal int id, time;
	internal string title, message, iconName;
	internal bool silent, vibration, showIfForeground = true;

	public AndroidNotificationBuilder(int id, string title, string message, int time)
	{
		this.id = id; this.title = title; this.message = message; this.time = time;
	}

	public void SetIconName(string name) { iconName = name; }
	public void SetSilentNotification() { silent = true; }
	public void SetVibration(bool vibration) { this.vibration = vibration; }
	public void ShowIfAppIsForeground(bool show) { showIfForeground = show; }
}

public class LocalNotificationTemplate
{
	public int Id { get; internal set; }
	public string Title { get; internal set; }
	public string Message { get; internal set; }
	/// <summary>Seconds from scheduling to firing, as given.</summary>
	public int Delay { get; internal set; }
}

public class ISN_LocalNotification
{
}

public class AndroidNotificationManager
{
	static AndroidNotificationManager _instance = new AndroidNotificationManager();
	static AndroidNotificationManager() { Engine.Resetting += () => _instance = new AndroidNotificationManager(); }
	public static AndroidNotificationManager Instance { get { return _instance; } }

	List<LocalNotificationTemplate> _pending = new List<LocalNotificationTemplate>();

	public void ScheduleLocalNotification(AndroidNotificationBuilder builder)
	{
		Debug.Log("[Notifications] schedule #" + builder.id + " in " + builder.time + " s: " + builder.title + " / " + builder.message);
		CancelLocalNotification(builder.id, false);
		// Nothing is ever shown: the entry only waits in the list until it is cancelled, whereas
		// on a device the plugin posts an Android notification after the delay.
		_pending.Add(new LocalNotificationTemplate { Id = builder.id, Title = builder.title, Message = builder.message, Delay = builder.time });
	}

	public void CancelLocalNotification(int id, bool clearFromPrefs = true)
	{
		if (_pending.RemoveAll(n => n.Id == id) > 0) Debug.Log("[Notifications] cancel #" + id);
	}

	public void CancelAllLocalNotifications()
	{
		Debug.Log("[Notifications] cancel all (" + _pending.Count + ")");
		_pending.Clear();
	}

	public List<LocalNotificationTemplate> LoadPendingNotifications(bool includeAll = false)
	{
		return new List<LocalNotificationTemplate>(_pending);
	}
}
