/*
 * On each log in, tells every temp shop availability responder whether the game model's
 * ShopIconTimeShop flag equals "1". If the model isn't ready yet, the method subscribes itself to
 * OnReady, returns, and runs again from that event.
 */
using com.rensavik.Unity.Converged;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.GameModel;
using Prividex.Code.Common.Interfaces.UI.Frame;
using System.Collections.Generic;

namespace ZenbeRix.Common.Scripts
{
    public class TempShopAvailabilityChecker : ConvergedMonoBehaviour, ILogInResponder
    {
        private IGameModel _gameModel;
        private List<ITempShopAvailabilityChangeResponder> _tempShopAvailabilityChangeResponders;

        public void RespondAfterLogIn()
        {
            var gameModelProvider = Convergence.Ask<IGameModelProvider>();
            // The flag is of the top data, which the game model holds once ready: after the first log in.
            if (!gameModelProvider.IsReady)
            {
                gameModelProvider.OnReady += RespondAfterLogIn;
                return;
            }
            _gameModel = gameModelProvider.GetGameModel();
            _tempShopAvailabilityChangeResponders = Convergence.AskAll<ITempShopAvailabilityChangeResponder>();
            // Any value other than "1", including null, is reported as unavailable.
            _tempShopAvailabilityChangeResponders.ForEach((responder) => responder.RespondToTempShopAvailabilityChange(_gameModel.ShopIconTimeShop == "1"));
        }

    }
}
