// Stand-in for UniRx: Observable's factories and operators over System.IObservable<T>, handed on to System.Reactive;
// time and frames come from the engine stand-in through the MainThreadDispatcher.
using System;
using System.Collections;
using System.Collections.Generic;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    public static class Observable
    {
        // Factories
        public static IObservable<T> Create<T>(Func<IObserver<T>, IDisposable> subscribe) => Rx.Create(subscribe);
        public static IObservable<T> Empty<T>() => Rx.Empty<T>();

        public static IObservable<TEventArgs> FromEvent<TDelegate, TEventArgs>(Func<Action<TEventArgs>, TDelegate> conversion, Action<TDelegate> addHandler, Action<TDelegate> removeHandler)
            => Rx.FromEvent(conversion, addHandler, removeHandler);

        // Time on the main thread: engine frames and Time.time
        public static IObservable<long> Timer(TimeSpan dueTime) => Rx.Timer(dueTime, MainThreadScheduler.Instance);
        public static IObservable<long> Interval(TimeSpan period) => Rx.Interval(period, MainThreadScheduler.Instance);

        /// <summary>The frame count since subscribing, sent from the dispatcher's Update each frame; as UniRx's frame
        /// routine, whose first step only yields, the first Update after subscribing sends nothing.</summary>
        public static IObservable<long> EveryUpdate() => EveryFrame(false);
        public static IObservable<long> EveryLateUpdate() => EveryFrame(true);

        private static IObservable<long> EveryFrame(bool late) => Rx.Create<long>(observer =>
        {
            long count = -1;
            return MainThreadDispatcher.OnUpdate(() => { if (count++ >= 0) observer.OnNext(count - 1); }, late);
        });

        // Coroutines
        /// <summary>Runs the coroutine on the dispatcher; sends Unit and completes when it ends. Disposing stops it.</summary>
        public static IObservable<Unit> FromCoroutine(Func<IEnumerator> coroutine) => Rx.Create<Unit>(observer =>
        {
            var cancel = new System.Reactive.Disposables.BooleanDisposable();
            MainThreadDispatcher.StartCoroutine(RunCoroutine(coroutine(), observer, cancel));
            return cancel;
        });

        /// <summary>Runs the coroutine (which yields only null) one step a frame; sends Unit and completes when it ends.</summary>
        public static IObservable<Unit> FromMicroCoroutine(Func<IEnumerator> coroutine) => Rx.Create<Unit>(observer =>
        {
            var cancel = new System.Reactive.Disposables.BooleanDisposable();
            MainThreadDispatcher.StartUpdateMicroCoroutine(RunCoroutine(coroutine(), observer, cancel));
            return cancel;
        });

        public static IObservable<Unit> ToObservable(this IEnumerator coroutine) => FromCoroutine(() => coroutine);

        private static IEnumerator RunCoroutine(IEnumerator routine, IObserver<Unit> observer, System.Reactive.Disposables.BooleanDisposable cancel)
        {
            while (!cancel.IsDisposed)
            {
                bool moved;
                try { moved = routine.MoveNext(); }
                catch (Exception e) { observer.OnError(e); yield break; }
                if (!moved) break;
                yield return routine.Current;
            }
            if (cancel.IsDisposed) yield break;
            observer.OnNext(Unit.Default);
            observer.OnCompleted();
        }

        // Operators
        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate) => Rx.Where(source, predicate);
        public static IObservable<TResult> Select<T, TResult>(this IObservable<T> source, Func<T, TResult> selector) => Rx.Select(source, selector);
        public static IObservable<T> First<T>(this IObservable<T> source) => Rx.FirstAsync(source);
        public static IObservable<T> Take<T>(this IObservable<T> source, int count) => Rx.Take(source, count);
        public static IObservable<T> Skip<T>(this IObservable<T> source, int count) => Rx.Skip(source, count);
        public static IObservable<T> DistinctUntilChanged<T>(this IObservable<T> source) => Rx.DistinctUntilChanged(source);
        public static IObservable<T> Do<T>(this IObservable<T> source, Action<T> onNext) => Rx.Do(source, onNext);
        public static IObservable<T> Repeat<T>(this IObservable<T> source) => Rx.Repeat(source);
        public static IObservable<T> Throttle<T>(this IObservable<T> source, TimeSpan dueTime) => Rx.Throttle(source, dueTime, MainThreadScheduler.Instance);
        public static IObservable<IList<T>> Buffer<T, TWindowBoundary>(this IObservable<T> source, IObservable<TWindowBoundary> windowBoundaries) => Rx.Buffer(source, windowBoundaries);
        public static IObservable<TResult> CombineLatest<TLeft, TRight, TResult>(this IObservable<TLeft> left, IObservable<TRight> right, Func<TLeft, TRight, TResult> selector) => Rx.CombineLatest(left, right, selector);
        public static IObservable<TResult> Zip<TLeft, TRight, TResult>(this IObservable<TLeft> left, IObservable<TRight> right, Func<TLeft, TRight, TResult> selector) => Rx.Zip(left, right, selector);
        public static IObservable<T> AsObservable<T>(this IObservable<T> source) => Rx.AsObservable(source);

        /// <summary>Sends each value the given number of frames later.</summary>
        public static IObservable<T> DelayFrame<T>(this IObservable<T> source, int frameCount)
            => Rx.SelectMany(source, value => EveryUpdate().Skip(Math.Max(frameCount - 1, 0)).Take(1).Select(_ => value));
    }

    public static class ObservableExtensions
    {
        public static IDisposable Subscribe<T>(this IObservable<T> source) => System.ObservableExtensions.Subscribe(source);
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext) => System.ObservableExtensions.Subscribe(source, onNext);
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError) => System.ObservableExtensions.Subscribe(source, onNext, onError);
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action onCompleted) => System.ObservableExtensions.Subscribe(source, onNext, onCompleted);
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError, Action onCompleted) => System.ObservableExtensions.Subscribe(source, onNext, onError, onCompleted);
    }
}
