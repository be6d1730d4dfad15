// Stand-in for the Unity engine's UnityEngine.SceneManagement: a load destroys what is not kept with
// DontDestroyOnLoad and asks the host for the named scene's root components.
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        static Scene s_active;
        static readonly List<string> s_loaded = new List<string>();

        public static Scene GetActiveScene() { return s_active; }

        internal static void SetActive(string name)
        {
            if (!s_loaded.Contains(name)) s_loaded.Add(name);
            s_active = new Scene { name = name, buildIndex = s_loaded.IndexOf(name) };
        }

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        /// <summary>
        /// The mode argument is ignored here, unlike Unity, where Additive keeps the scenes already
        /// loaded.
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode) { Engine.RequestScene(sceneName, null); }
        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            AsyncOperation op = new AsyncOperation();
            Engine.RequestScene(sceneName, op);
            return op;
        }
    }
}
