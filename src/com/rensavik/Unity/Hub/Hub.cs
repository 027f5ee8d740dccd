/*
 * Keeps a list of registered objects and answers type queries by scanning it in registration
 * order, so the earliest registered match wins.
 */
using System.Collections.Generic;

namespace com.rensavik.Unity.Hub
{
    using com.rensavik.Unity.Abstractions.Hub;

    internal class Hub: AbstractHub
    {
        private readonly List<object> connectedObjects = new();
        
        public override T Ask<T>()
        {
            foreach (var o in connectedObjects)
                if (o is T res)
                    return res;
            // No match yields default, which is null for reference types.
            return default;
        }

        public override List<T> AskAll<T>()
        {
            var result = new List<T>();
            foreach (var o in connectedObjects)
                if (o is T t)
                    result.Add(t);
            return result;
        }

        public sealed override void Register(object objectToRegister)
        {
            connectedObjects.Add(objectToRegister);
        }

        public sealed override void Unregister(object objectToUnregister)
        {
            // Removes only the first equal entry, so an object registered twice stays once.
            connectedObjects.Remove(objectToUnregister);
        }
    }
}
