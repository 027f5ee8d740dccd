/*
 * Keeps the current value in a ReactiveProperty, so Publish both stores it and notifies
 * ReactiveValue subscribers, and Value reads it back.
 */
namespace VelroLix
{
    using UniRx;
    using System;
    using UnityEngine;
    
    public abstract class ReactiveStatefulValueBase<T> : StatefulValueBase<T>, IValueReaderInterface<T>, IReactiveValueSubscriberInterface<T>
    {
        [SerializeField] private bool _verbose;
        [SerializeField] private void logValue() => Debug.Log(Value);

        private ReactiveProperty<T> _reactiveValue = new ReactiveProperty<T>();
        public override Action<T> Publish => value =>
        {
            // ReactiveProperty skips values equal to the current one, so republishing the same
            // value notifies nobody.
            _reactiveValue.Value = value;
        };
        public IObservable<T> ReactiveValue => _reactiveValue;

        public T Value => _reactiveValue.Value;

        public override string ToString()
        {
            return _reactiveValue.Value.ToString();
        }
    }
}
