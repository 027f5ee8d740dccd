/*
 * Plain stored value for asset subclasses: Publish overwrites the serialized field, optionally
 * logging, and notifies no one; Value reads it back. Inherited Awake overwrites the field with the
 * default state.
 */
using System;
using UnityEngine;

namespace VelroLix
{
    [Serializable]
    public abstract class ValueBase<T>: StatefulValueBase<T>, IValueReaderInterface<T>
    {
        [SerializeField] private T _value;
        [SerializeField, Tooltip("В случае если _value == default, использовать дефолтный конструктор для автоматической инициализаиции значения")]private bool _autoInitialized;
        [SerializeField] private bool _verbose;

        public T Value
        {
            get
            {
                // For value types such as int this null test never passes; Activator needs a
                // public parameterless constructor on T, otherwise it throws.
                if (_value == null && _autoInitialized)
                    _value = (T)Activator.CreateInstance(typeof(T));   //Дефолтный конструктор T
                return _value;
            }
        }

        private void logValue() => Debug.Log(Value);

        public override Action<T> Publish => value =>
        {
            if (_verbose)
                Debug.Log($"{name} (verbose): publishing {value}");
            _value = value;
        };
    }
}
