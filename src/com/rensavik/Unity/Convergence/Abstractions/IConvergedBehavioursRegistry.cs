using UnityEngine;

namespace com.rensavik.Unity.Convergence.Abstractions
{
    /// <summary>
    /// A registry that ConvergedMonoBehaviours with registerInConvergence register in.
    /// </summary>
    public interface IConvergedBehavioursRegistry
    {
        void RegisterBehaviour(MonoBehaviour behaviour);
        void UnregisterBehaviour(MonoBehaviour behaviour);
    }
}
