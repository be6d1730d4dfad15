/*
 * Schedules Android local notifications through ELANNotification and keeps one notification object
 * per NotificationType slot, so scheduling the same type again reuses that object. The constructor
 * gives every slot after the first a persistent integer key from PlayerPrefs, creating and saving
 * one when none is stored. ScheduleLocalNotification builds the slot's notification with that key.
 * Slot 0 has no stored key and serves DebugReusableNotification.
 */
using UnityEngine;
using System;

public class AndroidNotification : NotificationHandler
{
	/// <summary>
	/// Indexed by (int)NotificationType; an entry is created on first use and kept for later calls.
	/// </summary>
	private ELANNotification[] notifications = new ELANNotification[(int)NotificationType.MAX];

    private int[] notificationKeys = new int[(int)NotificationType.MAX];

	public AndroidNotification ()
	{
        string[] notificationKeyStrings = new string[] { string.Empty, "ENERGY_NOTIFY_KEY", "ONEDAY_NOTIFY_KEY", "SEVEN_DAY_NOTIFY_KEY", "MONTH_NOTIFY_KEY"};
        notificationKeys[0] = 0;

        for (int i = 1; i < (int)NotificationType.MAX; i++) {
            notificationKeys[i] = PlayerPrefs.GetInt(notificationKeyStrings[i], 0);
            if (notificationKeys[i] == 0) {
                // A stored 0 means no key yet, so one is built from elapsed time in milliseconds
                // plus a random offset below Int32.MaxValue / 2, and saved at once so later runs
                // read the same key.
                notificationKeys[i] = (int)(Time.time * 1000) + UnityEngine.Random.Range(0, Int32.MaxValue / 2);
                PlayerPrefs.SetInt(notificationKeyStrings[i], notificationKeys[i]);
            }
        }

        PlayerPrefs.Save();
    }

    public override void DebugReusableNotification(string message, DateTime fireDate)
	{
		if (notifications[0] == null) {
			notifications[0] = new ELANNotification();
		}

		notifications[0].title = ObriTro.Service.Get<LocalizationService>().GetLocalizedText( "GAME_TITLE" );
		notifications[0].fullClassName = "com.unity.plugin.overrideActivity";
		notifications[0].message = message;
		notifications[0].useSound = true;
		notifications[0].setFireDate (fireDate);
		notifications[0].send ();
	}

	public override void ScheduleLocalNotification(NotificationHandler.NotificationType type, string message, DateTime fireDate)
	{
        int notificationIndex = (int)type;
        if (notifications[notificationIndex] == null) {
            // Slot 0 keeps key 0 from the constructor and so always takes the keyless constructor.
            if (notificationKeys[notificationIndex] == 0) {
                notifications[notificationIndex] = new ELANNotification();
            } else {
                notifications[notificationIndex] = new ELANNotification(notificationKeys[notificationIndex]);
            }
        }
        ELANNotification notification = notifications[notificationIndex];
		notification.title = ObriTro.Service.Get<LocalizationService>().GetLocalizedText( "GAME_TITLE" );
		notification.fullClassName = "com.unity.plugin.overrideActivity";
		notification.message = message;
		notification.useSound = true;
		notification.setFireDate (fireDate);
		notification.send ();
		// The base handler receives the same call after the Android notification is sent.
		base.ScheduleLocalNotification(type, message, fireDate);
	}

	public override void ClearAllLocalNotifications()
	{
		ELANManager.CancelAllNotifications ();
	}
}
