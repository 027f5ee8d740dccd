/*
 * Returns the Unity Camera that callers should treat as main.
 */
using UnityEngine;

namespace Prividex.Code.Common.Abstractions
{
    public interface IMainCameraGetter
    {
        Camera GetMainCamera();
    }
}
