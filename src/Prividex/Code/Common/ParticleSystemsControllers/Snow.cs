/*
 * Keeps a particle emitter fitted to the screen by checking the screen size each frame. Start
 * caches the configured start lifetime and registers MyUpdate with the update registry. When the
 * size changes, MyUpdate places the emitter at half the screen height, stretches its x scale to
 * the screen width and scales its lifetime by the height ratio. OnDestroy unregisters the
 * callback.
 */
using Prividex.Code.Common.Utils;
using com.rensavik.Unity.MyUpdate.Abstractions;
using UnityEngine;
using static Prividex.Code.Modules.MainConvergenceShortcut.MainConvergence;

namespace Prividex.Code.Common.ParticleSystemsControllers;

internal class Snow : MonoBehaviour
{
    [SerializeField]
    private ParticleSystem particleSystem;

    [SerializeField]
    private Vector2Int referenceScreenSize;

    /// <summary>
    /// Starts at (0,0), so the first MyUpdate with a nonzero screen applies the layout.
    /// </summary>
    private Vector2Int lastScreenSize;
    private Vector2Int currentScreenSize;

    private ParticleSystem.MinMaxCurve referenceLifetime;

    private void Start()
    {
        referenceLifetime = particleSystem.main.startLifetime;

        Ask<IMyUpdateRegistry>().RegisterUpdateFunction(MyUpdate);
    }

    private void MyUpdate()
    {
        currentScreenSize.x = Screen.width;
        currentScreenSize.y = Screen.height;

        if (currentScreenSize != lastScreenSize)
        {
            lastScreenSize.x = currentScreenSize.x;
            lastScreenSize.y = currentScreenSize.y;

            var dTransform = particleSystem.transform;

            dTransform.localPosition = new Vector3(0, currentScreenSize.y / 2f, 0);
            dTransform.localScale = new Vector3(currentScreenSize.x, 1, 1);

            var dMain = particleSystem.main;

            // Only the constant part is kept, so lifetime grows with height: a constant of 5 at
            // reference height 1080 becomes 10 at height 2160.
            dMain.startLifetime = new ParticleSystem.MinMaxCurve(referenceLifetime.constant * currentScreenSize.y / referenceScreenSize.y);

            this.Trace("Opa!");
        }
    }

    private void OnDestroy()
    {
        // The null-conditional skips unregistering when Ask returns null.
        Ask<IMyUpdateRegistry>()?.UnregisterUpdateFunction(MyUpdate);
    }
}
