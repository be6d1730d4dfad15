// Stand-in for the ELAN Android local-notification plugin (global ELANManager / ELANNotification): nothing
// is shown; what is scheduled and what is cancelled is logged and kept in public lists a test can read.
using System;
using System.Collections.Generic;

public class ELANNotification
{
    static int s_nextId = 1;

    public int ID;
    public string title;
    public string message;
    public string fullClassName;
    public bool useSound;
    public DateTime fireDate;

    public ELANNotification() : this(s_nextId++) { }
    public ELANNotification(int id) { ID = id; }

    public void setFireDate(DateTime date) { fireDate = date; }

    /// <summary>Schedules a copy of this notification; one already pending with the same id is replaced.</summary>
    public void send() { ELANManager.Schedule((ELANNotification)MemberwiseClone()); }
}

public static class ELANManager
{
    /// <summary>Pending notifications, one per id, in the order they were scheduled.</summary>
    public static readonly List<ELANNotification> Scheduled = new List<ELANNotification>();
    /// <summary>Notifications cancelled while pending.</summary>
    public static readonly List<ELANNotification> Cancelled = new List<ELANNotification>();

    internal static void Schedule(ELANNotification notification)
    {
        Scheduled.RemoveAll(n => n.ID == notification.ID);
        Scheduled.Add(notification);
        UnityEngine.Debug.Log("Notification scheduled: " + Describe(notification));
    }

    public static void CancelAllNotifications()
    {
        foreach (ELANNotification n in Scheduled) UnityEngine.Debug.Log("Notification cancelled: " + Describe(n));
        Cancelled.AddRange(Scheduled);
        Scheduled.Clear();
    }

    static string Describe(ELANNotification n)
    {
        return "#" + n.ID + " \"" + n.title + "\" \"" + n.message + "\" at " + n.fireDate.ToString("u") + (n.useSound ? " with sound" : "");
    }
}
