/*
 * Declares registration and removal of any object, plus generic queries that return a single T or
 * a list of T.
 */
using System.Collections.Generic;

namespace com.rensavik.Unity.Convergence.Abstractions
{
    public interface IConvergence
    {
        void Register(object objectToRegister);
        void Unregister(object objectToUnregister);
        T Ask<T>();
        List<T> AskAll<T>();
    }
}
