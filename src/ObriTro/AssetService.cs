/*
 * Loads Unity asset bundles by name, caches them and serves sprites, audio clips, background
 * objects and other assets from them, with synchronous and asynchronous variants. Every bundle
 * lookup goes through LoadAndGetBundle, which tries the DLC folder first and then the platform
 * folder under streaming assets. Most getters fall back to the demo assets bundle when a lookup
 * yields nothing. A music icon is instead read from disk by a coroutine and handed to a callback.
 */
using AssetBundles;
using System.Collections;
using UnityEngine;
using System.IO;
using ObriTro;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System;

namespace ObriTro
{
    public class AssetService : CSingleton
    {
        private bool m_SimulateAssetBundleInEditor;
        /// <summary>
        /// Holds bundles keyed by the name passed to LoadAndGetBundle, and can hold null for a name
        /// that failed to load in both locations.
        /// </summary>
        private Dictionary<string, AssetBundle> m_bundles = new Dictionary<string, AssetBundle>();
        /// <summary>
        /// Built in Awake and used by GetVoiceFileAsset. Group 1 captures the digits between CH and
        /// S.
        /// </summary>
        private Regex voiceRegex;

        private void Awake()
        {
            voiceRegex = new Regex("CH(\\d+)S");
        }

        private void OnEnable()
        {
            // Subscribed here and removed in OnDisable, so the handler does not outlive the
            // enabled component.
            SceneService.OnPostSceneLoaded += this.UnLoadAllAssets;
        }

        private void OnDisable()
        {
            SceneService.OnPostSceneLoaded -= this.UnLoadAllAssets;
        }

        /// <summary>
        /// Returns the cached bundle if there is one. Otherwise it loads from the DLC folder, then
        /// from streaming assets under the platform name. The result is cached even when null, so a
        /// missing bundle is not retried until it is unloaded.
        /// </summary>
        public AssetBundle LoadAndGetBundle(string bundleName)
        {
            AssetBundle bundle;

            if (m_bundles.TryGetValue(bundleName, out bundle))
            {
                return bundle;
            }

            //load the assetbundle from DLC folder
            bundle = AssetBundle.LoadFromFile(DLCDownloader.DLCPath + "/" + bundleName);
            if (bundle == null)
            {
                D.Log("WARNING TRYING TO LOAD A BUNDLE THAT DOES NOT EXISTS IN DLC: " + bundleName);
                bundle = AssetBundle.LoadFromFile(Application.streamingAssetsPath + '/' + AssetBundles.Utility.GetPlatformName() + '/' + bundleName);
                if (bundle == null)
                {
                    D.Error("WARNING TRYING TO LOAD A BUNDLE THAT DOES NOT EVEN EXIST: " + bundleName);
                }
            }

            m_bundles.Add(bundleName, bundle);

            return bundle;
        }

        /// <summary>
        /// Returns null, logged as an error, when either the bundle or the named asset of type T is
        /// missing.
        /// </summary>
        public T LoadObjectFromBundle<T>(string bundleName, string assetName) where T : UnityEngine.Object
        {
            AssetBundle bundle = LoadAndGetBundle(bundleName);
            if (bundle == null)
            {
                Log("AssetBundle Not Found: " + bundleName);
                return null;
            }

            T data = bundle.LoadAsset<T>(assetName);
            if (data == null)
            {
                Log("There is no asset with name \"" + assetName + "\" in " + bundleName);
                return null;
            }

            return data;
        }

        /// <summary>
        /// Builds an operation only when the bundle loaded and reports that it Contains the asset
        /// name.
        /// </summary>
        public LoadAssetOperationFull LoadObjectFromBundleAsync(string bundleName, string assetName)
        {
            LoadAssetOperationFull operation;

            var bundle = LoadAndGetBundle(bundleName);
            if (bundle != null && bundle.Contains(assetName))
            {
                operation = new LoadAssetOperationFull(bundle, assetName);
            }
            else
            {
                // Any other bundle retries once with demo assets. The recursion stops there
                // because that call takes the else branch and returns null.
                if (bundleName != AssetBundleConstants.DEMO_ASSETS)
                {
                    Log("LOADING ASSETS THAT DOES NOT EXISTS REVERTING TO DEMO ASSETS: " + bundleName + " " + assetName);
                    return LoadObjectFromBundleAsync(AssetBundleConstants.DEMO_ASSETS, assetName);
                }
                else
                {
                    Log("LOADING ASSETS THAT DOES NOT EXISTS EVEN IN DEMO ASSETS: " + bundleName + " " + assetName);
                    operation = null;
                }
            }

            return operation;

        }

