/*
 * Collects the interactable mouse-over and click listeners on this object and its children, either
 * at Start or when UpdateCache is called. The IsInteractable filter applies only when collecting,
 * so later changes take effect only after UpdateCache runs again.
 */
using System.Linq;
using Prividex.Code.Common;
using UnityEngine;

namespace VelroLix
{
    public class SpriteRendererInputModuleListenersCache : MonoBehaviour
    {
        [SerializeField] private Transform _colliderTransform;

        public Transform ColliderTransform
        {
            get { return _colliderTransform; }
        }

        public ISpriteRendererMouseOverListener[] MouseOverListeners { get; private set; }
        public ISpriteRendererClicksListener[] ClicksListeners { get; private set; }

        private void Start()
        {
            UpdateCache();
        }

        public void UpdateCache()
        {
            // GetComponentsInChildren skips inactive objects by default, so listeners on disabled
            // children are left out.
            MouseOverListeners = GetComponentsInChildren<ISpriteRendererMouseOverListener>()
                .Where(l => l.IsInteractable).ToArray();
            ClicksListeners = GetComponentsInChildren<ISpriteRendererClicksListener>()
                .Where(l => l.IsInteractable).ToArray();
        }

        private void OnDestroy()
        {
            MouseOverListeners = null;
            ClicksListeners = null;
        }
    }
}
