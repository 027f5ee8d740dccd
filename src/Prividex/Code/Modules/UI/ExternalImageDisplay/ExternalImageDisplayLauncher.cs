/*
 * Registers itself with MainConvergence as the image-display service for as long as it exists.
 * ShowImage has the UI manager open the prefab and hands the URL to the opened instance.
 */
using Prividex.Code.Modules.MainConvergenceShortcut;
using Prividex.Code.Modules.UI.ExternalImageDisplay.Abstractions;
using Prividex.Code.Modules.UI.Management.Abstractions;
using UnityEngine;

namespace Prividex.Code.Modules.UI.ExternalImageDisplay
{
	internal class ExternalImageDisplayLauncher: MonoBehaviour, IExternalImageDisplay
	{
		[SerializeField] private global::Prividex.Code.Modules.UI.ExternalImageDisplay.ExternalImageDisplay prefab;

		private void Awake()
		{
			MainConvergenceShortcut.MainConvergence.Register(this);
		}

		private void OnDestroy()
		{
			MainConvergenceShortcut.MainConvergence.Unregister(this);
		}

		/// <summary>
		/// OpenUiByPrefab returns the opened ExternalImageDisplay, and Show then starts its load.
		/// </summary>
		public void ShowImage(string url) => MainConvergenceShortcut.MainConvergence.Ask<IUiManager>().OpenUiByPrefab(prefab).Show(url);
	}
}
