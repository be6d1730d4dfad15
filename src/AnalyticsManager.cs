/*
 * Static analytics hooks; Init and trackInstall have empty bodies and do nothing when called.
 */
using ObriTro;
using UnityEngine;

public static class AnalyticsManager
{
    public static void Init()
    {
    }

    public static void trackInstall()
    {
    }

}
