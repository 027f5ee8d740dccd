/*
 * Returns the main Unity camera.
 */
using UnityEngine;

namespace Prividex.Code.Common.Interfaces {
    public interface IMainCameraGetter {
        Camera GetMainCamera();
    }
}
