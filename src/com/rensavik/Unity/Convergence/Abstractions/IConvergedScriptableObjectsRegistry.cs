using UnityEngine;

namespace com.rensavik.Unity.Convergence.Abstractions
{
    /// <summary>
    /// A registry that ConvergedScriptableObjects with registerInConvergence register in.
    /// </summary>
    public interface IConvergedScriptableObjectsRegistry
    {
        void RegisterScriptableObject(ScriptableObject scriptableObject);
        void UnregisterScriptableObject(ScriptableObject scriptableObject);
    }
}