        /// <summary>
        /// forceUnload goes to AssetBundle.Unload, where true also unloads objects already loaded
        /// from the bundle. With forAll true the dictionary entry is kept, so UnloadAllBundles can
        /// iterate and clear the dictionary itself.
        /// </summary>
        public void UnloadBundle(string bundleName, bool forceUnload, bool forAll = false)
        {
            AssetBundle bundle;
            
            if (!m_bundles.TryGetValue(bundleName, out bundle))
            {
                D.Error("ERROR TRYING TO UNLOAD BUNDLE THAT IS NOT LOADED");
                return;
            }

            if (bundle != null)
            {
                bundle.Unload(forceUnload);
            }

            if (!forAll)
            {
                m_bundles.Remove(bundleName);
            }
        }

        /// <summary>
        /// The chapter number comes from the resource name, so CH3S gives 3. It selects the bundle
        /// named for that chapter with vf appended, lowercased, and demo assets is the fallback.
        /// </summary>
        public AudioClip GetVoiceFileAsset(string resourceName, string characterName)
        {
            if (string.IsNullOrEmpty(resourceName))
            {
                D.Error("ERROR TRYING TO LOAD VOICE FILE WITH NO RESOURCE NAME");
                return null;
            }

            Match match = voiceRegex.Match(resourceName);
            int chapterNum = 0;

            if (!match.Success || match.Groups.Count <= 1 || !int.TryParse(match.Groups[1].Value, out chapterNum))
            {
                D.Error("ERROR TRYING TO LOAD INVALID VOICE FILE NAME: " + resourceName);
                return null;
            }

            string bundleName = VNChapterSceneRelation.GetChapterNameForScene(chapterNum) + "vf";

            var voiceFile = LoadObjectFromBundle<UnityEngine.Object>(bundleName.ToLower(), resourceName);
            if (voiceFile == null)
            {
                voiceFile = LoadObjectFromBundle<UnityEngine.Object>(AssetBundleConstants.DEMO_ASSETS, resourceName);
                if (voiceFile == null)
                {
                    D.Error("LOADING ASSETS THAT DOES NOT EXISTS EVEN IN DEMO ASSETS: VOICE FILE:" + resourceName);
                }
            }

            // The asset is loaded as a plain Object, so anything that is not an AudioClip comes
            // back as null.
            return voiceFile as AudioClip;
        }

        /// <summary>
        /// The result arrives later through the callback, and nothing is called back when the file
        /// is missing.
        /// </summary>
        public void GetMusicSprite(string filename, BELRENEXAction callback = null)
        {
            StartCoroutine(GetMusicSpriteCoroutine(filename, callback));
        }

