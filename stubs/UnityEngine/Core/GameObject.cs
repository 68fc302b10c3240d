// Stand-in for Unity's UnityEngine.GameObject: components, active state (with the MonoBehaviour messages
// it triggers), lookup of components in the hierarchy, Find, layer and tag.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        /// <summary>Every GameObject in the scenes (not prefab assets), in creation order.</summary>
        private static readonly List<GameObject> live = new List<GameObject>();

        [NonSerialized] internal readonly List<Component> ComponentList = new List<Component>();
        [NonSerialized] private bool activeSelfValue = true;
        [NonSerialized] private Transform transformValue;
        /// <summary>True for a loaded prefab asset: it is outside every scene and gets no messages.</summary>
        [NonSerialized] internal bool IsAsset;
        [NonSerialized] internal bool DontDestroy;
        [NonSerialized] internal int SceneHandle;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, false, typeof(Transform))
        {
        }

        public GameObject(string name, params Type[] components) : this(name, false, typeof(Transform))
        {
            foreach (Type t in components)
            {
                if (t == typeof(Transform))
                {
                    continue;
                }
                if (t == typeof(RectTransform))
                {
                    ReplaceTransform(new RectTransform());
                    continue;
                }
                AddComponent(t);
            }
        }

        internal GameObject(string name, bool asset, Type transformType)
        {
            this.name = name;
            IsAsset = asset;
            Transform tr = (Transform)Activator.CreateInstance(transformType, true);
            tr.Attach(this);
            ComponentList.Add(tr);
            transformValue = tr;
            if (!asset)
            {
                live.Add(this);
                SceneHandle = SceneManager.ActiveHandle;
            }
        }

        internal static List<GameObject> AllLive()
        {
            return new List<GameObject>(live);
        }

        internal static void ClearLive()
        {
            live.Clear();
        }

        internal void ReplaceTransform(Transform replacement)
        {
            Transform old = transformValue;
            replacement.Attach(this);
            replacement.CopyPlacementFrom(old);
            int index = ComponentList.IndexOf(old);
            ComponentList[index] = replacement;
            transformValue = replacement;
            old.HandOverHierarchy(replacement);
        }

        public Transform transform
        {
            get { return transformValue; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        /// <summary>
        /// Any int is kept as the layer in this stub. Unity only accepts 0 to 31 and logs an error
        /// for any other value.
        /// </summary>
        public int layer { get; set; }

        /// <summary>
        /// Any string is stored as the tag here, including one never defined as a tag. Unity
        /// rejects a tag that is not defined in its Tag Manager.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public bool CompareTag(string value)
        {
            // This is a plain string comparison, so an undefined tag just gives false. Unity
            // reports an error when the compared tag is not defined.
            return tag == value;
        }

        public bool isStatic { get; set; }

        public Scene scene
        {
            get { return SceneManager.SceneOf(this); }
        }

        public bool activeSelf
        {
            get { return activeSelfValue; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (destroyed || IsAsset || !activeSelfValue)
                {
                    return false;
                }
                Transform parent = transformValue.parent;
                return parent == null || parent.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            // Calling SetActive on a destroyed object is silently ignored in this stub. In Unity,
            // using a destroyed GameObject throws MissingReferenceException.
            if (activeSelfValue == value || destroyed)
            {
                return;
            }
            bool wasActive = activeInHierarchy;
            activeSelfValue = value;
            bool isActive = activeInHierarchy;
            if (!wasActive && isActive)
            {
                Lifecycle.Activate(this);
            }
            else if (wasActive && !isActive)
            {
                Lifecycle.Deactivate(this);
            }
        }

        /// <summary>Internal: sets the flag without any message (asset loading and copying).</summary>
        internal void SetActiveSilently(bool value)
        {
            activeSelfValue = value;
        }

        internal void MarkDontDestroyOnLoad()
        {
            DontDestroy = true;
            SceneHandle = SceneManager.DontDestroyHandle;
        }

        // ---- components ----

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(Transform))
            {
                return null;
            }
            if (componentType == typeof(RectTransform))
            {
                if (!(transformValue is RectTransform))
                {
                    ReplaceTransform(new RectTransform());
                }
                return transformValue;
            }
            foreach (object attribute in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                RequireComponent required = (RequireComponent)attribute;
                foreach (Type t in new[] { required.m_Type0, required.m_Type1, required.m_Type2 })
                {
                    if (t != null && GetComponent(t) == null)
                    {
                        AddComponent(t);
                    }
                }
            }
            Component component = (Component)Activator.CreateInstance(componentType, true);
            AttachComponent(component);
            if (activeInHierarchy)
            {
                Lifecycle.Awaken(component);
            }
            return component;
        }

        /// <summary>Adds an already made component without any message (asset loading and copying).</summary>
        internal void AttachComponent(Component component)
        {
            component.Attach(this);
            ComponentList.Add(component);
        }

        internal void DetachComponent(Component component)
        {
            ComponentList.Remove(component);
        }

        public T GetComponent<T>()
        {
            object found = GetComponent(typeof(T));
            return found == null ? default(T) : (T)found;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in ComponentList)
            {
                if (!c.destroyed && type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public Component GetComponent(string type)
        {
            foreach (Component c in ComponentList)
            {
                if (!c.destroyed && c.GetType().Name == type)
                {
                    return c;
                }
            }
            return null;
        }

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            GetComponents(list);
            return list.ToArray();
        }

        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            foreach (Component c in ComponentList)
            {
                if (!c.destroyed && c is T)
                {
                    results.Add((T)(object)c);
                }
            }
        }

        public Component[] GetComponents(Type type)
        {
            List<Component> list = new List<Component>();
            foreach (Component c in ComponentList)
            {
                if (!c.destroyed && type.IsInstanceOfType(c))
                {
                    list.Add(c);
                }
            }
            return list.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }

        public Component GetComponentInChildren(Type type)
        {
            return GetComponentInChildren(type, false);
        }

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            List<Component> list = new List<Component>();
            CollectInChildren(type, includeInactive, list);
            return list.Count > 0 ? list[0] : null;
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<Component> list = new List<Component>();
            CollectInChildren(typeof(T), includeInactive, list);
            T[] result = new T[list.Count];
            for (int i = 0; i < list.Count; i++)
            {
                result[i] = (T)(object)list[i];
            }
            return result;
        }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            results.AddRange(GetComponentsInChildren<T>(includeInactive));
        }

        private void CollectInChildren(Type type, bool includeInactive, List<Component> list)
        {
            if (!includeInactive && !activeInHierarchy && !IsAsset)
            {
                return;
            }
            if (!includeInactive && IsAsset && !activeSelfValue)
            {
                return;
            }
            foreach (Component c in ComponentList)
            {
                if (!c.destroyed && type.IsInstanceOfType(c))
                {
                    list.Add(c);
                }
            }
            foreach (Transform child in transformValue.ChildList)
            {
                child.gameObject.CollectInChildren(type, includeInactive, list);
            }
        }

        public T GetComponentInParent<T>()
        {
            return GetComponentInParent<T>(false);
        }

        public T GetComponentInParent<T>(bool includeInactive)
        {
            Component found = GetComponentInParent(typeof(T), includeInactive);
            return found == null ? default(T) : (T)(object)found;
        }

        public Component GetComponentInParent(Type type)
        {
            return GetComponentInParent(type, false);
        }

        public Component GetComponentInParent(Type type, bool includeInactive)
        {
            for (Transform t = transformValue; t != null; t = t.parent)
            {
                if (!includeInactive && !t.gameObject.activeInHierarchy && !IsAsset)
                {
                    continue;
                }
                Component c = t.gameObject.GetComponent(type);
                if (c != null)
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponentsInParent<T>()
        {
            return GetComponentsInParent<T>(false);
        }

        public T[] GetComponentsInParent<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            for (Transform t = transformValue; t != null; t = t.parent)
            {
                if (!includeInactive && !t.gameObject.activeInHierarchy && !IsAsset)
                {
                    continue;
                }
                list.AddRange(t.gameObject.GetComponents<T>());
            }
            return list.ToArray();
        }

        // ---- messages ----

        public void SendMessage(string methodName)
        {
            SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value)
        {
            SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            SendMessage(methodName, null, options);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = Messages.Send(this, methodName, value, value != null);
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        public void BroadcastMessage(string methodName)
        {
            BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver);
        }

        public void BroadcastMessage(string methodName, object parameter)
        {
            BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver);
        }

        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
        {
            // The options argument is ignored, so no error is ever logged when nothing receives
            // the message. Unity logs a "has no receiver" error under
            // SendMessageOptions.RequireReceiver, which is what the shorter overloads pass.
            foreach (Transform t in GetComponentsInChildren<Transform>())
            {
                Messages.Send(t.gameObject, methodName, parameter, parameter != null);
            }
        }

        // ---- find ----

        /// <summary>Finds an active GameObject by name, or by a path such as "Canvas/Panel/Button".</summary>
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            bool rooted = name.StartsWith("/");
            string path = rooted ? name.Substring(1) : name;
            string[] parts = path.Split('/');
            foreach (GameObject go in live)
            {
                if (go.destroyed || !go.activeInHierarchy || go.name != parts[parts.Length - 1])
                {
                    continue;
                }
                Transform t = go.transform;
                bool match = true;
                for (int i = parts.Length - 2; i >= 0; i--)
                {
                    t = t.parent;
                    if (t == null || t.name != parts[i])
                    {
                        match = false;
                        break;
                    }
                }
                if (match && (!rooted || t.parent == null))
                {
                    return go;
                }
            }
            return null;
        }

        public static GameObject FindWithTag(string tag)
        {
            // A tag that is not defined just finds nothing and gives null in this stub. Unity
            // throws a UnityException for a tag that is not defined.
            foreach (GameObject go in live)
            {
                if (!go.destroyed && go.activeInHierarchy && go.tag == tag)
                {
                    return go;
                }
            }
            return null;
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            return FindWithTag(tag);
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            List<GameObject> list = new List<GameObject>();
            foreach (GameObject go in live)
            {
                if (!go.destroyed && go.activeInHierarchy && go.tag == tag)
                {
                    list.Add(go);
                }
            }
            return list.ToArray();
        }

        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            GameObject go = new GameObject(type.ToString());
            go.AddComponent<MeshFilter>();
            go.AddComponent<MeshRenderer>();
            // Only a Cube gets a collider here, and no mesh or material is assigned. Unity gives
            // each primitive a collider of a matching kind (a sphere, capsule or mesh collider for
            // the others) and also sets its mesh and default material.
            if (type == PrimitiveType.Cube)
            {
                go.AddComponent<BoxCollider>();
            }
            return go;
        }

        // ---- destruction ----

        internal override void DestroyNow()
        {
            if (destroyed)
            {
                return;
            }
            if (IsAsset)
            {
                MarkDestroyedTree();
                return;
            }
            bool wasActive = activeInHierarchy;
            Lifecycle.DestroyTree(this, wasActive);
            Transform parent = transformValue.parent;
            if (parent != null)
            {
                parent.ChildList.Remove(transformValue);
            }
            transformValue.parentValue = null;
        }

        internal void MarkDestroyedTree()
        {
            foreach (Transform child in new List<Transform>(transformValue.ChildList))
            {
                child.gameObject.MarkDestroyedTree();
            }
            foreach (Component c in ComponentList)
            {
                c.destroyed = true;
            }
            destroyed = true;
            live.Remove(this);
        }
    }

    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1
    }

    public enum PrimitiveType
    {
        Sphere = 0,
        Capsule = 1,
        Cylinder = 2,
        Cube = 3,
        Plane = 4,
        Quad = 5
    }
}
