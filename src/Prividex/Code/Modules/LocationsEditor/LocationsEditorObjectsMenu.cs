/*
 * Shows or hides the objects menu and keeps that choice through UnityEvents. On Start it passes
 * InnerSetMenuVisibility to the load-request listener, so a stored value is applied without being
 * saved again. Changes made through SetMenuVisibility are applied and then sent out as a save
 * request.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace Prividex.Code.Modules.LocationsEditor
{
    internal class LocationsEditorObjectsMenu : MonoBehaviour
    {
        [SerializeField]
        private UnityEvent OnSetMenuVisible;
        [SerializeField]
        private UnityEvent OnSetMenuInvisible;
        [SerializeField]
        private UnityEvent<bool> OnVisibilitySaveRequest;
        [SerializeField]
        private UnityEvent<Action<bool>> OnVisibilityLoadRequest;

        private void Start()
        {
            OnVisibilityLoadRequest.Invoke(InnerSetMenuVisibility);
        }

        public void SetMenuVisibility(bool value)
        {
            InnerSetMenuVisibility(value);
            OnVisibilitySaveRequest.Invoke(value);
        }

        private void InnerSetMenuVisibility(bool value)
        {
            if (value) 
            {
                OnSetMenuVisible.Invoke();
            }
            else
            {
                OnSetMenuInvisible.Invoke();
            }
        }
    }
}
