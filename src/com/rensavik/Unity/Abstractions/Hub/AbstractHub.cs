/*
 * Abstract Unity component contract for registering and unregistering objects and querying them by
 * type, one or all; subclasses implement every member.
 */
using System.Collections.Generic;
using UnityEngine;

namespace com.rensavik.Unity.Abstractions.Hub
{
    public abstract class AbstractHub : MonoBehaviour
    {
        public abstract T Ask<T>();
        public abstract List<T> AskAll<T>();
        public abstract void Register(object objectToRegister);
        public abstract void Unregister(object objectToUnregister);
    }
}
