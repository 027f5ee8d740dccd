// Stand-in for UniRx: ObserveEveryValueChanged (a value polled each frame), UnityEvent.AsObservable and AddTo
// (to a collection, or to a component: disposed when its game object is destroyed).
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    public static class ObserveExtensions
    {
        /// <summary>Sends the selected value at once, then each change of it seen in the dispatcher's Update;
        /// completes when the source is gone (a destroyed engine object counts as gone).</summary>
        public static IObservable<TProperty> ObserveEveryValueChanged<TSource, TProperty>(this TSource source, Func<TSource, TProperty> propertySelector)
            where TSource : class
            => Rx.Create<TProperty>(observer =>
            {
                var equality = EqualityComparer<TProperty>.Default;
                bool Gone() => source == null || source is UnityEngine.Object o && !o;
                if (Gone()) { observer.OnCompleted(); return Disposable.Empty; }
                var last = propertySelector(source);
                observer.OnNext(last);
                IDisposable frames = null;
                frames = MainThreadDispatcher.OnUpdate(() =>
                {
                    if (Gone()) { frames.Dispose(); observer.OnCompleted(); return; }
                    var current = propertySelector(source);
                    if (equality.Equals(last, current)) return;
                    last = current;
                    observer.OnNext(current);
                });
                return frames;
            });
    }

    public static class UnityEventExtensions
    {
        public static IObservable<Unit> AsObservable(this UnityEvent unityEvent)
            => Observable.FromEvent<UnityAction, Unit>(h => () => h(Unit.Default), h => unityEvent.AddListener(h), h => unityEvent.RemoveListener(h));

        public static IObservable<T> AsObservable<T>(this UnityEvent<T> unityEvent)
            => Observable.FromEvent<UnityAction<T>, T>(h => new UnityAction<T>(h), h => unityEvent.AddListener(h), h => unityEvent.RemoveListener(h));
    }

    public static class DisposableExtensions
    {
        public static T AddTo<T>(this T disposable, ICollection<IDisposable> container) where T : IDisposable
        {
            container.Add(disposable);
            return disposable;
        }

        public static T AddTo<T>(this T disposable, UnityEngine.Component component) where T : IDisposable
        {
            if (component == null) { disposable.Dispose(); return disposable; }
            var trigger = component.GetComponent<ObservableDestroyTrigger>();
            if (trigger == null) trigger = component.gameObject.AddComponent<ObservableDestroyTrigger>();
            trigger.Disposables.Add(disposable);
            return disposable;
        }
    }

    /// <summary>Disposes what AddTo gave it when its game object is destroyed.</summary>
    public class ObservableDestroyTrigger : UnityEngine.MonoBehaviour
    {
        internal readonly List<IDisposable> Disposables = new List<IDisposable>();

        private void OnDestroy() => Disposables.ForEach(d => d.Dispose());
    }
}
