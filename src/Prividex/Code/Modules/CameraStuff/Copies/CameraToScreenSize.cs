/*
 * Keeps an orthographic camera sized so that its vertical view spans the screen height in pixels.
 * Start caches the Camera and runs the check once, and each frame Update reapplies the size when
 * the screen dimensions change. Optional debug keys zoom by hand and lock out that resizing until
 * reset.
 */
using UnityEngine;

namespace Prividex.Code.Modules.CameraStuff
{
    partial class CameraToScreenSize : MonoBehaviour
    {
        void Start()
        {
            cam = GetComponent<Camera>();
            Update(); // primera actualizaci車n...
        }
        
        void UpdateCamera() {
            // orthographicSize is half the visible height, so a 1080-pixel screen gives 540, which
            // is one world unit per pixel.
            cameraSize = newScreenHeight / 2f; 
            cam.orthographicSize = cameraSize;
        }
        
        void Update()
        {
            newScreenWidth = Screen.width;
            newScreenHeight = Screen.height;
            // The stored dimensions update only when the size is applied, so a resize is skipped
            // while the lock is set.
            if (!isSizeLocked && ((currentScreenWidth != newScreenWidth) || (!(currentScreenHeight == newScreenHeight)))) {
                UpdateCamera();
                currentScreenHeight = newScreenHeight;
                currentScreenWidth = newScreenWidth;
            }
            
            #region DebugCheats (do not use in prod)
            if (enableDebugZoom) {
                if (Input.GetKey(KeyCode.KeypadMinus) || Input.GetKey(KeyCode.Minus)) {
                    // Each held frame scales by 2.5%, and setting the lock stops screen changes
                    // from overwriting the manual zoom.
                    cam.orthographicSize *= 1.025f;
                    isSizeLocked = true;
                } else if (Input.GetKey(KeyCode.KeypadPlus) || Input.GetKey(KeyCode.Equals)) {
                    cam.orthographicSize /= 1.025f;
                    isSizeLocked = true;
                }
                else if (Input.GetKey(KeyCode.KeypadMultiply) || Input.GetKey(KeyCode.Quote)) {
                    // Clears the lock and restores the screen-derived size at once.
                    isSizeLocked = false;
                    UpdateCamera();
                }
            }
            #endregion
        }
    }
}
