/*
 * Registers itself with the convergence object, loads the "Main" scene additively one frame after
 * start, and unloads the "Preloader" scene when its application-loaded handler is called.
 */
using System.Collections;
using com.rensavik.Unity.Convergence.Abstractions;
using Prividex.Code.Abstractions.ApplicationPreloader;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Prividex.Code.Modules.ApplicationPreloader
{
	internal class ApplicationPreloader : MonoBehaviour, IApplicationLoadedHandler
	{
		[SerializeField] private AbstractConvergence convergence;

		void Awake()
		{
			convergence.Register(this);
		}

		void OnDestroy()
		{
			convergence?.Unregister(this);
		}

		IEnumerator Start()
		{
			yield return null; // Waiting for all Awake calls to complete
			// Additive loading keeps this preloader scene alive until HandleApplicationLoaded
			// unloads it.
			SceneManager.LoadSceneAsync("Main", LoadSceneMode.Additive);
		}

		public void HandleApplicationLoaded()
		{
			SceneManager.UnloadSceneAsync("Preloader");
		}
	}
}
