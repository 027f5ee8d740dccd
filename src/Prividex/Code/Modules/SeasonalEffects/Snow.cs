/*
 * A snow particle effect that the controller switches through ISeasonalEffect. It registers with
 * MainConvergence while enabled, so the controller's AskAll finds it. While active, an update
 * callback rescales and repositions the particle system whenever the screen size changes, relative
 * to a reference size.
 */
using com.rensavik.Unity.MyUpdate.Abstractions;
using Prividex.Code.Modules.MainConvergenceShortcut;
using UnityEngine;

#nullable enable

namespace Prividex.Code.Modules.SeasonalEffects
{
	internal class Snow : MonoBehaviour, ISeasonalEffect
	{
		[SerializeField] private GameObject? visualRoot;
		[SerializeField] private ParticleSystem? particleSystem;
		[SerializeField] private Vector2Int referenceScreenSize;
		[SerializeField] private string? season;
		private Vector2Int lastScreenSize;
		private Vector2Int currentScreenSize;
		private ParticleSystem.MinMaxCurve referenceLifetime;
		private bool active;


		string ISeasonalEffect.Season => season!;


		private void Awake()
		{
			visualRoot!.SetActive(false);
			// Keeps the authored lifetime, so each rescale starts from this value and not from the
			// last adjusted one.
			referenceLifetime = particleSystem!.main.startLifetime;
		}


		private void OnEnable()
		{
			MainConvergence.Register(this);
		}


		private void OnDisable()
		{
			MainConvergence.Unregister(this);
		}


		bool ISeasonalEffect.Active
		{
			get
			{
				return active;
			}

			set
			{
				// Repeated sets are ignored, so the update function is registered at most once per
				// activation.
				if (value == active)
				{
					return;
				}

				active = value;

				visualRoot!.SetActive(value);

				if (active)
				{
					// Applies the current size at once instead of waiting for the first update.
					ProcessScreenSize();

					MainConvergence.Ask<IMyUpdateRegistry>().RegisterUpdateFunction(MyUpdate);
				}
				else
				{
					MainConvergence.Ask<IMyUpdateRegistry>().UnregisterUpdateFunction(MyUpdate);
				}
			}
		}


		private void MyUpdate()
		{
			ProcessScreenSize();
		}


		private void ProcessScreenSize()
		{
			currentScreenSize.x = Screen.width;
			currentScreenSize.y = Screen.height;

			// lastScreenSize starts at zero, so the first call lays out the system.
			if (currentScreenSize != lastScreenSize)
			{
				lastScreenSize.x = currentScreenSize.x;
				lastScreenSize.y = currentScreenSize.y;

				Vector2 resolutionRatioFromReferenceScreenSize = new Vector2(
					(float)currentScreenSize.x / referenceScreenSize.x,
					(float)currentScreenSize.y / referenceScreenSize.y);
				// The larger axis ratio wins: reference 1920x1080 with screen 3840x1080 gives
				// ratios (2, 1) and rescaling 2.
				float rescaling = Mathf.Max(resolutionRatioFromReferenceScreenSize.x, resolutionRatioFromReferenceScreenSize.y);

				Transform systemTransform = particleSystem!.transform;

				// Places the emitter half the screen height above the parent's origin.
				systemTransform.localPosition = new Vector3(0f, currentScreenSize.y / 2f, systemTransform.localPosition.z);
				systemTransform.localScale = new Vector3(rescaling, rescaling, 1f);

				ParticleSystem.MainModule systemMain = particleSystem.main;
				// Only the reference curve's constant is used; in the example above the lifetime
				// becomes constant / 2 * 1, half the authored value.
				systemMain.startLifetime = new ParticleSystem.MinMaxCurve(
					referenceLifetime.constant / rescaling * resolutionRatioFromReferenceScreenSize.y);
			}
		}


		private void OnDestroy()
		{
			// The null-conditional covers the case where no registry is returned during teardown.
			MainConvergence.Ask<IMyUpdateRegistry>()?.UnregisterUpdateFunction(MyUpdate);
		}
	}
}
