// Stand-in for Unity's coroutines: yield instructions, Coroutine, AsyncOperation and the scheduler that resumes them.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    /// <summary>An IEnumerator that keeps the coroutine waiting while keepWaiting is true.</summary>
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

        public void Reset()
        {
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    /// <summary>Waits in unscaled time, so it ends while timeScale is 0.</summary>
    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly float waitUntil;

        public WaitForSecondsRealtime(float seconds)
        {
            // The end time is fixed at construction, so an instance kept and yielded again does
            // not wait; Unity's starts its timer when first checked and resets it once the wait
            // ends, so one instance can be reused.
            waitUntil = Time.realtimeSinceStartup + seconds;
        }

        public override bool keepWaiting
        {
            get { return Time.realtimeSinceStartup < waitUntil; }
        }
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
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

    public class AsyncOperation : YieldInstruction
    {
        private Action<AsyncOperation> completedHandlers;

        internal bool done;
        internal float progressValue;

        public bool isDone
        {
            get { return done; }
        }

        public float progress
        {
            // progress stays 0 until Complete sets it to 1; Unity reports values in between while
            // the operation runs.
            get { return progressValue; }
        }

        /// <summary>Raised once when the operation finishes (at once if it already has).</summary>
        public event Action<AsyncOperation> completed
        {
            add
            {
                if (done)
                {
                    value(this);
                }
                else
                {
                    completedHandlers += value;
                }
            }
            remove { completedHandlers -= value; }
        }

        internal void Complete()
        {
            if (done)
            {
                return;
            }
            done = true;
            progressValue = 1f;
            Action<AsyncOperation> handlers = completedHandlers;
            completedHandlers = null;
            if (handlers != null)
            {
                handlers(this);
            }
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait
        {
            NextFrame,
            Seconds,
            FixedUpdate,
            OtherCoroutine,
            Operation,
        }

        internal readonly MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool finished;
        internal Wait wait;
        internal int waitFrame;
        internal int waitFixedStep;
        internal double waitUntilTime;
        internal Coroutine waitCoroutine;
        internal AsyncOperation waitOperation;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        internal void Finish()
        {
            finished = true;
            stack.Clear();
        }
    }

    /// <summary>Runs coroutines: each frame after Update, and WaitForFixedUpdate ones after each fixed step.</summary>
    internal static class Coroutines
    {
        private static List<Coroutine> running = new List<Coroutine>();

        internal static int FixedStepCount;

        internal static void Clear()
        {
            foreach (Coroutine c in running)
            {
                c.Finish();
            }
            running = new List<Coroutine>();
            FixedStepCount = 0;
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine(owner, routine);
            running.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine c in running)
            {
                if (ReferenceEquals(c.owner, owner))
                {
                    c.Finish();
                }
            }
        }

        /// <summary>Resumes every coroutine whose wait is over (fixedStep: only WaitForFixedUpdate ones).</summary>
        internal static void Run(bool fixedStep)
        {
            foreach (Coroutine c in running.ToArray())
            {
                if (c.finished)
                {
                    continue;
                }
                // Unity stops a coroutine at once when its GameObject is deactivated; here it is
                // stopped only at the next Run, so reactivating the object before then lets the
                // coroutine go on.
                if (c.owner.isDestroyed || !c.owner.gameObjectRef.activeInHierarchy)
                {
                    c.Finish();
                    continue;
                }
                if (IsReady(c, fixedStep))
                {
                    Advance(c);
                }
            }
            running.RemoveAll(c => c.finished);
        }

        private static bool IsReady(Coroutine c, bool fixedStep)
        {
            if (fixedStep)
            {
                return c.wait == Coroutine.Wait.FixedUpdate && FixedStepCount > c.waitFixedStep;
            }
            if (Time.frameCount <= c.waitFrame)
            {
                return false;
            }
            switch (c.wait)
            {
                case Coroutine.Wait.NextFrame:
                    return true;
                case Coroutine.Wait.Seconds:
                    return Time.timeD + 1e-6 >= c.waitUntilTime;
                case Coroutine.Wait.OtherCoroutine:
                    return c.waitCoroutine.finished;
                case Coroutine.Wait.Operation:
                    return c.waitOperation.isDone;
                default:
                    return false;
            }
        }

        // Steps the routine (and the routines it yields) until it yields something to wait for, or ends.
        private static void Advance(Coroutine c)
        {
            while (!c.finished)
            {
                if (c.stack.Count == 0)
                {
                    c.Finish();
                    return;
                }
                IEnumerator top = c.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    c.Finish();
                    return;
                }
                if (c.finished)
                {
                    return;
                }
                if (!more)
                {
                    c.stack.Pop();
                    continue;
                }
                c.waitFrame = Time.frameCount;
                c.waitFixedStep = FixedStepCount;
                object yielded = top.Current;
                if (yielded is WaitForSeconds seconds)
                {
                    c.wait = Coroutine.Wait.Seconds;
                    c.waitUntilTime = Time.timeD + seconds.seconds;
                }
                else if (yielded is WaitForFixedUpdate)
                {
                    c.wait = Coroutine.Wait.FixedUpdate;
                }
                else if (yielded is Coroutine other)
                {
                    if (other.finished)
                    {
                        continue;
                    }
                    c.wait = Coroutine.Wait.OtherCoroutine;
                    c.waitCoroutine = other;
                }
                else if (yielded is AsyncOperation operation)
                {
                    c.wait = Coroutine.Wait.Operation;
                    c.waitOperation = operation;
                }
                else if (yielded is IEnumerator nested)
                {
                    c.stack.Push(nested);
                    continue;
                }
                else
                {
                    c.wait = Coroutine.Wait.NextFrame;
                }
                return;
            }
        }
    }
}
