// Stand-in for the Android runtime-permission plugin (global AndroidPermissionsManager /
// AndroidPermissionCallback): off Android every permission counts as granted.
using System;

public class AndroidPermissionCallback
{
    readonly Action<string> m_onGranted;
    readonly Action<string> m_onDenied;

    public AndroidPermissionCallback(Action<string> onGrantedCallback, Action<string> onDeniedCallback)
    {
        m_onGranted = onGrantedCallback;
        m_onDenied = onDeniedCallback;
    }

    public void OnPermissionGranted(string permissionName) { if (m_onGranted != null) m_onGranted(permissionName); }
    public void OnPermissionDenied(string permissionName) { if (m_onDenied != null) m_onDenied(permissionName); }
}

public static class AndroidPermissionsManager
{
    public static bool IsPermissionGranted(string permissionName) { return true; }

    /// <summary>Answers each permission at once as granted.</summary>
    public static void RequestPermission(string[] permissionNames, AndroidPermissionCallback callback)
    {
        foreach (string name in permissionNames)
        {
            if (IsPermissionGranted(name)) callback.OnPermissionGranted(name);
            else callback.OnPermissionDenied(name);
        }
    }
}
