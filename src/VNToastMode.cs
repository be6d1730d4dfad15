/// <summary>
/// The toasts that stay up until their mode ends: auto-next, skip and a quick time event. They
/// match the negative durations -1, -2 and -3 of VNToastScript.InitiateNewNotification.
/// </summary>
public enum VNToastMode
{
    Next,
    Skip,
    QTE,
}
