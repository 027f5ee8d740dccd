/*
 * Sizes an orthographic camera to half the screen height in pixels, so the view spans one world
 * unit per pixel vertically. Start registers MyUpdate with a registry from MainConvergence and
 * runs it once. Each call resizes only when the screen size differs from the last applied one.
 */
using com.rensavik.Unity.MyUpdate.Abstractions;
using Prividex.Code.Modules.MainConvergenceShortcut;
using UnityEngine;

namespace Prividex.Code.Modules.CameraStuff
{
    internal class CameraToScreenSize : MonoBehaviour
    {
        [SerializeField] private Camera cameraa;
        [SerializeField] private bool enableDebugZoom;
        float cameraSize;
        int currentScreenWidth;
        int currentScreenHeight;
        int newScreenWidth;
        int newScreenHeight;
        bool isSizeLocked;
        
        void Start()
        {
            MainConvergence.Ask<IMyUpdateRegistry>().RegisterUpdateFunction(MyUpdate);
            // Runs once now so the camera is sized before the first registered update; stored
            // sizes start at zero, so any nonzero screen triggers a resize.
            MyUpdate();
        }

        void MyUpdate()
        {
            newScreenWidth = Screen.width;
            newScreenHeight = Screen.height;
            
            if (!isSizeLocked)
            {
                if (currentScreenWidth != newScreenWidth || currentScreenHeight != newScreenHeight)
                {
                    UpdateCamera();

                    currentScreenHeight = newScreenHeight;
                    currentScreenWidth = newScreenWidth;
                }
            }

            if (enableDebugZoom)
            {
                if (Input.GetKey(KeyCode.KeypadMinus) || Input.GetKey(KeyCode.Minus))
                {
                    // Size 540 becomes 553.5, zooming out; the lock keeps later screen changes
                    // from overriding manual zoom.
                    cameraa.orthographicSize *= 1.025f;
                    isSizeLocked = true;
                }
                else if(Input.GetKey(KeyCode.KeypadPlus)  || Input.GetKey(KeyCode.Equals))
                {
                    cameraa.orthographicSize /= 1.025f;
                    isSizeLocked = true;
                }
                else if(Input.GetKey(KeyCode.KeypadMultiply)  || Input.GetKey(KeyCode.Quote))
                {
                    // Unlocks and reapplies the size from this frame's screen height.
                    isSizeLocked = false;
                    UpdateCamera();
                }
            }
        }

        void UpdateCamera()
        {
            // A 1080-pixel-high screen gives size 540.
            cameraSize = newScreenHeight/2.0f;
            cameraa.orthographicSize = cameraSize;

        }
    }
}
