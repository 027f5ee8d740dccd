/*
 * Serializable UniRx ReactiveProperty of RectInt with an empty constructor and an initial-value
 * constructor, comparing values through UnityEqualityComparer.RectInt.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UniRx;

namespace UniRx
{
    [Serializable]
    public class RectIntReactiveProperty : ReactiveProperty<RectInt>
    {
        public RectIntReactiveProperty()
        {
        }

        public RectIntReactiveProperty(RectInt initialValue) : base(initialValue)
        {
        }

        protected override IEqualityComparer<RectInt> EqualityComparer => UnityEqualityComparer.RectInt;
    }
}
