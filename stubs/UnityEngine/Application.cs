// Stand-in for the Unity engine's Application, PlayerPrefs (kept in a file under persistentDataPath) and
// Debug (written to standard error; exceptions are also kept for the host).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's Application, PlayerPrefs and Debug without the engine: paths sit under the
    /// temp folder and the program folder, preferences live in a dictionary that Save writes as a
    /// tab-separated file and Load reads back, and log lines print only when an environment switch
    /// is set.
    /// </summary>
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Application
    {
        internal static string s_persistentDataPath = Path.Combine(Path.GetTempPath(), "standin-data");
        internal static string s_dataPath = AppContext.BaseDirectory.TrimEnd('/', '\\');
        internal static bool s_quitRequested;

        public static string persistentDataPath { get { return s_persistentDataPath; } }
        public static string dataPath { get { return s_dataPath; } }
        public static string streamingAssetsPath { get { return s_dataPath + "/StreamingAssets"; } }
        public static string temporaryCachePath { get { return s_persistentDataPath + "/Cache"; } }
        /// <summary>
        /// This is fixed at LinuxPlayer whatever the host runs on, unlike Unity, which reports the
        /// real platform.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static bool isPlaying { get { return true; } }
        public static bool runInBackground { get; set; }
        public static int targetFrameRate { get; set; } = -1;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static string loadedLevelName { get { return SceneManagement.SceneManager.GetActiveScene().name; } }

        /// <summary>URLs asked to open are kept, as the host has no browser or file manager.</summary>
        public static readonly List<string> OpenedUrls = new List<string>();
        public static void OpenURL(string url) { OpenedUrls.Add(url); Debug.Log("OpenURL " + url); }
        /// <summary>
        /// This only raises a flag for the host to read, where a Unity player would shut down.
        /// </summary>
        public static void Quit() { s_quitRequested = true; }
        public static void LoadLevel(string name) { SceneManagement.SceneManager.LoadScene(name); }
        public static AsyncOperation LoadLevelAsync(string name) { return SceneManagement.SceneManager.LoadSceneAsync(name); }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, object> s_values = new Dictionary<string, object>();
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

        internal static void Load()
        {
            s_values = new Dictionary<string, object>();
            if (!File.Exists(FilePath)) return;
            foreach (string line in File.ReadAllLines(FilePath))
            {
                string[] parts = line.Split(new[] { '\t' }, 3);
                if (parts.Length < 3) continue;
                string value = Uri.UnescapeDataString(parts[2]);
                s_values[Uri.UnescapeDataString(parts[1])] = parts[0] == "i" ? int.Parse(value)
                    : parts[0] == "f" ? float.Parse(value, System.Globalization.CultureInfo.InvariantCulture) : (object)value;
            }
        }

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllLines(FilePath, s_values.Select(p =>
                (p.Value is int ? "i" : p.Value is float ? "f" : "s") + "\t" + Uri.EscapeDataString(p.Key) + "\t"
                + Uri.EscapeDataString(Convert.ToString(p.Value, System.Globalization.CultureInfo.InvariantCulture))));
        }

        public static bool HasKey(string key) { return s_values.ContainsKey(key); }
        public static void DeleteKey(string key) { s_values.Remove(key); }
        public static void SetInt(string key, int value) { s_values[key] = value; }
        public static void SetFloat(string key, float value) { s_values[key] = value; }
        public static void SetString(string key, string value) { s_values[key] = value ?? ""; }
        public static int GetInt(string key, int defaultValue = 0) { return s_values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0f) { return s_values.TryGetValue(key, out object v) && v is float f ? f : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return s_values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
    }

    public static class Debug
    {
        public static void Log(object message) { Write("Log", message); }
        public static void Log(object message, Object context) { Log(message); }
        public static void LogWarning(object message) { Write("Warning", message); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogError(object message) { Write("Error", message); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogException(Exception exception) { Host.Exceptions.Add(exception); Console.Error.WriteLine("[Exception] " + exception); }
        public static void LogException(Exception exception, Object context) { LogException(exception); }
        /// <summary>
        /// This does nothing here, while in Unity's editor it pauses play.
        /// </summary>
        public static void Break() { }

        /// <summary>Log lines of every level go to standard error when STANDIN_LOG is 1; exceptions always.</summary>
        public static bool ShowLogs = Environment.GetEnvironmentVariable("STANDIN_LOG") == "1";
        static void Write(string kind, object message)
        {
            if (ShowLogs) Console.Error.WriteLine("[" + kind + "] " + message);
        }
    }
}
