/*
 * A two-finger pinch changes the stored map scale setting. Start waits one frame, resolves
 * settings, the UI manager and the current event system through the convergence object, then
 * registers MyUpdate with the update registry, which reads those fields on each call.
 */
using System.Collections;
using com.rensavik.Unity.Convergence.Abstractions;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Interfaces.Settings;
using Prividex.Code.Modules.UI.Management.Abstractions;
using UnityEngine;
using UnityEngine.EventSystems;
using com.rensavik.Unity.MyUpdate.Abstractions;

namespace Prividex.Code.Modules.Locations.PinchZoom
{
    internal class LocationsPinchZoom : MonoBehaviour
    {
        [SerializeField] private AbstractConvergence mainConvergence;
        [SerializeField] public float zoomSpeed;
        private ISettings settings;
        private IUiManager uiManager;
        private EventSystem eventSystem;

        private IEnumerator Start()
        {
            yield return null;

            settings = mainConvergence.Ask<ISettings>();
            uiManager = mainConvergence.Ask<IUiManager>();
            eventSystem = EventSystem.current;

            IMyUpdateRegistry myUpdate = mainConvergence.Ask<IMyUpdateRegistry>();
            myUpdate.RegisterUpdateFunction(MyUpdate);
        }

        private void MyUpdate()
        {
            // The pinch is ignored while any UI is open or while either touch (pointer ids 0 and
            // 1) is over a UI object.
            if (Input.touchCount == 2
                && !uiManager.IsAnyUiOpen()
                && !eventSystem.IsPointerOverGameObject(0)
                && !eventSystem.IsPointerOverGameObject(1))
            {
                Touch touchZero = Input.GetTouch(0);
                Touch touchOne = Input.GetTouch(1);

                Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
                Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

                float prevMagnitude = (touchZeroPrevPos - touchOnePrevPos).magnitude;
                float currentMagnitude = (touchZero.position - touchOne.position).magnitude;

                // Positive when the fingers move together, which lowers the scale; spreading them
                // raises it.
                float difference = prevMagnitude - currentMagnitude;

                float conversion = 160 / Screen.dpi;

                // Example: scale 0.5, difference 50, dpi 320 (conversion 0.5), zoomSpeed 0.01
                // gives 0.5 - 0.25 = 0.25, kept within 0 to 1.
                settings.SetSetting(FloatSettings.MapScale,
                    Mathf.Clamp01(settings.GetSetting(FloatSettings.MapScale) - difference * conversion * zoomSpeed));
            }
        }
    }
}
