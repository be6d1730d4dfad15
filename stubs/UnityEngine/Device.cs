// Stand-in for the Unity engine's device side: Screen (a desktop window whose size and mode the
// scripts set, kept from one start to the next), SystemInfo, QualitySettings and the Android Java
// bridge, which does nothing off Android: its calls return default values.
using System;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public enum ScreenOrientation { LandscapeLeft = 3, AutoRotation = 5 }

    public sealed class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public static class Screen
    {
        // As Unity's desktop player does, the size and mode are kept in PlayerPrefs from one start to the next.
        const string WidthKey = "Screenmanager Resolution Width", HeightKey = "Screenmanager Resolution Height", FullScreenKey = "Screenmanager Is Fullscreen mode";

        public static int width { get { return PlayerPrefs.GetInt(WidthKey, 1280); } }
        public static int height { get { return PlayerPrefs.GetInt(HeightKey, 720); } }
        public static bool fullScreen { get { return PlayerPrefs.GetInt(FullScreenKey) == 1; } set { PlayerPrefs.SetInt(FullScreenKey, value ? 1 : 0); } }
        /// <summary>The desktop's own resolution.</summary>
        public static Resolution currentResolution { get { return new Resolution { width = 1920, height = 1080 }; } }
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            PlayerPrefs.SetInt(WidthKey, Math.Max(1, width)); PlayerPrefs.SetInt(HeightKey, Math.Max(1, height)); fullScreen = fullscreen;
        }
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        public static bool autorotateToPortrait { get; set; } = true;
        public static bool autorotateToPortraitUpsideDown { get; set; } = true;
        public static bool autorotateToLandscapeLeft { get; set; } = true;
        public static bool autorotateToLandscapeRight { get; set; } = true;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public static class SystemInfo
    {
        /// <summary>A stable id for this machine and data folder: the same every run with the same persistentDataPath.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "|" + Application.persistentDataPath));
                return Convert.ToHexString(hash).ToLowerInvariant();
            }
        }
    }

    public static class QualitySettings
    {
        static readonly string[] s_names = { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };
        static int s_level = 5;

        public static int GetQualityLevel() { return s_level; }
        public static void SetQualityLevel(int index) { s_level = Mathf.Clamp(index, 0, s_names.Length - 1); }
    }

    /// <summary>The Java side of Android. Off Android there is none: calls return default values.</summary>
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) { }
        public void Call(string methodName, params object[] args) { }
        public T Call<T>(string methodName, params object[] args) { return default(T); }
        public T CallStatic<T>(string methodName, params object[] args) { return default(T); }
        public T GetStatic<T>(string fieldName) { return default(T); }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
