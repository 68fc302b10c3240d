// Stand-in for Unity's yield instructions: YieldInstruction, Coroutine, WaitForSeconds (scaled time),
// WaitForSecondsRealtime, WaitForEndOfFrame, WaitForFixedUpdate, WaitUntil, WaitWhile,
// CustomYieldInstruction (waits while keepWaiting) and AsyncOperation (waits until isDone).
// Anything else "done-able" (WWW, UnityWebRequestAsyncOperation, AssetBundleRequest, ...) derives from
// CustomYieldInstruction or AsyncOperation so that the scheduler in EngineLoop waits on it.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    /// <summary>A running coroutine: a stack of IEnumerators, the innermost one on top.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour Owner;
        internal IEnumerator Routine;
        internal string MethodName;
        internal readonly Stack<IEnumerator> Stack = new Stack<IEnumerator>();
        internal bool Finished;
        internal int LastRunFrame = -1;

        // what it waits for
        internal int ResumeFrame;
        internal double ResumeTime = double.NegativeInfinity;
        internal object WaitFor;
        internal bool EndOfFrame;

        internal Coroutine()
        {
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;

        public WaitForSeconds(float seconds)
        {
            Seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    /// <summary>A yield instruction that holds the coroutine while keepWaiting is true.</summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public virtual void Reset()
        {
        }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private float endTime = -1f;

        public WaitForSecondsRealtime(float time)
        {
            waitTime = time;
        }

        public float waitTime { get; set; }

        public override bool keepWaiting
        {
            get
            {
                if (endTime < 0f)
                {
                    endTime = Time.realtimeSinceStartup + waitTime;
                }
                bool waiting = Time.realtimeSinceStartup < endTime;
                if (!waiting)
                {
                    endTime = -1f;
                }
                return waiting;
            }
        }

        public override void Reset()
        {
            endTime = -1f;
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate)
        {
            this.predicate = predicate;
        }

        public override bool keepWaiting
        {
            get { return !predicate(); }
        }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;

        public WaitWhile(Func<bool> predicate)
        {
            this.predicate = predicate;
        }

        public override bool keepWaiting
        {
            get { return predicate(); }
        }
    }

    /// <summary>An operation that finishes later; a coroutine yielding it resumes once isDone is true.</summary>
    public class AsyncOperation : YieldInstruction
    {
        private bool done;
        private float progressValue;

        public AsyncOperation()
        {
        }

        public virtual bool isDone
        {
            get { return done; }
        }

        public virtual float progress
        {
            get { return done ? 1f : progressValue; }
        }

        public bool allowSceneActivation { get; set; } = true;

        public int priority { get; set; }

        public event Action<AsyncOperation> completed;

        /// <summary>For the stand-in: marks the operation done and raises completed.</summary>
        protected internal void SetDone()
        {
            if (done)
            {
                return;
            }
            done = true;
            progressValue = 1f;
            if (completed != null)
            {
                completed(this);
            }
        }

        /// <summary>For the stand-in: the progress while not done.</summary>
        protected internal void SetProgress(float value)
        {
            progressValue = value;
        }
    }
}
