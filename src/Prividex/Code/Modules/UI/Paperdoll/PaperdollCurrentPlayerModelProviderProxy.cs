/*
 * Supplies the paperdoll with the current player's model by asking the registry for the current
 * player model provider and forwarding the call.
 */
using Prividex.Code.Common.Abstractions.PlayerData;
using Prividex.Code.Modules.MainConvergenceShortcut;
using UnityEngine;

namespace Prividex.Code.Modules.UI.Paperdoll {
	internal class PaperdollCurrentPlayerModelProviderProxy : MonoBehaviour, IUncertainPlayerModelProvider {
		private void Awake() {
			MainConvergence.Register(this);
		}

		private void OnDestroy() {
			MainConvergence.Unregister(this);
		}

		public IPlayerModel GetPlayerModel() {
			// The cast throws InvalidCastException if that provider does not also implement
			// IUncertainPlayerModelProvider.
			return ((IUncertainPlayerModelProvider)MainConvergence.Ask<ICurrentPlayerModelProvider>()).GetPlayerModel();
		}
	}
}
