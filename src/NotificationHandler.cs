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
	/// Order is energy first, then come-back. Both are empty here, so a subclass must override them
	/// to have any effect.
	/// </summary>
	public virtual void ReschedAllLocalNotifications() {
		ReschedNotificationForEnergyFull ();
		ReschedNotificationForComeBackAndPlay ();
	}

	protected void ReschedNotificationForComeBackAndPlay()
	{
	}

	protected void ReschedNotificationForEnergyFull()
	{
	}
}
