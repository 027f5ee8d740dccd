/*
 * Feeds the nameplate its data. Start resolves the player and game model providers, waits one
 * frame, then reads both models and passes them to the PlayerNameplateView on the same GameObject.
 */
using System.Collections;
using Prividex.Code.Common.Interfaces.GameModel;
using Prividex.Code.Common.Interfaces.PlayerData;

namespace Prividex.Code.Modules.UI.Frame.PlayerNameplate
{
	public class PlayerNameplateController : com.rensavik.Unity.Converged.ConvergedMonoBehaviour
	{
		#region Mono Behaviour

		IEnumerator Start()
		{
			ICurrentPlayerModelProvider playerModelProvider = Convergence.Ask<ICurrentPlayerModelProvider>();
			IGameModelProvider gameModelProvider = Convergence.Ask<IGameModelProvider>();
			// The models are read only after this wait, not at the moment the providers are
			// resolved.
			yield return null;
			IPlayerModel playerModel = playerModelProvider.GetPlayerModel();
			IGameModel gameModel = gameModelProvider.GetGameModel();
			PlayerNameplateView view = GetComponent<PlayerNameplateView>();
			view.SetModels(gameModel, playerModel);
		}
		#endregion
	}
}
