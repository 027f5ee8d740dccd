/*
 * Builds the paperdoll data URL by appending a fixed relative path and query to the main host URL,
 * whose provider it looks up in Start.
 */
using Prividex.Code.Common.Abstractions;
using Prividex.Code.Common.Abstractions.UI.Paperdoll;
using Prividex.Code.Modules.MainConvergenceShortcut;
using UnityEngine;

namespace Prividex.Code.Modules.UI.Paperdoll {
	public class PaperdollPathsProvider : MonoBehaviour, IPaperdollPathsProvider {
		private IMainHostNameProvider mainPathsProvider;

		private void Awake() {
			MainConvergence.Register(this);
		}

		private void OnDestroy() {
			MainConvergence.Unregister(this);
		}

		private void Start() {
			mainPathsProvider = MainConvergence.Ask<IMainHostNameProvider>();
		}

		public string GetPathToPaperdollData() {
			// The host URL is concatenated as is, with no separator added before the path; a call
			// before Start finds the provider field still null.
			return $"{mainPathsProvider.GetMainHostUrl()}xml/persxml.php?v=3";
		}
	}
}
