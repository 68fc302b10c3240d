// Stand-in for Unity's UnityEngine.MonoBehaviour: coroutines (started, stopped by handle, routine or name)
// and Invoke by name. The messages themselves (Awake, Start, Update, ...) are sent by Lifecycle/EngineLoop.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] private bool guiLayout = true;

        public bool useGUILayout
        {
            get { return guiLayout; }
            set { guiLayout = value; }
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return StartCoroutineNamed(routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine(methodName, null);
        }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo method = FindNamed(methodName, value != null);
            if (method == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            object routine = method.Invoke(this, method.GetParameters().Length == 1 ? new[] { value } : null);
            return StartCoroutineNamed(routine as IEnumerator, methodName);
        }

        private Coroutine StartCoroutineNamed(IEnumerator routine, string methodName)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            if (destroyed || gameObject == null || !gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return EngineLoop.StartRoutine(this, routine, methodName);
        }

        private MethodInfo FindNamed(string methodName, bool withValue)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            for (Type t = GetType(); t != null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(flags | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == methodName && m.GetParameters().Length == (withValue ? 1 : 0))
                    {
                        return m;
                    }
                }
            }
            return null;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
            {
                EngineLoop.StopRoutine(routine);
            }
        }

        public void StopCoroutine(IEnumerator routine)
        {
            EngineLoop.StopRoutines(this, c => c.Routine == routine);
        }

        public void StopCoroutine(string methodName)
        {
            EngineLoop.StopRoutines(this, c => c.MethodName == methodName);
        }

        public void StopAllCoroutines()
        {
            EngineLoop.StopCoroutinesOf(this);
        }

        public void Invoke(string methodName, float time)
        {
            EngineLoop.AddInvoke(this, methodName, time, -1f);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            EngineLoop.AddInvoke(this, methodName, time, repeatRate);
        }

        public void CancelInvoke()
        {
            EngineLoop.CancelInvokesOf(this);
        }

        public void CancelInvoke(string methodName)
        {
            EngineLoop.CancelInvokesOf(this, methodName);
        }

        public bool IsInvoking()
        {
            return EngineLoop.IsInvoking(this, null);
        }

        public bool IsInvoking(string methodName)
        {
            return EngineLoop.IsInvoking(this, methodName);
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }
    }

    public class ScriptableObject : Object
    {
        public ScriptableObject()
        {
        }

        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = "";
            so.SendCreated();
            return so;
        }

        public static ScriptableObject CreateInstance(string className)
        {
            Type type = AssetLoader.FindType(className);
            return type == null ? null : CreateInstance(type);
        }

        /// <summary>Unity sends Awake and OnEnable to a ScriptableObject when it is created or loaded.</summary>
        internal void SendCreated()
        {
            CallMessage("Awake");
            CallMessage("OnEnable");
        }

        private void CallMessage(string message)
        {
            MethodInfo m = null;
            for (Type t = GetType(); t != null && m == null && t != typeof(ScriptableObject); t = t.BaseType)
            {
                m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            }
            if (m != null)
            {
                Messages.Invoke(m, this, null);
            }
        }

        internal override void DestroyNow()
        {
            if (!destroyed)
            {
                CallMessage("OnDisable");
                CallMessage("OnDestroy");
            }
            base.DestroyNow();
        }
    }
}
