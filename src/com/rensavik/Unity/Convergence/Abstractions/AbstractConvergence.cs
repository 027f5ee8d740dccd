/*
 * Makes an IConvergence implementation usable as a Unity ScriptableObject, while every member
 * stays abstract for subclasses to supply.
 */
using System.Collections.Generic;
using UnityEngine;

namespace com.rensavik.Unity.Convergence.Abstractions
{
    public abstract class AbstractConvergence : ScriptableObject, IConvergence
    {
        public abstract T Ask<T>();
        public abstract List<T> AskAll<T>();
        public abstract void Register(object objectToRegister);
        public abstract void Unregister(object objectToUnregister);
    }
}
