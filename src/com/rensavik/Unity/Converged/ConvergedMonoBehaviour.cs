/*
 * Base class for Unity components that take a shared IConvergence from a ScriptableObject assigned
 * in the Inspector. Run checks that object, exposes it as Convergence and, when
 * registerInConvergence is set, registers the component with it as an
 * IConvergedBehavioursRegistry. Awake calls Run, and OnDestroy removes the registration. The
 * running flag lets other code call Run before Awake without the setup being repeated.
 */
using System;
using com.rensavik.Unity.Convergence.Abstractions;
using UnityEngine;

namespace com.rensavik.Unity.Converged
{
    public abstract class ConvergedMonoBehaviour : MonoBehaviour
    {
        /// <summary>
        /// Must be non-null and implement IConvergence; when registration is enabled it must also
        /// implement IConvergedBehavioursRegistry.
        /// </summary>
        [SerializeField] private ScriptableObject convergenceScriptableObject;
        [SerializeField] private bool registerInConvergence;
        
        private IConvergedBehavioursRegistry registry;
        private bool running;
        
        protected IConvergence Convergence { get; private set; }

        protected virtual void Awake()
        {
            if (running) return;
            Run();
        }

        /// <summary>
        /// Public and virtual so setup can be forced before Awake. Once running is true it never
        /// resets, so any later call from Awake or elsewhere returns at once and registration
        /// happens at most once per instance.
        /// </summary>
        public virtual void Run()
        {
            if (running) return;
            running = true;
            
            if (convergenceScriptableObject == null)
            {
                throw new ConvergenceScriptableObjectIsNullException();
            }
            
            // All three checks run before anything is assigned, so a thrown exception leaves
            // Convergence unset and the component unregistered.
            if (!(convergenceScriptableObject is IConvergence))
            {
                throw new ConvergenceNotImplementedException();
            }

            if (registerInConvergence && !(convergenceScriptableObject is IConvergedBehavioursRegistry))
            {
                throw new ConvergedBehavioursRegistryNotImplementedException();
            }
            
            Convergence = (IConvergence) convergenceScriptableObject;
            if (registerInConvergence)
            {
                registry = (IConvergedBehavioursRegistry) convergenceScriptableObject;
                registry.RegisterBehaviour(this);
            }
        }

        /// <summary>
        /// Removes the registration made in Run, using the same flag to decide.
        /// </summary>
        protected virtual void OnDestroy()
        {
            if (registerInConvergence)
            {
                registry.UnregisterBehaviour(this);
            }
        }

        /// <summary>
        /// Nested and private, so outside code can catch these only as Exception.
        /// </summary>
        private class ConvergedBehavioursRegistryNotImplementedException: Exception
        {
            public ConvergedBehavioursRegistryNotImplementedException()
                : base($"Supplied Scriptable Object does not implement '{typeof(IConvergedBehavioursRegistry)}', sorry.")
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
