// Stand-in for Unity's UnityEngine.Resources and UnityEngine.TextAsset: assets read from
// Application.dataPath + "/Resources" in the JSON format documented in AssetLoader.cs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        [SerializeField] private string m_Text = "";
        [NonSerialized] private byte[] data;

        public TextAsset()
        {
        }

        public TextAsset(string text)
        {
            m_Text = text ?? "";
        }

        internal TextAsset(byte[] bytes)
        {
            data = bytes;
            m_Text = Encoding.UTF8.GetString(bytes);
        }

        public string text
        {
            get { return m_Text; }
        }

        public byte[] bytes
        {
            get { return data ?? Encoding.UTF8.GetBytes(m_Text); }
        }

        public override string ToString()
        {
            return m_Text;
        }
    }

    public class ResourceRequest : AsyncOperation
    {
        internal Object Result;

        public Object asset
        {
            get { return Result; }
        }
    }

    public static class Resources
    {
        private static readonly string[] TextExtensions = { ".txt", ".bytes", ".csv", ".xml", ".json", ".html", ".htm", ".yaml" };
        private static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        private static readonly ResourcesSource source = new ResourcesSource();
        /// <summary>The files being read now: a reference cycle back to one of them reads as null.</summary>
        private static readonly HashSet<string> loading = new HashSet<string>();

        static Resources()
        {
            EngineLoop.Resetting += () => cache.Clear();
        }

        private sealed class ResourcesSource : IAssetSource
        {
            public Object FindAsset(string name)
            {
                return Load(name);
            }
        }

        private static string Folder
        {
            get { return Path.Combine(Application.dataPath, "Resources"); }
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            string file = FindFile(path, systemTypeInstance);
            if (file == null)
            {
                return null;
            }
            string key = systemTypeInstance == typeof(TextAsset) ? file + "|text" : file;
            Object asset;
            if (!cache.TryGetValue(key, out asset) || asset == null)
            {
                if (loading.Contains(key))
                {
                    return null;
                }
                loading.Add(key);
                try
                {
                    asset = ReadFile(file, systemTypeInstance);
                }
                finally
                {
                    loading.Remove(key);
                }
                cache[key] = asset;
            }
            if (asset == null || systemTypeInstance.IsInstanceOfType(asset))
            {
                return asset;
            }
            GameObject go = asset as GameObject;
            if (go != null && typeof(Component).IsAssignableFrom(systemTypeInstance))
            {
                return go.GetComponent(systemTypeInstance);
            }
            return null;
        }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object
        {
            return LoadAsync(path, typeof(T));
        }

        public static ResourceRequest LoadAsync(string path)
        {
            return LoadAsync(path, typeof(Object));
        }

        public static ResourceRequest LoadAsync(string path, Type type)
        {
            ResourceRequest request = new ResourceRequest();
            // The load runs synchronously, so the request is already done when it is returned; in
            // Unity the load goes on in the background and isDone can still be false.
            request.Result = Load(path, type);
            request.SetDone();
            return request;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            List<T> found = new List<T>();
            string folder = Path.Combine(Folder, path);
            if (Directory.Exists(folder))
            {
                foreach (string file in Directory.GetFiles(folder))
                {
                    string relative = Path.GetRelativePath(Folder, file);
                    relative = Path.ChangeExtension(relative, null).Replace('\\', '/');
                    T asset = Load<T>(relative);
                    if (asset != null)
                    {
                        found.Add(asset);
                    }
                }
            }
            return found.ToArray();
        }

        /// <summary>
        /// Unity frees the asset from memory here, but this stub does nothing, so the cache keeps
        /// handing out the same object.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload)
        {
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            // Nothing is unloaded and the operation is done at once, while Unity frees the assets
            // that are no longer referenced.
            AsyncOperation op = new AsyncOperation();
            op.SetDone();
            return op;
        }

        /// <summary>The file for a Resources path ("appconfig", "Sprites/icon"); text files win for a TextAsset.</summary>
        private static string FindFile(string path, Type type)
        {
            string full = Path.Combine(Folder, path);
            string directory = Path.GetDirectoryName(full);
            if (!Directory.Exists(directory))
            {
                return null;
            }
            string baseName = Path.GetFileName(full);
            string best = null;
            foreach (string file in Directory.GetFiles(directory))
            {
                if (Path.GetFileNameWithoutExtension(file) != baseName || file.EndsWith(".meta"))
                {
                    continue;
                }
                bool text = Array.IndexOf(TextExtensions, Path.GetExtension(file).ToLowerInvariant()) >= 0;
                if (best == null || (type == typeof(TextAsset) && text))
                {
                    best = file;
                }
            }
            return best;
        }

        private static Object ReadFile(string file, Type type)
        {
            string extension = Path.GetExtension(file).ToLowerInvariant();
            bool text = Array.IndexOf(TextExtensions, extension) >= 0;
            string name = Path.GetFileNameWithoutExtension(file);
            if (text && extension != ".json")
            {
                return new TextAsset(File.ReadAllBytes(file)) { name = name };
            }
            JObject json = null;
            try
            {
                json = JObject.Parse(File.ReadAllText(file));
            }
            catch (Newtonsoft.Json.JsonException)
            {
            }
            if (json == null || json["$type"] == null || type == typeof(TextAsset))
            {
                if (text)
                {
                    return new TextAsset(File.ReadAllBytes(file)) { name = name };
                }
                Debug.LogError("Resources: " + file + " is not an asset file");
                return null;
            }
            return AssetLoader.Load(json, name, source);
        }
    }
}
