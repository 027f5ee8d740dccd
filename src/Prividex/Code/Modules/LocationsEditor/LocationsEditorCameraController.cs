/*
 * Keeps the editor's orthographic camera in screen-pixel units and re-pins its position every
 * frame. Start gets the main camera through the main convergence and records its depth. Update
 * resets orthographicSize to half the screen height whenever the resolution changes, so one world
 * unit equals one pixel vertically. It then places the camera so the world origin sits near the
 * screen's top-left corner, shifted by half a grid cell and the serialized offset.
 */
using UnityEngine;
using Prividex.Code.Common.Interfaces;
using com.rensavik.Unity.Convergence.Abstractions;

namespace Prividex.Code.Modules.LocationsEditor
{
    internal class LocationsEditorCameraController : MonoBehaviour
    {
        [SerializeField]
        private AbstractConvergence mainConvergence;
        [SerializeField]
        private Grid grid;
        [SerializeField]
        private Vector2Int offset;
        private Camera cameraa;
        private float cameraSize;
        private int currentScreenWidth;
        private int currentScreenHeight;
        private int newScreenWidth;
        private int newScreenHeight;
        private Transform cameraTransform;
        private float z;
        private Vector2 targetPosition;

        private void Start()
        {
            cameraa = mainConvergence.Ask<IMainCameraGetter>().GetMainCamera();
            cameraTransform = cameraa.transform;
            z = cameraTransform.position.z;
            // This is half a cell, negated. A 32x32 cell gives (-16,-16), and Update negates the y
            // again.
            targetPosition = -grid.cellSize / 2.0f;
        }

        private void Update()
        {
            newScreenWidth = Screen.width;
            newScreenHeight = Screen.height;

            // Both stored sizes start at zero, so the first frame always sets the camera size.
            // After that the size changes only when the resolution does.
            if (currentScreenWidth != newScreenWidth || currentScreenHeight != newScreenHeight)
            {
                cameraSize = newScreenHeight / 2.0f;
                cameraa.orthographicSize = cameraSize;
                currentScreenHeight = newScreenHeight;
                currentScreenWidth = newScreenWidth;
            }

            // Example: on a 1920x1080 screen with target (-16,-16) and a zero offset, x is
            // -16+960=944 and y is 16-540=-524. The camera lands at (944,-524,z).
            cameraTransform.position = new Vector3(targetPosition.x, -targetPosition.y, z) + new Vector3(Screen.width / 2.0f, -Screen.height / 2.0f) + new Vector3(offset.x, offset.y);
        }
    }
}
