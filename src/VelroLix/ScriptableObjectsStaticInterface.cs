/*
 * Gives static, type-based access to the ScriptableObject assets listed on one scene component.
 * Awake stores the instance; Get returns the first listed asset that is a T and, when a name is
 * given, has that name, and throws ApplicationException if none matches.
 */
using System;
using UnityEngine;

namespace VelroLix
{
    public class ScriptableObjectsStaticInterface : MonoBehaviour
    {
        private static ScriptableObjectsStaticInterface _instance;
        
        [SerializeField] private ScriptableObject[] _scriptableObjects;

        public static T Get<T>(string name = null)
        {
            // Must run after Awake has set _instance; with several instances, the last one to wake
            // is used.
            for (int i = 0; i < _instance._scriptableObjects.Length; i++)
            {
                if (_instance._scriptableObjects[i] is T &&
                    (name == null || _instance._scriptableObjects[i].name == name))
                    return (T) (object) _instance._scriptableObjects[i];
            }

            throw new ApplicationException("ScriptableObjectsStaticInterface -> Get<" + typeof(T).FullName + ">: cannot find sciprtable object of such type!");
        }

        private void Awake()
        {
            _instance = this;
        }
    }
}