        private IEnumerator GetMusicSpriteCoroutine(string filename, BELRENEXAction callback)
        {

            string directory = Application.dataPath;

            // Drops the last backs segments of the data path, so C:/Game/Game_Data becomes
            // C:/Game, before the music storage path is appended.
            int backs = 1;
            string[] split = directory.Split('/');
            directory = string.Empty;
            for (int i = 0; i < split.Length - backs; i++)
            {
                directory += split[i];
                if (i < split.Length - backs - 1)
                {
                    directory += '/';
                }
            }

            directory += GameConstants.MUSIC_STORAGE_PATH + "/Music Icons";

            string fullPath = directory + '/' + filename + ".jpg";

            Debug.Log(fullPath);

            // Check if directory exists first
            if (Directory.Exists(directory) && File.Exists(fullPath))
            {

                // Load jpg or png (not recommended to load
                // JPEG image formats due to artifacts)
                WWW www = new WWW("file://" + fullPath);

                while (www.progress < 1.0)
                {
                    Debug.Log("Loading Sprite: " + www.progress);
                    yield return null;
                }

                if (www.texture != null)
                {
                    Texture2D texture = new Texture2D(www.texture.width, www.texture.height, TextureFormat.RGB24, false);

                    www.LoadImageIntoTexture(texture);

                    // Create a Sprite (this may slow down loading though!)
                    Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0, 0));

                    if (callback != null)
                    {
                        callback(sprite);
                    }

                    //Wait until sprite is set
                    yield return null;
                    
                    // Clear the image in the WWW class
                    GameObject.DestroyImmediate(www.texture);

                    // Finally dispose this file handle or you cannot
                    // save as the file being still open in memory
                    www.Dispose();
                    www = null;

                    // Asks Unity to release assets no longer referenced once the WWW has been
                    // disposed.
                    Resources.UnloadUnusedAssets();

                }

            }
            else
            {
                Debug.Log("Directory or file does not Exist");
            }
        }

        /// <summary>
        /// Only the last path segment is used as the asset name: UI/Icons/star loads star from
        /// shared assets, then from demo assets.
        /// </summary>
        public Sprite GetSharedAsset(string resourcePath)
        {
            string[] splitPath = resourcePath.Split('/');

            if (splitPath.Length < 1)
            {
                D.Error("NOT A VALID PATH FOR ASSET: " + resourcePath);
                return null;
            }

            string assetName = splitPath[splitPath.Length - 1];

            var sprite = LoadObjectFromBundle<Sprite>(AssetBundleConstants.SHARED_ASSETS, assetName);
            if (sprite == null)
            {
                sprite = LoadObjectFromBundle<Sprite>(AssetBundleConstants.DEMO_ASSETS, assetName);
                if (sprite == null)
                {
                    D.Error("LOADING ASSETS THAT DOES NOT EXISTS EVEN IN DEMO ASSETS: SHARED ASSETS: " + assetName);
                }
            }

            return sprite;

        }

        /// <summary>
        /// Background metadata maps the asset name to a bundle number, which gives names like
        /// bgchapter3. Unknown names return null before any bundle is touched.
        /// </summary>
        public UnityEngine.Object GetBackgroundAssets(string assetName)
        {
            string bundleNumber = string.Empty;

            if (!AssetBundleBackgroundMetadata.data.TryGetValue(assetName, out bundleNumber))
            {
                D.Error("ERROR object does not exist in backgroundMetadata");
                return null;
            }

            return LoadObjectFromBundle<UnityEngine.Object>("bgchapter" + bundleNumber, assetName);
        }

        public LoadAssetOperationFull GetAsyncBackgroundAsset(string assetName)
        {
            string bundleNumber = string.Empty;

            if (!AssetBundleBackgroundMetadata.data.TryGetValue(assetName, out bundleNumber))
            {
                D.Error("ERROR object does not exist in backgroundMetadata");
                return null;
            }

            return LoadObjectFromBundleAsync("bgchapter" + bundleNumber, assetName);
        }

        /// <summary>
        /// Tries the named bundle, then demo assets, and logs an error only when both yield null.
        /// </summary>
        public T GetRegularAsset<T>(string bundleName, string assetName) where T : UnityEngine.Object
        {
            var asset = LoadObjectFromBundle<T>(bundleName, assetName);
            if (asset == null)
            {
                asset = LoadObjectFromBundle<T>(AssetBundleConstants.DEMO_ASSETS, assetName);
                if (asset == null)
                {
                    D.Error("LOADING ASSETS THAT DOES NOT EXISTS EVEN IN DEMO ASSETS: " + assetName);
                }
            }
            return asset;
        }

        /// <summary>
        /// Needs at least bundle/asset. Chars/Hero/idle loads asset idle from bundle hero, and
        /// leading segments are ignored. Only the bundle name is lowercased.
        /// </summary>
        public LoadAssetOperationFull GetAsyncAsset(string resourcePath)
        {
            string[] splitPath = resourcePath.Split('/');

            if (splitPath.Length < 2)
            {
                D.Error("NOT A VALID PATH FOR ASSET: " + resourcePath);
                return null;
            }

            string assetName = splitPath[splitPath.Length - 1];
            string bundleName = splitPath[splitPath.Length - 2].ToLower();

            return LoadObjectFromBundleAsync(bundleName, assetName);
        }

        public void UnloadAllBundles(bool forceUnload)
        {
            // forAll is true because removing entries while enumerating the dictionary would
            // throw. Clear empties it afterwards.
            foreach (var kv in m_bundles)
            {
                this.UnloadBundle(kv.Key, forceUnload, true);
            }

            m_bundles.Clear();
        }

        /// <summary>
        /// Can unload every bundle without destroying objects already loaded from them, then frees
        /// unreferenced assets and runs the garbage collector.
        /// </summary>
        public void UnloadUnusedAssetsFromResource(bool IncludeBundles = false)
        {
            if (IncludeBundles)
            {
                UnloadAllBundles(false);
            }

            Resources.UnloadUnusedAssets();

            // Collect, wait for finalizers, then collect again, so objects released by finalizers
            // are reclaimed in the second pass.
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();
            System.GC.Collect();

            // Reloads the shared background bundle so it is cached again after the unload above.
            LoadAndGetBundle(AssetBundleConstants.BG_CG_SHARED);
        }

        /// <summary>
        /// Appends a slash to a non-empty path that lacks one, so (Audio, click) loads Audio/click.
        /// An empty path loads from the Resources root.
        /// </summary>
        public UnityEngine.Object LoadFromResource(string filePath, string fileName)
        {
            if(filePath != string.Empty && filePath[filePath.Length - 1] != '/')
            {
                filePath = filePath + '/';
            }

            var asset = Resources.Load(filePath + fileName);
            if (asset == null)
            {
                D.Error("LOADING ASSETS THAT DOES NOT EXISTS EVEN IN RESOURCE FOLDER: " + filePath + fileName);
            }
            return asset;
        }

        /// <summary>
        /// Every message routed here is reported through D.Error, whatever its wording.
        /// </summary>
        private void Log(string logs)
        {
            D.Error(logs);
        }

        private void UnLoadAllAssets(params object[] param)
        {
            
        }
    }
}
