/*
 * Serializable ReactiveProperty of uint with empty and initial-value constructors; it keeps the
 * base equality comparer.
 */
using System;
using UnityEngine;
using UniRx;

namespace UniRx
{
    [Serializable]
    public class UintReactiveProperty : ReactiveProperty<uint>
    {
        public UintReactiveProperty()
        {
        }

        public UintReactiveProperty(uint initialValue) : base(initialValue)
        {
        }
    }
}
