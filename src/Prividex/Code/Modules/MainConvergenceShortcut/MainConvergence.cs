/*
 * Exposes a serialized convergence instance through static methods, so code can ask for, list,
 * register or unregister objects without holding a reference. OnEnable copies the field into the
 * shared static slot, which stays null until then.
 */
using System.Collections.Generic;
using com.rensavik.Unity.Convergence.Abstractions;
using UnityEngine;

namespace Prividex.Code.Modules.MainConvergenceShortcut
{
    public class MainConvergence : ScriptableObject
    {
        [SerializeField, HideInInspector]
        AbstractConvergence convergence;

        /// <summary>
        /// Shared across all instances; each OnEnable overwrites it, so the most recently enabled
        /// asset wins.
        /// </summary>
        static AbstractConvergence convergenceStatic;
        
        
        public static T Ask<T>()
        {
            return convergenceStatic.Ask<T>();
        }

        public static List<T> AskAll<T>()
        {
            return convergenceStatic.AskAll<T>();
        }

        public static void Register(object objectToRegister)
        {
            convergenceStatic.Register(objectToRegister);
        }

        public static void Unregister(object objectToUnregister)
        {
            // Returns quietly when no instance has been set, unlike the other static calls.
            if (convergenceStatic == null)
            {
                return;
            }
            convergenceStatic.Unregister(objectToUnregister);
        }

        void OnEnable()
        {
            convergenceStatic = convergence;
        }
    }
}
