/*
 * Base class for ScriptableObject assets that take a shared IConvergence from another
 * ScriptableObject set in the Inspector. OnEnable checks that reference, exposes it as Convergence
 * and, when the flag is set, registers this asset with it as an
 * IConvergedScriptableObjectsRegistry. OnDestroy removes that registration. The flow matches the
 * component base class, but there is no running guard.
 */
using System;
using com.rensavik.Unity.Convergence.Abstractions;
using UnityEngine;

namespace com.rensavik.Unity.Converged
{
    public abstract class ConvergedScriptableObject : ScriptableObject
    {
        /// <summary>
        /// Required; it must implement IConvergence, and also IConvergedScriptableObjectsRegistry
        /// when registerInConvergence is true.
        /// </summary>
        [SerializeField] private ScriptableObject convergenceScriptableObject;
        [SerializeField] private bool registerInConvergence;
        
        private IConvergedScriptableObjectsRegistry registry;
        
        protected IConvergence Convergence { get; private set; }

        /// <summary>
        /// Nothing here blocks a repeated call, so each OnEnable repeats the checks and calls
        /// RegisterScriptableObject again.
        /// </summary>
        protected virtual void OnEnable()
        {
            if (convergenceScriptableObject == null)
            {
                throw new ConvergenceScriptableObjectIsNullException();
            }
            
            if (!(convergenceScriptableObject is IConvergence))
            {
                throw new ConvergenceNotImplementedException();
            }
            
            // The checks come before assignment, so a failure leaves Convergence and registry
            // unset.
            if (registerInConvergence && !(convergenceScriptableObject is IConvergedScriptableObjectsRegistry))
            {
                throw new ConvergedScriptableObjectsRegistryNotImplementedException();
            }
            
            Convergence = (IConvergence) convergenceScriptableObject;
            if (registerInConvergence)
            {
                registry = (IConvergedScriptableObjectsRegistry) convergenceScriptableObject;
                registry.RegisterScriptableObject(this);
            }
        }

        /// <summary>
        /// Uses the registry stored by OnEnable, controlled by the same flag that chose to
        /// register.
        /// </summary>
        protected virtual void OnDestroy()
        {
            if (registerInConvergence)
            {
                registry.UnregisterScriptableObject(this);
            }
        }

        /// <summary>
        /// Private nested types, so callers can catch them only as Exception.
        /// </summary>
        private class ConvergedScriptableObjectsRegistryNotImplementedException: Exception
        {
            public ConvergedScriptableObjectsRegistryNotImplementedException()
                : base($"Supplied Scriptable Object does not implement '{typeof(IConvergedScriptableObjectsRegistry)}', sorry.")
            {
            }
        }
        
        private class ConvergenceScriptableObjectIsNullException: Exception
        {
            public ConvergenceScriptableObjectIsNullException()
                : base("Convergence Scriptable Object is null, sorry.")
            {
            }
        }
        
        private class ConvergenceNotImplementedException: Exception
        {
            public ConvergenceNotImplementedException()
                : base($"Supplied Scriptable Object does not implement '{typeof(IConvergence)}', sorry.")
            {
            }
        }
    }
}
