// Stand-in for Unity's UnityEngine.AssetBundle, AssetBundleCreateRequest, AssetBundleRequest,
// AssetBundleManifest and Hash128. A bundle is one JSON file {"$bundle": {"<name>": <asset>, ...}} in the
// asset format documented in AssetLoader.cs. Loading a bundle that is already loaded fails, as in Unity.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public class AssetBundle : Object, IAssetSource
    {
        private static readonly List<AssetBundle> loadedBundles = new List<AssetBundle>();
        private static readonly List<KeyValuePair<AsyncOperation, Action>> pendingOperations = new List<KeyValuePair<AsyncOperation, Action>>();

        [NonSerialized] private string filePath;
        [NonSerialized] private JObject assets;
        [NonSerialized] private readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
        /// <summary>The assets being read now: a reference cycle back to one of them reads as null.</summary>
        [NonSerialized] private readonly HashSet<string> loading = new HashSet<string>();

        static AssetBundle()
        {
            EngineLoop.FrameStarting += RunPendingOperations;
            EngineLoop.Resetting += () =>
            {
                loadedBundles.Clear();
                pendingOperations.Clear();
            };
        }

        private AssetBundle()
        {
        }

        /// <summary>Async operations complete at the start of the next frame.</summary>
        private static void Schedule(AsyncOperation op, Action work)
        {
            pendingOperations.Add(new KeyValuePair<AsyncOperation, Action>(op, work));
        }

        private static void RunPendingOperations()
        {
            KeyValuePair<AsyncOperation, Action>[] due = pendingOperations.ToArray();
            pendingOperations.Clear();
            foreach (KeyValuePair<AsyncOperation, Action> p in due)
            {
                p.Value();
                p.Key.SetDone();
            }
        }

        public static AssetBundle LoadFromFile(string path)
        {
            return LoadFromFile(path, 0u, 0ul);
        }

        public static AssetBundle LoadFromFile(string path, uint crc)
        {
            return LoadFromFile(path, crc, 0ul);
        }

        /// <summary>
        /// Both crc and offset are ignored here, whereas Unity checks the data against a non-zero
        /// CRC and starts reading the file at offset.
        /// </summary>
        public static AssetBundle LoadFromFile(string path, uint crc, ulong offset)
        {
            string full = Path.GetFullPath(path);
            if (!File.Exists(full))
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
            return Open(File.ReadAllBytes(full), full);
        }

        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            return LoadFromFileAsync(path, 0u, 0ul);
        }

        public static AssetBundleCreateRequest LoadFromFileAsync(string path, uint crc)
        {
            return LoadFromFileAsync(path, crc, 0ul);
        }

        public static AssetBundleCreateRequest LoadFromFileAsync(string path, uint crc, ulong offset)
        {
            AssetBundleCreateRequest request = new AssetBundleCreateRequest();
            Schedule(request, () => request.Bundle = LoadFromFile(path, crc, offset));
            return request;
        }

        public static AssetBundle LoadFromMemory(byte[] binary)
        {
            return LoadFromMemory(binary, 0u);
        }

        public static AssetBundle LoadFromMemory(byte[] binary, uint crc)
        {
            // The crc argument is ignored here, whereas Unity verifies the data against it when it
            // is not zero.
            return Open(binary, null);
        }

        public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary)
        {
            return LoadFromMemoryAsync(binary, 0u);
        }

        public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary, uint crc)
        {
            AssetBundleCreateRequest request = new AssetBundleCreateRequest();
            Schedule(request, () => request.Bundle = LoadFromMemory(binary, crc));
            return request;
        }

        private static AssetBundle Open(byte[] binary, string path)
        {
            // Only bundles read from a file are checked for duplicates, so the same bytes passed
            // to LoadFromMemory twice load twice here, while Unity refuses a bundle that is
            // already loaded.
            if (path != null && loadedBundles.Exists(b => b.filePath == path))
            {
                Debug.LogError("The AssetBundle '" + path + "' can't be loaded because another AssetBundle with the same files is already loaded.");
                return null;
            }
            JObject json;
            try
            {
                json = JObject.Parse(Encoding.UTF8.GetString(binary));
            }
            catch (Newtonsoft.Json.JsonException)
            {
                json = null;
            }
            JObject assets = json == null ? null : json["$bundle"] as JObject;
            if (assets == null)
            {
                Debug.LogError("Failed to decompress data for the AssetBundle '" + (path ?? "Memory") + "'.");
                return null;
            }
            AssetBundle bundle = new AssetBundle();
            bundle.filePath = path;
            bundle.assets = assets;
            bundle.name = path == null ? "" : Path.GetFileName(path);
            loadedBundles.Add(bundle);
            return bundle;
        }

        public static IEnumerable<AssetBundle> GetAllLoadedAssetBundles()
        {
            return loadedBundles.ToArray();
        }

        public static void UnloadAllAssetBundles(bool unloadAllObjects)
        {
            foreach (AssetBundle bundle in loadedBundles.ToArray())
            {
                bundle.Unload(unloadAllObjects);
            }
        }

        public bool isStreamedSceneAssetBundle
        {
            // Always false, and GetAllScenePaths below is always empty, because this stub has no
            // scene bundles; Unity reports true and lists the scenes for a bundle built from
            // scenes.
            get { return false; }
        }

        /// <summary>The key of an asset: exact, then ignoring case, then by last path segment without extension.</summary>
        private string KeyOf(string assetName)
        {
            if (assets == null || assetName == null)
            {
                return null;
            }
            if (assets[assetName] != null)
            {
                return assetName;
            }
            foreach (JProperty p in assets.Properties())
            {
                if (string.Equals(p.Name, assetName, StringComparison.OrdinalIgnoreCase))
                {
                    return p.Name;
                }
            }
            foreach (JProperty p in assets.Properties())
            {
                if (string.Equals(Path.GetFileNameWithoutExtension(p.Name), Path.GetFileNameWithoutExtension(assetName), StringComparison.OrdinalIgnoreCase))
                {
                    return p.Name;
                }
            }
            return null;
        }

        public bool Contains(string assetName)
        {
            return KeyOf(assetName) != null;
        }

        public string[] GetAllAssetNames()
        {
            List<string> names = new List<string>();
            if (assets != null)
            {
                foreach (JProperty p in assets.Properties())
                {
                    names.Add(p.Name);
                }
            }
            return names.ToArray();
        }

        public string[] GetAllScenePaths()
        {
            return new string[0];
        }

        private Object LoadByKey(string key)
        {
            Object asset;
            if (loaded.TryGetValue(key, out asset))
            {
                return asset;
            }
            JObject json = assets[key] as JObject;
            if (json == null || loading.Contains(key))
            {
                return null;
            }
            loading.Add(key);
            try
            {
                asset = AssetLoader.Load(json, Path.GetFileNameWithoutExtension(key), this);
            }
            finally
            {
                loading.Remove(key);
            }
            loaded[key] = asset;
            return asset;
        }

        Object IAssetSource.FindAsset(string assetName)
        {
            string key = KeyOf(assetName);
            if (key != null)
            {
                return LoadByKey(key);
            }
            foreach (AssetBundle other in loadedBundles)
            {
                if (other != this && other.KeyOf(assetName) != null)
                {
                    return other.LoadByKey(other.KeyOf(assetName));
                }
            }
            return null;
        }

        public Object LoadAsset(string name)
        {
            return LoadAsset(name, typeof(Object));
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            return LoadAsset(name, typeof(T)) as T;
        }

        public Object LoadAsset(string name, Type type)
        {
            if (assets == null)
            {
                Debug.LogError("This AssetBundle has been unloaded.");
                return null;
            }
            string key = KeyOf(name);
            Object asset = key == null ? null : LoadByKey(key);
            if (asset == null || type.IsInstanceOfType(asset))
            {
                return asset;
            }
            GameObject go = asset as GameObject;
            if (go != null && typeof(Component).IsAssignableFrom(type))
            {
                return go.GetComponent(type);
            }
            return null;
        }

        public AssetBundleRequest LoadAssetAsync(string name)
        {
            return LoadAssetAsync(name, typeof(Object));
        }

        public AssetBundleRequest LoadAssetAsync<T>(string name)
        {
            return LoadAssetAsync(name, typeof(T));
        }

        public AssetBundleRequest LoadAssetAsync(string name, Type type)
        {
            AssetBundleRequest request = new AssetBundleRequest();
            Schedule(request, () => request.Result = LoadAsset(name, type));
            return request;
        }

        public Object[] LoadAllAssets()
        {
            return LoadAllAssets(typeof(Object));
        }

        public T[] LoadAllAssets<T>() where T : Object
        {
            return Array.ConvertAll(LoadAllAssets(typeof(T)), o => (T)o);
        }

        public Object[] LoadAllAssets(Type type)
        {
            List<Object> all = new List<Object>();
            foreach (string key in GetAllAssetNames())
            {
                Object asset = LoadAsset(key, type);
                if (asset != null)
                {
                    all.Add(asset);
                }
            }
            return all.ToArray();
        }

        public AssetBundleRequest LoadAllAssetsAsync()
        {
            AssetBundleRequest request = new AssetBundleRequest();
            Schedule(request, () =>
            {
                request.All = LoadAllAssets();
                request.Result = request.All.Length > 0 ? request.All[0] : null;
            });
            return request;
        }

        /// <summary>Unloads the bundle; with true, the objects loaded from it are destroyed as well.</summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
            {
                foreach (Object asset in loaded.Values)
                {
                    if (asset != null)
                    {
                        asset.DestroyNow();
                    }
                }
            }
            loaded.Clear();
            assets = null;
            loadedBundles.Remove(this);
            destroyed = true;
        }

        public AsyncOperation UnloadAsync(bool unloadAllLoadedObjects)
        {
            AsyncOperation op = new AsyncOperation();
            // Unloads at once and returns an operation that is already done, whereas in Unity the
            // returned operation may still be running.
            Unload(unloadAllLoadedObjects);
            op.SetDone();
            return op;
        }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        internal AssetBundle Bundle;

        public AssetBundle assetBundle
        {
            get { return Bundle; }
        }
    }

    public class AssetBundleRequest : ResourceRequest
    {
        internal Object[] All = new Object[0];

        public Object[] allAssets
        {
            get { return All; }
        }
    }

    /// <summary>The manifest asset of a bundle set: its bundle names and their dependencies.</summary>
    public class AssetBundleManifest : Object
    {
        [SerializeField] private string[] bundles = new string[0];
        [SerializeField] private AssetBundleDependency[] dependencies = new AssetBundleDependency[0];

        private AssetBundleManifest()
        {
        }

        public string[] GetAllAssetBundles()
        {
            return (string[])bundles.Clone();
        }

        public string[] GetAllAssetBundlesWithVariant()
        {
            // Always empty because this stub has no bundle variants, whereas Unity lists the
            // bundles that have one.
            return new string[0];
        }

        public string[] GetDirectDependencies(string assetBundleName)
        {
            foreach (AssetBundleDependency d in dependencies)
            {
                if (d.bundle == assetBundleName)
                {
                    return (string[])d.dependsOn.Clone();
                }
            }
            return new string[0];
        }

        public string[] GetAllDependencies(string assetBundleName)
        {
            List<string> all = new List<string>();
            Stack<string> open = new Stack<string>(GetDirectDependencies(assetBundleName));
            while (open.Count > 0)
            {
                string next = open.Pop();
                if (!all.Contains(next))
                {
                    all.Add(next);
                    foreach (string d in GetDirectDependencies(next))
                    {
                        open.Push(d);
                    }
                }
            }
            return all.ToArray();
        }

        public Hash128 GetAssetBundleHash(string assetBundleName)
        {
            // The hash comes only from the bundle name, so it stays the same when the bundle's
            // contents change, whereas Unity's manifest holds a hash of each built bundle.
            return Hash128.Compute(assetBundleName);
        }
    }

    [Serializable]
    public class AssetBundleDependency
    {
        public string bundle;
        public string[] dependsOn = new string[0];
    }

    public struct Hash128
    {
        private string value;

        public bool isValid
        {
            get { return !string.IsNullOrEmpty(value); }
        }

        public static Hash128 Parse(string hashString)
        {
            return new Hash128 { value = hashString };
        }

        public static Hash128 Compute(string data)
        {
            byte[] hash = System.Security.Cryptography.MD5.HashData(Encoding.UTF8.GetBytes(data ?? ""));
            return new Hash128 { value = Convert.ToHexString(hash).ToLowerInvariant() };
        }

        public override string ToString()
        {
            return value ?? "00000000000000000000000000000000";
        }

        public override bool Equals(object obj)
        {
            return obj is Hash128 && ((Hash128)obj).ToString() == ToString();
        }

        public override int GetHashCode()
        {
            return ToString().GetHashCode();
        }

        public static bool operator ==(Hash128 a, Hash128 b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(Hash128 a, Hash128 b)
        {
            return !a.Equals(b);
        }
    }
}
