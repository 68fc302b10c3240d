// Stand-in for the Unity player's frame loop: one call runs one frame with a fixed step of 1/30 s of
// scaled time. Order within a frame, as in Unity: scene loads, Start, Update, Invoke, coroutines, animators,
// LateUpdate, WaitForEndOfFrame coroutines, then the destroys of the frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineLoop
    {
        public const float FrameStep = 1f / 30f;

        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<PendingDestroy> destroys = new List<PendingDestroy>();
        private static readonly List<PendingInvoke> invokes = new List<PendingInvoke>();

        /// <summary>Set by Application.Quit(); the Player stops its loop when it is true.</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>True while RunFrame runs.</summary>
        public static bool InFrame { get; private set; }

        /// <summary>Stand-in parts that need a step each frame: run at the start of the frame, before Start/Update.</summary>
        internal static event Action FrameStarting;

        /// <summary>Run after Update and the coroutines, before LateUpdate (the animators).</summary>
        internal static event Action AnimationStep;

        /// <summary>Run at the very end of the frame.</summary>
        internal static event Action FrameEnded;

        /// <summary>Run by Reset, so that each part of the stand-in clears its state (devices, caches, ...).</summary>
        internal static event Action Resetting;

        public static void RunFrame()
        {
            InFrame = true;
            try
            {
                Time.Advance(FrameStep);
                if (FrameStarting != null)
                {
                    FrameStarting();
                }
                SceneManager.RunPendingLoads();
                Lifecycle.RunPendingStarts();
                // RunFrame itself sends only Update and LateUpdate. Unity's player loop also calls
                // FixedUpdate at its fixed physics rate, which nothing in this method sends.
                Lifecycle.SendFrameMessage("Update");
                RunInvokes();
                StepCoroutines(false);
                if (AnimationStep != null)
                {
                    AnimationStep();
                }
                Lifecycle.SendFrameMessage("LateUpdate");
                StepCoroutines(true);
                RunDestroys();
                if (FrameEnded != null)
                {
                    FrameEnded();
                }
            }
            finally
            {
                InFrame = false;
            }
        }

        public static void RunFrames(int n)
        {
            for (int i = 0; i < n; i++)
            {
                RunFrame();
            }
        }

        /// <summary>Runs frames until done() is true (checked before each frame) or maxFrames have run.</summary>
        public static bool RunUntil(Func<bool> done, int maxFrames)
        {
            for (int i = 0; i < maxFrames && !done(); i++)
            {
                RunFrame();
            }
            return done();
        }

        /// <summary>For tests: destroys every object and clears coroutines, time, scenes and the other stand-in state.</summary>
        public static void Reset()
        {
            foreach (GameObject go in GameObject.AllLive())
            {
                if (!go.destroyed && go.transform.parent == null)
                {
                    go.DestroyNow();
                }
            }
            GameObject.ClearLive();
            Lifecycle.Clear();
            coroutines.Clear();
            destroys.Clear();
            invokes.Clear();
            Time.Reset();
            SceneManager.Reset();
            QuitRequested = false;
            if (Resetting != null)
            {
                Resetting();
            }
        }

        // ---- destroy ----

        private struct PendingDestroy
        {
            public Object Target;
            public double Time;
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            destroys.Add(new PendingDestroy { Target = obj, Time = UnityEngine.Time.Exact + delay });
        }

        private static void RunDestroys()
        {
            List<PendingDestroy> due = destroys.FindAll(d => Reached(d.Time));
            destroys.RemoveAll(d => Reached(d.Time));
            foreach (PendingDestroy d in due)
            {
                if (!d.Target.destroyed)
                {
                    d.Target.DestroyNow();
                }
            }
        }

        // ---- Invoke ----

        private sealed class PendingInvoke
        {
            public MonoBehaviour Target;
            public string Method;
            public double Time;
            public float Repeat;
        }

        internal static void AddInvoke(MonoBehaviour target, string method, float delay, float repeat)
        {
            invokes.Add(new PendingInvoke { Target = target, Method = method, Time = UnityEngine.Time.Exact + delay, Repeat = repeat });
        }

        internal static void CancelInvokesOf(MonoBehaviour target)
        {
            invokes.RemoveAll(i => ReferenceEquals(i.Target, target));
        }

        internal static void CancelInvokesOf(MonoBehaviour target, string method)
        {
            invokes.RemoveAll(i => ReferenceEquals(i.Target, target) && i.Method == method);
        }

        internal static bool IsInvoking(MonoBehaviour target, string method)
        {
            return invokes.Exists(i => ReferenceEquals(i.Target, target) && (method == null || i.Method == method));
        }

        private static void RunInvokes()
        {
            foreach (PendingInvoke i in invokes.ToArray())
            {
                if (!Reached(i.Time) || !invokes.Contains(i))
                {
                    continue;
                }
                if (i.Repeat > 0f)
                {
                    i.Time += i.Repeat;
                }
                else
                {
                    invokes.Remove(i);
                }
                if (i.Target.destroyed)
                {
                    invokes.Remove(i);
                    continue;
                }
                MethodInfo m = Messages.Find(i.Target.GetType(), i.Method);
                if (m == null)
                {
                    Debug.LogError("Trying to Invoke method: " + i.Target.GetType().Name + "." + i.Method + " couldn't be called.");
                    continue;
                }
                Messages.Invoke(m, i.Target, null);
            }
        }

        // ---- coroutines ----

        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            Coroutine c = new Coroutine();
            c.Owner = owner;
            c.Routine = routine;
            c.MethodName = methodName;
            c.Stack.Push(routine);
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopRoutine(Coroutine c)
        {
            c.Finished = true;
            coroutines.Remove(c);
        }

        internal static void StopRoutines(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (ReferenceEquals(c.Owner, owner) && match(c))
                {
                    StopRoutine(c);
                }
            }
        }

        internal static void StopCoroutinesOf(MonoBehaviour owner)
        {
            StopRoutines(owner, c => true);
        }

        private static void StepCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.Finished)
                {
                    continue;
                }
                if (c.Owner.destroyed || !c.Owner.gameObject.activeInHierarchy)
                {
                    StopRoutine(c);
                    continue;
                }
                if (c.EndOfFrame != endOfFrame || !IsReady(c))
                {
                    continue;
                }
                Advance(c);
            }
        }

        /// <summary>Whether the scaled time has reached t (with a margin for the rounding of the frame step).</summary>
        private static bool Reached(double t)
        {
            return Time.Exact >= t - 1e-6;
        }

        private static bool IsReady(Coroutine c)
        {
            if (c.EndOfFrame)
            {
                return true;
            }
            if (c.LastRunFrame == Time.frameCount)
            {
                return false;
            }
            if (Time.frameCount < c.ResumeFrame || !Reached(c.ResumeTime))
            {
                return false;
            }
            object w = c.WaitFor;
            if (w == null)
            {
                return true;
            }
            if (w is Coroutine)
            {
                return ((Coroutine)w).Finished;
            }
            if (w is AsyncOperation)
            {
                return ((AsyncOperation)w).isDone;
            }
            if (w is CustomYieldInstruction)
            {
                return !((CustomYieldInstruction)w).keepWaiting;
            }
            return true;
        }

        /// <summary>Runs the coroutine until its next wait (or its end).</summary>
        private static void Advance(Coroutine c)
        {
            c.LastRunFrame = Time.frameCount;
            c.EndOfFrame = false;
            c.WaitFor = null;
            c.ResumeFrame = 0;
            c.ResumeTime = double.NegativeInfinity;
            while (!c.Finished)
            {
                if (c.Stack.Count == 0)
                {
                    StopRoutine(c);
                    return;
                }
                IEnumerator top = c.Stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    StopRoutine(c);
                    return;
                }
                if (c.Finished)
                {
                    return;
                }
                if (!more)
                {
                    c.Stack.Pop();
                    continue;
                }
                if (SetWait(c, top.Current))
                {
                    return;
                }
            }
        }

        /// <summary>Records what the yielded value waits for; false when the coroutine goes on at once.</summary>
        private static bool SetWait(Coroutine c, object y)
        {
            // yield return new WaitForFixedUpdate() resumes on the next frame here, just as yield
            // return null does. In Unity it resumes after the next physics step, and a frame can
            // have several physics steps or none.
            if (y == null || y is WaitForFixedUpdate)
            {
                c.ResumeFrame = Time.frameCount + 1;
                return true;
            }
            if (y is WaitForSeconds)
            {
                c.ResumeTime = Time.Exact + ((WaitForSeconds)y).Seconds;
                return true;
            }
            if (y is WaitForEndOfFrame)
            {
                c.EndOfFrame = true;
                return true;
            }
            if (y is Coroutine)
            {
                if (((Coroutine)y).Finished)
                {
                    return false;
                }
                c.WaitFor = y;
                return true;
            }
            if (y is AsyncOperation)
            {
                if (((AsyncOperation)y).isDone)
                {
                    return false;
                }
                c.WaitFor = y;
                return true;
            }
            if (y is CustomYieldInstruction)
            {
                if (!((CustomYieldInstruction)y).keepWaiting)
                {
                    return false;
                }
                c.WaitFor = y;
                return true;
            }
            if (y is IEnumerator)
            {
                c.Stack.Push((IEnumerator)y);
                return false;
            }
            c.ResumeFrame = Time.frameCount + 1;
            return true;
        }
    }
}
