// Stand-in for Unity's UnityEngine.Object: names, instance ids, Instantiate/Destroy/DontDestroyOnLoad and
// the "fake null" of a destroyed object (==, != and the implicit bool).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        private static int nextInstanceId = 1;

        [NonSerialized] private string objectName = "";
        [NonSerialized] private int instanceId;
        [NonSerialized] internal bool destroyed;

        public Object()
        {
            instanceId = nextInstanceId++;
        }

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value ?? ""; }
        }

        public int GetInstanceID()
        {
            return instanceId;
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public override bool Equals(object other)
        {
            return ReferenceEquals(this, other) || (other == null && destroyed);
        }

        public override int GetHashCode()
        {
            return instanceId;
        }

        private static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b))
            {
                return IsNull(a) && IsNull(b);
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        // ---- Instantiate ----

        public static Object Instantiate(Object original)
        {
            return ObjectCopier.Instantiate(original, null, false);
        }

        public static Object Instantiate(Object original, Transform parent)
        {
            return ObjectCopier.Instantiate(original, parent, false);
        }

        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
        {
            return ObjectCopier.Instantiate(original, parent, instantiateInWorldSpace);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            Object copy = ObjectCopier.Instantiate(original, null, false);
            ObjectCopier.Place(copy, position, rotation);
            return copy;
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
        {
            Object copy = ObjectCopier.Instantiate(original, parent, true);
            ObjectCopier.Place(copy, position, rotation);
            return copy;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)ObjectCopier.Instantiate(original, null, false);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)ObjectCopier.Instantiate(original, parent, false);
        }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)ObjectCopier.Instantiate(original, parent, worldPositionStays);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Instantiate((Object)original, position, rotation);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)Instantiate((Object)original, position, rotation, parent);
        }

        // ---- Destroy ----

        /// <summary>Destroys the object at the end of the current frame (or after t seconds of scaled time).</summary>
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj))
            {
                return;
            }
            EngineLoop.ScheduleDestroy(obj, t);
        }

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (IsNull(obj))
            {
                return;
            }
            obj.DestroyNow();
        }

        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            // allowDestroyingAssets is ignored and any object is destroyed, while Unity refuses to
            // destroy an asset through DestroyImmediate unless this flag is true.
            DestroyImmediate(obj);
        }

        /// <summary>Runs the destruction of this object now (messages, unlinking, fake null).</summary>
        internal virtual void DestroyNow()
        {
            destroyed = true;
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if (go == null && target is Component)
            {
                go = ((Component)target).gameObject;
            }
            if (go != null)
            {
                // Unity documents DontDestroyOnLoad for root GameObjects, or components on them,
                // and logs a warning when given a child, whereas this stub marks the root of the
                // child's tree.
                go.transform.root.gameObject.MarkDontDestroyOnLoad();
            }
        }

        // ---- Find ----

        public static T FindObjectOfType<T>() where T : Object
        {
            T[] all = FindObjectsOfType<T>();
            return all.Length > 0 ? all[0] : null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> found = new List<T>();
            foreach (GameObject go in GameObject.AllLive())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                if (go is T)
                {
                    found.Add(go as T);
                }
                foreach (Component c in go.ComponentList)
                {
                    if (c is T)
                    {
                        found.Add(c as T);
                    }
                }
            }
            return found.ToArray();
        }

        public static Object FindObjectOfType(Type type)
        {
            Object[] all = FindObjectsOfType(type);
            return all.Length > 0 ? all[0] : null;
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> found = new List<Object>();
            foreach (GameObject go in GameObject.AllLive())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                // Only components are matched here, so typeof(GameObject) finds nothing; Unity's
                // FindObjectsOfType(Type) returns the active GameObjects for it, as the generic
                // form above does.
                foreach (Component c in go.ComponentList)
                {
                    if (type.IsInstanceOfType(c))
                    {
                        found.Add(c);
                    }
                }
            }
            return found.ToArray();
        }
    }
}
