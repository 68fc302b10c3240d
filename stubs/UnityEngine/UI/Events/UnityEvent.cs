// Stand-in for Unity's UnityEngine.Events: UnityEvent, UnityEvent<T0> and the UnityAction delegates.
//
// Persistent listeners (the ones set in a prefab, e.g. a Button's onClick calling a method of a
// screen) are an ordinary serialized field of the event, filled by the asset loader like any other:
//   "m_PersistentCalls": [ { "m_Target": <reference to a UnityEngine.Object>,
//                            "m_MethodName": "OnChoiceClick",
//                            "m_Mode": "Int",
//                            "m_IntArgument": 1, "m_FloatArgument": 0, "m_StringArgument": "",
//                            "m_BoolArgument": false, "m_ObjectArgument": <reference or null> } ]
// m_Mode (PersistentListenerMode) picks the argument: EventDefined (the default: the event's own
// argument, or none when the method takes none), Void (none), Object, Int, Float, String, Bool.
// Invoke calls the persistent targets by reflection (public or not), skipping destroyed or missing
// targets, then the listeners added at run time with AddListener.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public enum PersistentListenerMode
    {
        EventDefined,
        Void,
        Object,
        Int,
        Float,
        String,
        Bool
    }

    /// <summary>
    /// One listener set in the inspector: a method of a target object and its argument.
    /// </summary>
    [Serializable]
    public class PersistentCall
    {
        [SerializeField] private Object m_Target;
        [SerializeField] private string m_MethodName;
        [SerializeField] private PersistentListenerMode m_Mode;
        [SerializeField] private int m_IntArgument;
        [SerializeField] private float m_FloatArgument;
        [SerializeField] private string m_StringArgument;
        [SerializeField] private bool m_BoolArgument;
        [SerializeField] private Object m_ObjectArgument;

        internal void Invoke(object[] eventArgs)
        {
            if (m_Target == null || string.IsNullOrEmpty(m_MethodName))
                return;
            object[] args;
            switch (m_Mode)
            {
                case PersistentListenerMode.Void: args = new object[0]; break;
                case PersistentListenerMode.Object: args = new object[] { m_ObjectArgument }; break;
                case PersistentListenerMode.Int: args = new object[] { m_IntArgument }; break;
                case PersistentListenerMode.Float: args = new object[] { m_FloatArgument }; break;
                case PersistentListenerMode.String: args = new object[] { m_StringArgument }; break;
                case PersistentListenerMode.Bool: args = new object[] { m_BoolArgument }; break;
                default: args = eventArgs; break;
            }
            MethodInfo method = FindMethod(m_Target.GetType(), args.Length);
            if (method == null && m_Mode == PersistentListenerMode.EventDefined && args.Length > 0)
            {
                args = new object[0];
                method = FindMethod(m_Target.GetType(), 0);
            }
            if (method == null)
            {
                Debug.LogError("UnityEvent: no method " + m_MethodName + " with " + args.Length + " argument(s) on " + m_Target.GetType().Name);
                return;
            }
            try
            {
                method.Invoke(m_Target, args);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        private MethodInfo FindMethod(Type type, int parameterCount)
        {
            for (; type != null; type = type.BaseType)
            {
                foreach (MethodInfo method in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (method.Name == m_MethodName && method.GetParameters().Length == parameterCount)
                        return method;
                }
            }
            return null;
        }
    }

    public abstract class UnityEventBase
    {
        [SerializeField] private List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        private List<Delegate> runtimeCalls;

        private List<Delegate> RuntimeCalls
        {
            get
            {
                if (runtimeCalls == null)
                    runtimeCalls = new List<Delegate>();
                return runtimeCalls;
            }
        }

        /// <summary>
        /// Removes the listeners added at run time; the persistent ones stay, as in Unity.
        /// </summary>
        public void RemoveAllListeners()
        {
            RuntimeCalls.Clear();
        }

        protected void AddCall(Delegate call)
        {
            RuntimeCalls.Add(call);
        }

        protected void RemoveCall(Delegate call)
        {
            RuntimeCalls.Remove(call);
        }

        /// <summary>
        /// Calls the persistent listeners and returns a copy of the run-time ones, which the caller
        /// invokes next (a listener may change the list).
        /// </summary>
        protected Delegate[] InvokePersistent(object[] eventArgs)
        {
            if (m_PersistentCalls != null)
            {
                foreach (PersistentCall call in m_PersistentCalls.ToArray())
                    call.Invoke(eventArgs);
            }
            return RuntimeCalls.ToArray();
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call)
        {
            AddCall(call);
        }

        public void RemoveListener(UnityAction call)
        {
            RemoveCall(call);
        }

        public void Invoke()
        {
            foreach (Delegate call in InvokePersistent(new object[0]))
                ((UnityAction)call)();
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call)
        {
            AddCall(call);
        }

        public void RemoveListener(UnityAction<T0> call)
        {
            RemoveCall(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (Delegate call in InvokePersistent(new object[] { arg0 }))
                ((UnityAction<T0>)call)(arg0);
        }
    }
}
