/*
 * Broadcasts each published value to Subject subscribers and the OnNext event, keeping a copy only
 * in a serialized field for inspection.
 */
namespace VelroLix
{
    using UniRx;
    using System;
    using UnityEngine;

    public abstract class ReactiveStatelessValueBase<T> : EditorBuildSimulatedScriptableObject, IReactiveValueSubscriberInterface<T>, IValuePublisherInterface<T>
    {
        public event Action<T> OnNext;
        [SerializeField] private T _lastPublishedValue;
        [SerializeField] private bool _verbose;

        /// <summary>
        /// A Subject replays nothing: subscribers see only values published after they subscribe,
        /// and repeated values are delivered again.
        /// </summary>
        private Subject<T> _reactiveStatelessValue = new Subject<T>();
        public Action<T> Publish => value =>
        {
            if (_verbose)
                Debug.Log($"{name} (verbose): publishing {value}");
            _lastPublishedValue = value;
            _reactiveStatelessValue.OnNext(value);
            OnNext?.Invoke(value);
        };
        public IObservable<T> ReactiveValue => _reactiveStatelessValue;
    }
}
