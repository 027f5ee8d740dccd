/*
 * Keeps a runtime list of registered objects and answers type queries against it, returning the
 * first or every entry assignable to the requested type. OnEnable builds a fresh list and
 * registers the asset itself, so registering before it runs hits a null list and re-enabling drops
 * earlier registrations. Behaviour and scriptable object registration feed the same list.
 */
using System;
using System.Collections.Generic;
using com.rensavik.Unity.Convergence.Abstractions;
using UnityEngine;

namespace com.rensavik.Unity.Convergence
{
    [CreateAssetMenu(fileName = "Convergence", menuName = "Convergence")]
    public class Convergence : AbstractConvergence, IConvergedBehavioursRegistry, IConvergedScriptableObjectsRegistry
    {
        [NonSerialized] private List<object> convergedObjects;


        private void OnEnable()
        {
            convergedObjects = new List<object>();
            // Registering itself first lets Ask for this type or its interfaces find the asset.
            Register(this);
        }


        public override T Ask<T>()
        {
            for (var i = 0; i < convergedObjects.Count; ++i)
            {
                switch (convergedObjects[i])
                {
                    case T t:
                        return t;
                    case null:
                        convergedObjects.RemoveAt(i);
                        // Null entries are pruned during lookup, and stepping i back keeps the
                        // element that slides into slot i from being skipped.
                        i--;
                        break;
                }
            }

            return default(T);
        }

        public override List<T> AskAll<T>()
        {
            var result = new List<T>();
            for (var i = 0; i < convergedObjects.Count; ++i)
            {
                switch (convergedObjects[i])
                {
                    case T t:
                        result.Add(t);
                        break;
                    case null:
                        // AskAll prunes null entries the same way while collecting, in
                        // registration order.
                        convergedObjects.RemoveAt(i);
                        i--;
                        break;
                }
            }

            return result;
        }

        public sealed override void Register(object objectToRegister)
        {
            // Duplicates are allowed, and Unregister removes only the first matching entry.
            convergedObjects.Add(objectToRegister);
        }

        public sealed override void Unregister(object objectToUnregister)
        {
            convergedObjects.Remove(objectToUnregister);
        }

        // Converged behaviours and scriptable objects register in the same list, so every door finds them.
        public void RegisterBehaviour(MonoBehaviour behaviour) => Register(behaviour);
        public void UnregisterBehaviour(MonoBehaviour behaviour) => Unregister(behaviour);
        public void RegisterScriptableObject(ScriptableObject scriptableObject) => Register(scriptableObject);
        public void UnregisterScriptableObject(ScriptableObject scriptableObject) => Unregister(scriptableObject);
    }
}
