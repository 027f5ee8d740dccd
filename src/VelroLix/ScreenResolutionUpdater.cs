/*
 * Keeps a reactive resolution value in step with the screen size, publishing only when width or
 * height differs from the stored value. Intervals below 1/60 s poll every frame in a micro
 * coroutine. Otherwise a coroutine waits the interval, so the default 0.1 s checks ten times a
 * second. On destroy the value is reset to (0,0).
 */
using System.Collections;
using UniRx;
using UnityEngine;

namespace VelroLix
{
	public class ScreenResolutionUpdater : MonoBehaviour
	{
		[SerializeField] private Vector2IntReactiveStatefulValue _resolution;

		[SerializeField] private float _resolutionUpdateInterval=.1f;

		private void Start()
		{
			if (_resolutionUpdateInterval < 1.0f / 60)
				MainThreadDispatcher.StartUpdateMicroCoroutine(updateResolutionMicro());
			else
				MainThreadDispatcher.StartCoroutine(updateResolution());
		}

		private void OnDestroy()
		{
			// Resets the published value to (0,0) once this updater is gone.
			_resolution.Publish(default(Vector2Int));
		}

		IEnumerator updateResolution()
		{
			// Unity's overloaded null check ends the loop once this component is destroyed,
			// because the dispatcher, not this object, owns the coroutine.
			while (this != null)
			{
				var currentResolution = _resolution.Value;
				if (currentResolution.x != Screen.width || currentResolution.y != Screen.height)
					_resolution.Publish(new Vector2Int(Screen.width, Screen.height));

				yield return new WaitForSeconds(_resolutionUpdateInterval);
			}
		}

		IEnumerator updateResolutionMicro()
		{
			while (this != null)
			{
				var currentResolution = _resolution.Value;
				if (currentResolution.x != Screen.width || currentResolution.y != Screen.height)
					_resolution.Publish(new Vector2Int(Screen.width, Screen.height));

				// Yielding null resumes the micro coroutine on the next frame, so the interval
				// value is not used here.
				yield return null;
			}
		}
	}

   
}
