/*
 * Once all services report ready, opens the migration UI when the game model has a migration link.
 */
using com.rensavik.Unity.Converged;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.GameModel;
using Prividex.Code.Modules.UI.Management.Abstractions;
using UnityEngine;

namespace Prividex.Code.Modules.UI.Migration
{
    internal class MigrationLaunchController : ConvergedMonoBehaviour, IAllReadyHandler
    {
        public void HandleAllReady()
        {
            var model = Convergence.Ask<IGameModelProvider>().GetGameModel();
            // An empty or null link means no migration, so nothing opens.
            if (!string.IsNullOrEmpty(model.MigrationLink))
            {
                ShowUI();
            }
        }

        private void ShowUI()
        {
            Convergence.Ask<IUiManager>().OpenArbitraryUi(Uis.Migration);
        }
    }
}
