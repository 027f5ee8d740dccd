// Stand-in for Unity's coroutine types: Coroutine, yield instructions and AsyncOperation, stepped by the engine stand-in's loop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        private readonly IEnumerator routine;
        internal object waitingFor;
        internal int yieldFrame;
        internal float resumeTime;
        internal bool done;
        internal string invokeName;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
            stack.Push(routine);
        }

        internal bool Runs(IEnumerator r) => routine == r;

        internal void Stop()
        {
            done = true;
            owner.coroutines.Remove(this);
        }

        internal bool Ready(bool endOfFrame)
        {
            switch (waitingFor)
            {
                case WaitForEndOfFrame _: return endOfFrame;
                case WaitForSeconds _: return !endOfFrame && Time.time >= resumeTime;
                case Coroutine c: return !endOfFrame && c.done;
                case AsyncOperation op: return !endOfFrame && op.isDone;
                default: return !endOfFrame && Time.frameCount > yieldFrame;
            }
        }

        /// <summary>Runs the routine up to its next yield; nested enumerators run inside it.</summary>
        internal void Step()
        {
            while (!done)
            {
                if (stack.Count == 0) { Stop(); return; }
                var top = stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Stop(); return; }
                if (!moved) { stack.Pop(); continue; }
                var current = top.Current;
                if (current is IEnumerator nested) { stack.Push(nested); continue; }
                waitingFor = current;
                yieldFrame = Time.frameCount;
                if (current is WaitForSeconds w) resumeTime = Time.time + w.seconds;
                return;
            }
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }
    /// <summary>
    /// Ready has no case for this type, so it resumes on the next frame like a null yield, unlike
    /// Unity, which resumes after the next FixedUpdate step.
    /// </summary>
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => !predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => predicate();
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private float waitUntil = -1;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }
        public override bool keepWaiting
        {
            get
            {
                if (waitUntil < 0) waitUntil = Time.realtimeSinceStartup + waitTime;
                if (Time.realtimeSinceStartup < waitUntil) return true;
                waitUntil = -1;
                return false;
            }
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        private bool isDoneValue;
        private Action<AsyncOperation> completedHandlers;

        public bool isDone => isDoneValue;
        /// <summary>
        /// Only 0 or 1 here, unlike Unity, where progress climbs while the operation loads.
        /// </summary>
        public float progress => isDoneValue ? 1f : 0f;
        public int priority { get; set; }
        public bool allowSceneActivation { get; set; } = true;

        public event Action<AsyncOperation> completed
        {
            add { if (isDoneValue) value(this); else completedHandlers += value; }
            remove => completedHandlers -= value;
        }

        /// <summary>The stand-in marks the operation finished and calls its completed handlers.</summary>
        protected internal void Complete()
        {
            if (isDoneValue) return;
            isDoneValue = true;
            completedHandlers?.Invoke(this);
        }
    }
}
