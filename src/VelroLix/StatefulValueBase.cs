/*
 * Base for assets reset to a serialized default: Awake calls ResetState, which sends _defaultState
 * through the subclass's Publish, so subscribers or storage start from it.
 */
using System;
using UnityEngine;

namespace VelroLix
{
    public abstract class StatefulValueBase<T> : EditorBuildSimulatedScriptableObject, IStatefulValuePublisherInterface<T>
    {
        public abstract Action<T> Publish { get; }
        [SerializeField] private T _defaultState;

        public override void Awake() => ResetState();
        public virtual void ResetState() => Publish.Invoke(_defaultState);

        public void PublishMethod(T value)
        {
            Publish.Invoke(value);
        }
    }
}
