/*
 * Serializable ReactiveProperty of Vector2Int with empty and initial-value constructors,
 * overriding the equality comparer the base uses with UnityEqualityComparer.Vector2Int.
 */
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

namespace UniRx
{
    [Serializable]
    public class Vector2IntReactiveProperty : ReactiveProperty<Vector2Int>
    {
        public Vector2IntReactiveProperty()
        {
        }

        public Vector2IntReactiveProperty(Vector2Int initialValue) : base(initialValue)
        {
        }

        protected override IEqualityComparer<Vector2Int> EqualityComparer => UnityEqualityComparer.Vector2Int;
    }
}
