// The host side of the Unity engine stand-in: what the Unity player would do around the scripts. It
// sets the folders, describes the scenes the code loads, runs frames, presses keys and quits.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Host
    {
        /// <summary>The root components of a scene by name, one a line, in the view format of Prefab.</summary>
        public static Func<string, string[]> Scenes;

        /// <summary>Exceptions the scripts threw since Start (logged, as Unity does, and the frame goes on).</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();

        /// <summary>Begins a run: folders set, everything from an earlier run gone, the clock at zero.</summary>
        public static void Start(string persistentDataPath, string dataPath = null)
        {
            Engine.Clear();
            Time.Reset();
            Input.Reset();
            Exceptions.Clear();
            Application.s_persistentDataPath = persistentDataPath;
            Application.s_dataPath = dataPath ?? AppContext.BaseDirectory.TrimEnd('/', '\\');
            Application.s_quitRequested = false;
            Directory.CreateDirectory(persistentDataPath);
            PlayerPrefs.Load();
        }

        /// <summary>Loads the named scene now, as the player does with the first scene of the build.</summary>
        public static void LoadScene(string name)
        {
            Engine.s_pendingScene = null;
            SceneManagement.SceneManager.LoadScene(name);
            if (Engine.s_pendingScene != null) Step();
        }

        public static void Step() { Engine.Step(); }
        public static void Run(float seconds)
        {
            int frames = Mathf.CeilToInt(seconds / Engine.FrameStep - 0.001f);
            for (int i = 0; i < frames && !Application.s_quitRequested; i++) Engine.Step();
        }
        public static void Press(KeyCode key) { Input.Press(key); Engine.Step(); }

        /// <summary>The app goes to the background (true) or comes back (false).</summary>
        public static void Pause(bool paused) { Engine.CallAll("OnApplicationPause", paused); }

        public static void Quit()
        {
            Engine.CallAll("OnApplicationQuit");
            PlayerPrefs.Save();
            Application.s_quitRequested = true;
        }

        public static bool QuitRequested { get { return Application.s_quitRequested; } }

        public static IEnumerable<MonoBehaviour> Behaviours() { return Engine.Behaviours(); }

        /// <summary>
        /// Whether the call is one a view wires to buttons of which none can be pressed now, so a
        /// click on them would not make it.
        /// </summary>
        public static bool IsBlocked(MonoBehaviour target, string method, params object[] args)
        {
            object argument = args.Length == 1 ? args[0] : null;
            bool wired = false;
            foreach (UI.Button button in Engine.Behaviours().OfType<UI.Button>())
                foreach (Events.PersistentCall call in button.onClick.m_PersistentCalls)
                    if (call.m_Target == (Object)target && call.m_MethodName == method && Equals(call.Argument(argument?.GetType()), argument))
                    {
                        if (button.isActiveAndEnabled && button.IsInteractable()) return false;
                        wired = true;
                    }
            return wired;
        }
    }
}
