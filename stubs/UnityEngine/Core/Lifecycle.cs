// Stand-in for the part of the Unity player that sends MonoBehaviour messages: Awake, OnEnable, Start,
// OnDisable and OnDestroy found by reflection as Unity does, and SendMessage.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>The parameterless method of that name, searched from the class up to its bases.</summary>
        internal static MethodInfo Find(Type type, string name)
        {
            MethodInfo found;
            if (cache.TryGetValue((type, name), out found))
            {
                return found;
            }
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(Flags))
                {
                    if (m.Name == name && m.GetParameters().Length == 0 && !m.IsGenericMethodDefinition)
                    {
                        found = m;
                        break;
                    }
                }
                if (found != null)
                {
                    break;
                }
            }
            cache[(type, name)] = found;
            return found;
        }

        internal static bool Has(Component c, string name)
        {
            return Find(c.GetType(), name) != null;
        }

        /// <summary>Calls the message; exceptions are logged as Unity does, and the call goes on.</summary>
        internal static object Call(Component c, string name)
        {
            MethodInfo m = Find(c.GetType(), name);
            if (m == null)
            {
                return null;
            }
            return Invoke(m, c, null);
        }

        internal static object Invoke(MethodInfo m, object target, object[] args)
        {
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }

        /// <summary>SendMessage: every component of the GameObject with a method of that name gets the call.</summary>
        internal static bool Send(GameObject go, string name, object value, bool hasValue)
        {
            bool received = false;
            foreach (Component c in new List<Component>(go.ComponentList))
            {
                if (c.destroyed || !(c is Behaviour))
                {
                    continue;
                }
                for (Type t = c.GetType(); t != null && t != typeof(object); t = t.BaseType)
                {
                    MethodInfo chosen = null;
                    object[] args = null;
                    foreach (MethodInfo m in t.GetMethods(Flags))
                    {
                        if (m.Name != name || m.IsGenericMethodDefinition)
                        {
                            continue;
                        }
                        ParameterInfo[] ps = m.GetParameters();
                        if (ps.Length == 1 && hasValue && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value)))
                        {
                            chosen = m;
                            args = new[] { value };
                            break;
                        }
                        if (ps.Length == 0 && chosen == null)
                        {
                            chosen = m;
                        }
                    }
                    if (chosen != null)
                    {
                        Invoke(chosen, c, args);
                        received = true;
                        break;
                    }
                }
            }
            return received;
        }
    }

    internal static class Lifecycle
    {
        /// <summary>Every behaviour that got Awake and is not destroyed, in the order they awoke.</summary>
        internal static readonly List<Behaviour> Behaviours = new List<Behaviour>();
        internal static readonly List<Behaviour> PendingStart = new List<Behaviour>();

        /// <summary>The root and the GameObjects under it that are active themselves, parents first.</summary>
        private static List<GameObject> ActiveTree(GameObject root)
        {
            List<GameObject> list = new List<GameObject>();
            list.Add(root);
            foreach (Transform child in root.transform.ChildList)
            {
                Collect(child.gameObject, list);
            }
            return list;
        }

        private static void Collect(GameObject go, List<GameObject> list)
        {
            if (!go.activeSelf)
            {
                return;
            }
            list.Add(go);
            foreach (Transform child in go.transform.ChildList)
            {
                Collect(child.gameObject, list);
            }
        }

        /// <summary>The tree became active in the hierarchy: Awake (once) and OnEnable for each behaviour.</summary>
        internal static void Activate(GameObject root)
        {
            foreach (GameObject go in ActiveTree(root))
            {
                foreach (Component c in new List<Component>(go.ComponentList))
                {
                    if (!go.activeInHierarchy)
                    {
                        break;
                    }
                    Awaken(c);
                }
            }
        }

        /// <summary>The tree became inactive: OnDisable for each enabled behaviour; its coroutines die.</summary>
        internal static void Deactivate(GameObject root)
        {
            foreach (GameObject go in ActiveTree(root))
            {
                foreach (Component c in new List<Component>(go.ComponentList))
                {
                    Disable(c);
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb != null)
                    {
                        EngineLoop.StopCoroutinesOf(mb);
                    }
                }
            }
        }

        internal static void Awaken(Component c)
        {
            Behaviour b = c as Behaviour;
            if (b == null || c.destroyed)
            {
                return;
            }
            if (!b.Awoken)
            {
                b.Awoken = true;
                Behaviours.Add(b);
                Messages.Call(b, "Awake");
            }
            if (b.enabled && !b.destroyed && b.gameObject.activeInHierarchy)
            {
                Enable(b);
            }
        }

        internal static void Enable(Behaviour b)
        {
            if (b.EnableSent)
            {
                return;
            }
            b.EnableSent = true;
            if (!b.Started && !PendingStart.Contains(b))
            {
                PendingStart.Add(b);
            }
            Messages.Call(b, "OnEnable");
        }

        internal static void Disable(Component c)
        {
            Behaviour b = c as Behaviour;
            if (b == null || !b.EnableSent)
            {
                return;
            }
            b.EnableSent = false;
            Messages.Call(b, "OnDisable");
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b.gameObject == null || !b.gameObject.activeInHierarchy || !b.Awoken)
            {
                return;
            }
            if (b.enabled)
            {
                Enable(b);
            }
            else
            {
                Disable(b);
            }
        }

        /// <summary>Runs the Start of every behaviour that waits for it and is enabled now.</summary>
        internal static void RunPendingStarts()
        {
            while (true)
            {
                Behaviour next = null;
                foreach (Behaviour b in PendingStart)
                {
                    if (b.EnableSent && !b.destroyed)
                    {
                        next = b;
                        break;
                    }
                }
                if (next == null)
                {
                    PendingStart.RemoveAll(b => b.destroyed);
                    return;
                }
                PendingStart.Remove(next);
                next.Started = true;
                object result = Messages.Call(next, "Start");
                IEnumerator routine = result as IEnumerator;
                MonoBehaviour mb = next as MonoBehaviour;
                if (routine != null && mb != null)
                {
                    mb.StartCoroutine(routine);
                }
            }
        }

        /// <summary>Sends a per-frame message (Update, LateUpdate) to every started, enabled behaviour.</summary>
        internal static void SendFrameMessage(string name)
        {
            // Behaviours are called in the order they awoke; Unity also applies its Script
            // Execution Order settings, which nothing in this file consults.
            foreach (Behaviour b in Behaviours.ToArray())
            {
                if (b.Started && b.EnableSent && !b.destroyed && Messages.Has(b, name))
                {
                    Messages.Call(b, name);
                }
            }
        }

        /// <param name="mark">False while a whole tree goes: its components all read as live until every OnDestroy has run.</param>
        internal static void DestroyComponent(Component c, bool active, bool mark = true)
        {
            Behaviour b = c as Behaviour;
            if (b != null && active)
            {
                Disable(b);
            }
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                EngineLoop.StopCoroutinesOf(mb);
                EngineLoop.CancelInvokesOf(mb);
            }
            if (b != null && b.Awoken)
            {
                Messages.Call(b, "OnDestroy");
            }
            c.destroyed = mark;
            if (b != null)
            {
                Behaviours.Remove(b);
                PendingStart.Remove(b);
            }
        }

        /// <summary>Destroys a GameObject and its children: OnDisable, then OnDestroy, then the fake null.</summary>
        internal static void DestroyTree(GameObject go, bool active)
        {
            if (go.destroyed)
            {
                return;
            }
            bool selfActive = active && go.activeSelf;
            foreach (Component c in new List<Component>(go.ComponentList))
            {
                if (!c.destroyed)
                {
                    DestroyComponent(c, selfActive, false);
                }
            }
            foreach (Transform child in new List<Transform>(go.transform.ChildList))
            {
                DestroyTree(child.gameObject, selfActive);
            }
            go.MarkDestroyedTree();
        }

        internal static void Clear()
        {
            Behaviours.Clear();
            PendingStart.Clear();
        }
    }
}
