// Stand-in for Ultimate Mobile local notifications (UM_NotificationController): keeps the scheduled notifications in a list.
using System;
using System.Collections.Generic;

public class UM_PendingNotification
{
	public int Id;
	public string Title;
	public string Message;
	public DateTime DueUtc;
}

public class UM_NotificationController
{
	private static UM_NotificationController _instance;
	private int _lastId;

	public static UM_NotificationController Instance
	{
		get
		{
			if (_instance == null)
				_instance = new UM_NotificationController();
			return _instance;
		}
	}

	// Notifications scheduled and not cancelled, for the host and tests to read.
	public readonly List<UM_PendingNotification> Pending = new List<UM_PendingNotification>();

	public int ScheduleLocalNotification(string title, string message, int seconds)
	{
		_lastId++;
		Pending.Add(new UM_PendingNotification
		{
			Id = _lastId,
			Title = title,
			Message = message,
			DueUtc = DateTime.UtcNow.AddSeconds(seconds),
		});
		return _lastId;
	}

	public void CancelAllLocalNotifications()
	{
		Pending.Clear();
	}

	// Host/test side: forget every notification (between tests).
	public static void Reset()
	{
		_instance = null;
	}
}
