using System;

/// <summary>
/// Base handler: scheduling only logs and the rest are no-ops. Platform subclasses override the
/// virtual members.
/// </summary>
public class NotificationHandler {
	public enum NotificationType
	{
		DEFAULT,
		ENERGY,
		ONE_DAY,
		SEVEN_DAY,
		MONTH,
		MAX
	}

	public NotificationHandler() {}
	
	public virtual void DebugReusableNotification(string message, DateTime fireDate) {}

	public virtual void ScheduleLocalNotification(NotificationType type, string message, DateTime fireDate) {		
        D.Log(string.Format("Scheduling notification {0} at {1} : {2}", type, fireDate.ToString(), message));
	}
	
	public virtual void ClearAllLocalNotifications() {}			
	/// <summary>
	/// Order is energy first, then come-back. The story has no energy, so only the reminders to come
	/// back are set, through the platform's ClearAll and Schedule.
	/// </summary>
	public virtual void ReschedAllLocalNotifications() {
		ReschedNotificationForEnergyFull ();
		ReschedNotificationForComeBackAndPlay ();
	}

	/// <summary>
	/// Replaces the pending reminders with new ones a day, a week and a month from now.
	/// </summary>
	protected void ReschedNotificationForComeBackAndPlay()
	{
		ClearAllLocalNotifications();
		string message = ObriTro.Service.Get<LocalizationService>().GetLocalizedText("COME_BACK_TEXT");
		ScheduleLocalNotification(NotificationType.ONE_DAY, message, DateTime.Now.AddDays(1));
		ScheduleLocalNotification(NotificationType.SEVEN_DAY, message, DateTime.Now.AddDays(7));
		ScheduleLocalNotification(NotificationType.MONTH, message, DateTime.Now.AddMonths(1));
	}

	protected void ReschedNotificationForEnergyFull()
	{
	}
}
