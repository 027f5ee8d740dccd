/*
 * Exposes one serialized convergence through static methods so callers can ask for, list, register
 * and unregister objects without holding the asset; OnEnable must run first to copy it into the
 * static field.
 */
using System.Collections.Generic;
using com.rensavik.Unity.Convergence.Abstractions;
using UnityEngine;

namespace Prividex.Code.Modules.Locations.LocationsConvergenceShortcut
{
    public class LocationsConvergence : ScriptableObject
    {
        [SerializeField] [HideInInspector] private AbstractConvergence convergence;

        private static AbstractConvergence convergenceStatic;
        public static T Ask<T>() => convergenceStatic.Ask<T>();

        public static List<T> AskAll<T>() => convergenceStatic.AskAll<T>();

        public static void Register(object objectToRegister) => convergenceStatic.Register(objectToRegister);

        /// <summary>
        /// Only this call uses the null-conditional, so unregistering before OnEnable or with no
        /// convergence set does nothing instead of throwing.
        /// </summary>
        public static void Unregister(object objectToUnregister) => convergenceStatic?.Unregister(objectToUnregister);

        private void OnEnable() => convergenceStatic = convergence;
    }
}
