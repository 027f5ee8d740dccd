/*
 * Keeps a shared type-based lookup of registered MonoBehaviours and ScriptableObjects as an asset
 * that many objects can reference. Objects add or remove themselves, and callers ask for one or
 * all instances assignable to a type. Each query searches behaviours first, then
 * ScriptableObjects, in registration order. The lists are not saved with the asset.
 */
using System;
using System.Collections.Generic;
using com.rensavik.Unity.Convergence.Abstractions;
using UnityEngine;

namespace com.rensavik.Unity.Convergence {
    [CreateAssetMenu(fileName = "ConvergenceConnector", menuName = "ConvergenceConnector", order = 0)]
    internal class ConvergenceConnector : ScriptableObject, IConvergence, IConvergedBehavioursRegistry, IConvergedScriptableObjectsRegistry {
        [NonSerialized] private readonly List<MonoBehaviour> convergedBehaviours = new List<MonoBehaviour>();
        [NonSerialized] private readonly List<ScriptableObject> convergedScriptableObjects = new List<ScriptableObject>();

        public T Ask<T>() {
            // Find returns the first match in registration order, so a matching behaviour always
            // wins over a matching ScriptableObject.
            var behaviourResult = convergedBehaviours.Find(monoBehaviour => monoBehaviour is T);

            // Unity's overloaded comparison treats a destroyed object as null, so a destroyed
            // match falls through to the ScriptableObject search.
            if (behaviourResult != null) {
                return (T) (object) behaviourResult;
            }

            var scriptableObjectResult = convergedScriptableObjects.Find(o => o is T);

            if (scriptableObjectResult != null) {
                return (T) (object) scriptableObjectResult;
            }

            // Null for reference types when nothing matches.
            return default;
        }

        /// <summary>
        /// Returns a new list, empty when nothing matches.
        /// </summary>
        public List<T> AskAll<T>() {
            var results = new List<T>();

            foreach (var behaviourResult in convergedBehaviours) {
                if (behaviourResult is T) {
                    results.Add((T) (object) behaviourResult);
                }
            }

            foreach (var scriptableObjectResult in convergedScriptableObjects) {
                if (scriptableObjectResult is T) {
                    results.Add((T) (object) scriptableObjectResult);
                }
            }

            return results;
        }

        /// <summary>
        /// Any non-MonoBehaviour is cast to ScriptableObject, so other types throw
        /// InvalidCastException.
        /// </summary>
        public void Register(object objectToRegister) {
            if (objectToRegister is MonoBehaviour behaviour) RegisterBehaviour(behaviour);
            else RegisterScriptableObject((ScriptableObject) objectToRegister);
        }

        public void Unregister(object objectToUnregister) {
            if (objectToUnregister is MonoBehaviour behaviour) UnregisterBehaviour(behaviour);
            else UnregisterScriptableObject(objectToUnregister as ScriptableObject);
        }

        public void RegisterBehaviour(MonoBehaviour behaviour) {
            // Duplicates are allowed, so an object registered twice appears twice in AskAll.
            convergedBehaviours.Add(behaviour);
        }

        public void RegisterScriptableObject(ScriptableObject scriptableObject) {
            convergedScriptableObjects.Add(scriptableObject);
        }

        public void UnregisterBehaviour(MonoBehaviour behaviour) {
            // Removes only the first occurrence, so a twice-registered object needs two calls.
            convergedBehaviours.Remove(behaviour);
        }

        public void UnregisterScriptableObject(ScriptableObject scriptableObject) {
            convergedScriptableObjects.Remove(scriptableObject);
        }
    }
}
