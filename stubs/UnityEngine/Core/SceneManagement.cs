// Stand-in for Unity's UnityEngine.SceneManagement: scenes are not written, so loading a scene makes an
// empty scene of that name, destroys every object not kept by DontDestroyOnLoad and raises sceneLoaded.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal int handleValue;

        public string name
        {
            get { return SceneManager.NameOf(handleValue); }
        }

        public string path
        {
            get { return "Assets/Scenes/" + name + ".unity"; }
        }

        public int handle
        {
            get { return handleValue; }
        }

        public bool isLoaded
        {
            get { return handleValue != 0 && SceneManager.NameOf(handleValue) != null; }
        }

        public bool IsValid()
        {
            return handleValue != 0;
        }

        public int buildIndex
        {
            // Always -1 in this stub; Unity gives the scene's index in the build settings.
            get { return -1; }
        }

        public int rootCount
        {
            get { return GetRootGameObjects().Length; }
        }

        public GameObject[] GetRootGameObjects()
        {
            List<GameObject> roots = new List<GameObject>();
            GetRootGameObjects(roots);
            return roots.ToArray();
        }

        public void GetRootGameObjects(List<GameObject> rootGameObjects)
        {
            rootGameObjects.Clear();
            foreach (GameObject go in GameObject.AllLive())
            {
                if (!go.destroyed && go.transform.parent == null && go.SceneHandle == handleValue)
                {
                    rootGameObjects.Add(go);
                }
            }
        }

        public override bool Equals(object other)
        {
            return other is Scene && ((Scene)other).handleValue == handleValue;
        }

        public override int GetHashCode()
        {
            return handleValue;
        }

        public static bool operator ==(Scene a, Scene b)
        {
            return a.handleValue == b.handleValue;
        }

        public static bool operator !=(Scene a, Scene b)
        {
            return a.handleValue != b.handleValue;
        }
    }

    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    public static class SceneManager
    {
        internal const int DontDestroyHandle = -1;
        private const string FirstSceneName = "Main";

        private static readonly Dictionary<int, string> names = new Dictionary<int, string>();
        private static readonly List<KeyValuePair<AsyncOperation, string>> pending = new List<KeyValuePair<AsyncOperation, string>>();
        private static int nextHandle = 1;
        private static int activeHandle;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        public static event Action<Scene, Scene> activeSceneChanged;

        internal static int ActiveHandle
        {
            get
            {
                if (activeHandle == 0)
                {
                    activeHandle = nextHandle++;
                    names[activeHandle] = FirstSceneName;
                }
                return activeHandle;
            }
        }

        internal static string NameOf(int handle)
        {
            if (handle == DontDestroyHandle)
            {
                return "DontDestroyOnLoad";
            }
            string n;
            return names.TryGetValue(handle, out n) ? n : null;
        }

        internal static Scene SceneOf(GameObject go)
        {
            return new Scene { handleValue = go.transform.root.gameObject.SceneHandle };
        }

        public static int sceneCount
        {
            // Fixed at 1 here, even after an additive load; Unity counts every loaded scene.
            get { return 1; }
        }

        public static Scene GetActiveScene()
        {
            return new Scene { handleValue = ActiveHandle };
        }

        public static bool SetActiveScene(Scene scene)
        {
            // Only reports whether the scene is already active and changes nothing, unlike Unity,
            // which makes any loaded scene the active one.
            return scene.handleValue == ActiveHandle;
        }

        public static Scene GetSceneByName(string name)
        {
            // Matches only the active scene; Unity searches all loaded scenes.
            return NameOf(ActiveHandle) == name ? GetActiveScene() : new Scene();
        }

        public static void LoadScene(string sceneName)
        {
            LoadScene(sceneName, LoadSceneMode.Single);
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            // Loads at once and destroys objects during this call, whereas Unity finishes a
            // LoadScene in the next frame.
            Load(sceneName, mode);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            return LoadSceneAsync(sceneName, LoadSceneMode.Single);
        }

        /// <summary>The scene is made at the start of the next frame; the operation is done then.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            AsyncOperation op = new AsyncOperation();
            op.SetProgress(0.9f);
            pending.Add(new KeyValuePair<AsyncOperation, string>(op, sceneName + "\n" + (int)mode));
            return op;
        }

        internal static void RunPendingLoads()
        {
            foreach (KeyValuePair<AsyncOperation, string> p in pending.ToArray())
            {
                if (!p.Key.allowSceneActivation)
                {
                    continue;
                }
                pending.Remove(p);
                string[] parts = p.Value.Split('\n');
                Load(parts[0], (LoadSceneMode)int.Parse(parts[1]));
                p.Key.SetDone();
            }
        }

        private static void Load(string sceneName, LoadSceneMode mode)
        {
            Scene old = GetActiveScene();
            if (mode == LoadSceneMode.Single)
            {
                foreach (GameObject go in GameObject.AllLive())
                {
                    if (!go.destroyed && go.transform.parent == null && go.SceneHandle != DontDestroyHandle)
                    {
                        go.DestroyNow();
                    }
                }
                names.Remove(activeHandle);
                if (sceneUnloaded != null)
                {
                    sceneUnloaded(old);
                }
            }
            // Additive loads also become the active scene here; in Unity an additive load leaves
            // the active scene unchanged.
            activeHandle = nextHandle++;
            names[activeHandle] = sceneName;
            Time.timeSinceLevelLoad = 0f;
            Scene scene = GetActiveScene();
            if (mode == LoadSceneMode.Single && activeSceneChanged != null)
            {
                activeSceneChanged(old, scene);
            }
            if (sceneLoaded != null)
            {
                sceneLoaded(scene, mode);
            }
        }

        internal static void Reset()
        {
            names.Clear();
            pending.Clear();
            activeHandle = 0;
            sceneLoaded = null;
            sceneUnloaded = null;
            activeSceneChanged = null;
        }
    }
}
