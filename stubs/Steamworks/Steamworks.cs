// Stand-in for Steamworks.NET (namespace Steamworks) and its global SteamManager helper: Steam is not
// running, so SteamManager.Initialized is false, no DLC is installed and achievements are not stored.
// Only a test's own call to SteamManager.StartForTest changes that.
using System.Collections.Generic;
using Steamworks;

public static class SteamManager
{
    static bool s_running;

    public static bool Initialized { get { return s_running; } }

    /// <summary>For tests only: Steam runs, with these DLC app ids installed.</summary>
    public static void StartForTest(params uint[] installedDlc)
    {
        s_running = true;
        SteamApps.s_installedDlc = new HashSet<uint>(installedDlc);
        SteamUserStats.Achievements.Clear();
    }

    /// <summary>For tests only: back to Steam not running.</summary>
    public static void StopForTest()
    {
        s_running = false;
        SteamApps.s_installedDlc = new HashSet<uint>();
        SteamUserStats.Achievements.Clear();
    }
}

namespace Steamworks
{
    public struct AppId_t
    {
        public uint m_AppId;
        public AppId_t(uint value) { m_AppId = value; }
    }

    public static class SteamApps
    {
        internal static HashSet<uint> s_installedDlc = new HashSet<uint>();

        public static bool BIsDlcInstalled(AppId_t appID) { return SteamManager.Initialized && s_installedDlc.Contains(appID.m_AppId); }
    }

    public static class SteamUserStats
    {
        /// <summary>The achievement names set while Steam runs, in order, for a test to read.</summary>
        public static readonly List<string> Achievements = new List<string>();

        public static bool SetAchievement(string pchName)
        {
            if (!SteamManager.Initialized) return false;
            if (!Achievements.Contains(pchName)) Achievements.Add(pchName);
            return true;
        }

        public static bool StoreStats() { return SteamManager.Initialized; }
    }

    // Only declared as field types by the program, never created: Steam calls nothing back here.
    public class Callback<T> where T : struct { }
    public struct MicroTxnAuthorizationResponse_t { }
    public struct GameOverlayActivated_t { }
    public struct UserStatsReceived_t { }
    public struct UserStatsStored_t { }
    public struct UserAchievementStored_t { }
}
