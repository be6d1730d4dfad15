// Stand-in for the Unity engine's assets: Resources.Load reads Resources/<path>.<ext> under dataPath, and
// an AssetBundle is a folder of files (or a zip of them, as a downloaded bundle file). Text files give a TextAsset, images and sounds blank Sprite,
// Texture2D and AudioClip placeholders, and a .prefab file a GameObject built from its component lines.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// Maps asset requests onto files on disk: Find picks a file by its name without extension,
    /// ignoring case and .meta files, and Load builds an object by extension and caches it per file
    /// and type until a bundle's Unload(true) forgets that folder.
    /// </summary>
    internal static class AssetFiles
    {
        static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>();
        static readonly string[] s_text = { ".xml", ".txt", ".json", ".bytes", ".csv", ".html" };
        static readonly string[] s_image = { ".png", ".jpg", ".jpeg" };
        static readonly string[] s_sound = { ".wav", ".mp3", ".ogg" };

        internal static Object Load(string file, Type type)
        {
            string ext = Path.GetExtension(file).ToLowerInvariant();
            string key = file + "|" + type.Name;
            if (s_cache.TryGetValue(key, out Object cached) && cached != null) return cached;
            string name = Path.GetFileNameWithoutExtension(file);
            Object asset = null;
            if (ext == ".prefab") asset = Prefab.BuildAsset(name, File.ReadAllLines(file));
            else if (s_text.Contains(ext)) asset = new TextAsset(File.ReadAllBytes(file));
            else if (s_image.Contains(ext))
            {
                Texture2D tex = Texture2D.FromFile(file);
                asset = typeof(Texture).IsAssignableFrom(type) ? (Object)tex : Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
            }
            else if (s_sound.Contains(ext)) asset = AudioClip.FromFile(file);
            else if (ext == ".mat") asset = new Material((Shader)null);
            if (asset == null) return null;
            asset.name = name;
            if (asset is GameObject || type.IsInstanceOfType(asset)) s_cache[key] = asset;
            return asset;
        }

        internal static string Find(string folder, string path)
        {
            if (!Directory.Exists(folder)) return null;
            string dir = Path.Combine(folder, Path.GetDirectoryName(path) ?? "");
            string name = Path.GetFileName(path);
            if (!Directory.Exists(dir)) return null;
            return Directory.GetFiles(dir).Where(f => !f.EndsWith(".meta"))
                .FirstOrDefault(f => string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase));
        }

        internal static void Forget(string folder)
        {
            foreach (string key in s_cache.Keys.Where(k => k.StartsWith(folder)).ToArray()) s_cache.Remove(key);
        }
    }

    public static class Resources
    {
        static string Root { get { return Path.Combine(Application.dataPath, "Resources"); } }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path, Type systemTypeInstance)
        {
            string file = AssetFiles.Find(Root, path);
            Object asset = file == null ? null : AssetFiles.Load(file, systemTypeInstance);
            return asset != null && systemTypeInstance.IsInstanceOfType(asset) ? asset : null;
        }
        /// <summary>
        /// This completes at once and frees nothing, unlike Unity, which unloads unreferenced
        /// assets over later frames.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { AsyncOperation op = new AsyncOperation(); op.Complete(); return op; }
    }

    public class AssetBundle : Object
    {
        readonly string m_folder;
        AssetBundle(string folder) { m_folder = Path.GetFullPath(folder); name = Path.GetFileName(folder); }

        /// <summary>A folder of asset files, or a bundle file: a zip archive of them, unpacked to the cache.</summary>
        public static AssetBundle LoadFromFile(string path)
        {
            if (File.Exists(path))
            {
                string folder = Path.Combine(Application.temporaryCachePath, "Bundles", Path.GetFileName(path) + "-" + File.GetLastWriteTimeUtc(path).Ticks);
                if (!Directory.Exists(folder)) System.IO.Compression.ZipFile.ExtractToDirectory(path, folder);
                return new AssetBundle(folder);
            }
            if (!Directory.Exists(path))
            {
                Debug.LogWarning("Unable to open archive file: " + path);
                return null;
            }
            return new AssetBundle(Path.GetFullPath(path));
        }

        string Find(string assetName) { return AssetFiles.Find(m_folder, assetName) ?? AssetFiles.Find(m_folder, Path.GetFileName(assetName)); }
        public bool Contains(string assetName) { return Find(assetName) != null; }
        public Object LoadAsset(string assetName) { return LoadAsset(assetName, typeof(Object)); }
        public T LoadAsset<T>(string assetName) where T : Object { return LoadAsset(assetName, typeof(T)) as T; }
        public Object LoadAsset(string assetName, Type type)
        {
            string file = Find(assetName);
            Object asset = file == null ? null : AssetFiles.Load(file, type);
            return asset != null && type.IsInstanceOfType(asset) ? asset : null;
        }
        public AssetBundleRequest LoadAssetAsync(string assetName) { return LoadAssetAsync(assetName, typeof(Object)); }
        public AssetBundleRequest LoadAssetAsync<T>(string assetName) where T : Object { return LoadAssetAsync(assetName, typeof(T)); }
        /// <summary>
        /// This loads at once and hands back a finished request, where Unity loads in the
        /// background.
        /// </summary>
        public AssetBundleRequest LoadAssetAsync(string assetName, Type type) { return new AssetBundleRequest(LoadAsset(assetName, type)); }
        /// <summary>
        /// Unload(false) does nothing here, while Unity would still release the bundle itself.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects) { if (unloadAllLoadedObjects) AssetFiles.Forget(m_folder); }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get; private set; }
        internal AssetBundleRequest(Object loaded) { asset = loaded; Complete(); }
    }

    public class TextAsset : Object
    {
        readonly byte[] m_bytes;
        public TextAsset() : this("") { }
        public TextAsset(string text) { m_bytes = Encoding.UTF8.GetBytes(text); }
        internal TextAsset(byte[] bytes) { m_bytes = bytes; }
        public string text
        {
            get
            {
                int skip = m_bytes.Length >= 3 && m_bytes[0] == 0xEF && m_bytes[1] == 0xBB && m_bytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(m_bytes, skip, m_bytes.Length - skip);
            }
        }
    }
}
