// Stand-in for UniRx: MainThreadDispatcher, an object whose component runs UniRx's per-frame work
// (EveryUpdate, micro coroutines, the main-thread scheduler) in the engine stand-in's frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reactive.Concurrency;
using UnityEngine;
using RxDisposables = System.Reactive.Disposables;

namespace UniRx
{
    public sealed class MainThreadDispatcher : MonoBehaviour
    {
        private static MainThreadDispatcher instance;
        private static readonly object gate = new object();
        // Work for the main thread from any thread: the action and the engine time it is due.
        private static readonly List<(float due, Action action)> scheduled = new List<(float, Action)>();

        private readonly List<IEnumerator> microCoroutines = new List<IEnumerator>();
        private readonly List<IEnumerator> endOfFrameMicroCoroutines = new List<IEnumerator>();
        private event Action updated;
        private event Action lateUpdated;

        /// <summary>The dispatcher, made on first use; EngineLoop.Reset destroys it with the rest, and its pending work with it.</summary>
        internal static MainThreadDispatcher Instance
        {
            get
            {
                if (!instance)
                {
                    var go = new GameObject("MainThreadDispatcher");
                    DontDestroyOnLoad(go);
                    instance = go.AddComponent<MainThreadDispatcher>();
                }
                return instance;
            }
        }

        public static new Coroutine StartCoroutine(IEnumerator routine) => ((MonoBehaviour)Instance).StartCoroutine(routine);

        /// <summary>Runs the routine's first step now and one step a frame after that, in Update; it yields only null.</summary>
        public static void StartUpdateMicroCoroutine(IEnumerator routine)
        {
            var dispatcher = Instance;
            if (Step(routine)) dispatcher.microCoroutines.Add(routine);
        }

        /// <summary>The stand-in has no physics steps: a fixed-update routine steps once a frame, in Update.</summary>
        public static void StartFixedUpdateMicroCoroutine(IEnumerator routine) => StartUpdateMicroCoroutine(routine);

        /// <summary>As StartUpdateMicroCoroutine, stepped after the frame's updates (in LateUpdate).</summary>
        public static void StartEndOfFrameMicroCoroutine(IEnumerator routine)
        {
            var dispatcher = Instance;
            if (Step(routine)) dispatcher.endOfFrameMicroCoroutines.Add(routine);
        }

        /// <summary>Runs the action on the main thread in the first frame whose Time.time reaches the delay.</summary>
        internal static void Post(Action action, float delay = 0f)
        {
            var due = Time.time + Math.Max(delay, 0f);
            lock (gate) scheduled.Add((due, action));
            _ = Instance; // made here if missing; once made, other threads only add to the list
        }

        internal static IDisposable OnUpdate(Action action, bool late = false)
        {
            var dispatcher = Instance;
            if (late) dispatcher.lateUpdated += action; else dispatcher.updated += action;
            return RxDisposables.Disposable.Create(() => { if (late) dispatcher.lateUpdated -= action; else dispatcher.updated -= action; });
        }

        private static bool Step(IEnumerator routine)
        {
            try { return routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); return false; }
        }

        private static void Run(Action actions)
        {
            if (actions == null) return;
            foreach (Action action in actions.GetInvocationList())
            {
                try { action(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        private void Update()
        {
            List<Action> due;
            lock (gate)
            {
                due = scheduled.FindAll(s => s.due <= Time.time).ConvertAll(s => s.action);
                scheduled.RemoveAll(s => s.due <= Time.time);
            }
            foreach (var action in due) Run(action);
            StepAll(microCoroutines);
            Run(updated);
        }

        private static void StepAll(List<IEnumerator> routines)
        {
            foreach (var routine in routines.ToArray())
                if (!Step(routine)) routines.Remove(routine);
        }

        private void LateUpdate()
        {
            Run(lateUpdated);
            StepAll(endOfFrameMicroCoroutines);
        }

        private void OnDestroy()
        {
            if (instance != this) return;
            instance = null;
            lock (gate) scheduled.Clear();
        }
    }

    /// <summary>System.Reactive's scheduler interface over the dispatcher: work runs in frames, timed by the engine's Time.time.</summary>
    internal sealed class MainThreadScheduler : IScheduler, ISchedulerPeriodic, IServiceProvider
    {
        internal static readonly MainThreadScheduler Instance = new MainThreadScheduler();
        private static readonly DateTimeOffset start = new DateTimeOffset(2000, 1, 1, 0, 0, 0, TimeSpan.Zero);

        public DateTimeOffset Now => start.AddSeconds(Time.time);

        public IDisposable Schedule<TState>(TState state, Func<IScheduler, TState, IDisposable> action) => Schedule(state, TimeSpan.Zero, action);
        public IDisposable Schedule<TState>(TState state, DateTimeOffset dueTime, Func<IScheduler, TState, IDisposable> action) => Schedule(state, dueTime - Now, action);

        public IDisposable Schedule<TState>(TState state, TimeSpan dueTime, Func<IScheduler, TState, IDisposable> action)
        {
            var work = new RxDisposables.SingleAssignmentDisposable();
            MainThreadDispatcher.Post(() => { if (!work.IsDisposed) work.Disposable = action(this, state); }, (float)dueTime.TotalSeconds);
            return work;
        }

        /// <summary>Periodic work ticks at most once a frame, each tick due one period after the one before.</summary>
        public IDisposable SchedulePeriodic<TState>(TState state, TimeSpan period, Func<TState, TState> action)
        {
            var cancel = new RxDisposables.BooleanDisposable();
            var seconds = (float)period.TotalSeconds;
            var due = Time.time + seconds;
            void Tick()
            {
                if (cancel.IsDisposed) return;
                state = action(state);
                due += seconds;
                MainThreadDispatcher.Post(Tick, due - Time.time);
            }
            MainThreadDispatcher.Post(Tick, seconds);
            return cancel;
        }

        public object GetService(Type serviceType) => serviceType == typeof(ISchedulerPeriodic) ? this : null;
    }
}
