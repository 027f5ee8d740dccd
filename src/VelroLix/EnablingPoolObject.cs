/*
 * Switches a fixed set of components and renderers on when an object leaves the pool and off when
 * it returns. This keeps pooled instances inert without deactivating their GameObject. Subclasses
 * may extend either step.
 */
using UnityEngine;
using UnityEngine.Rendering;

namespace VelroLix
{
    public class EnablingPoolObject : MonoBehaviour, IPoolObject
    {
        [SerializeField] Behaviour[] _behaviours;
        [SerializeField] Renderer[] _renderers;
        public void OnAfterCreatedInPool()
        {
            
        }

        /// <summary>
        /// Both arrays must be assigned; an empty array simply does nothing.
        /// </summary>
        public virtual void OnBeforeExitPool()
        {
            for (int i = 0; i < _behaviours.Length; i++)
                _behaviours[i].enabled = true;
            
            for (int i = 0; i < _renderers.Length; i++)
                _renderers[i].enabled = true;
        }

        public virtual void OnBeforeReturnToPool()
        {
            for (int i = 0; i < _behaviours.Length; i++)
                _behaviours[i].enabled = false;
            
            for (int i = 0; i < _renderers.Length; i++)
                _renderers[i].enabled = false;
        }
    }
}
