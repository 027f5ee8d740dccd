using Prividex.Code.Common.Abstractions.PlayerData;
using Prividex.Code.Common.Abstractions.UI;
using Prividex.Code.Modules.MainConvergenceShortcut;
using UnityEngine;

namespace Start
{
    /// <summary>
    /// The current player's coins and crystals in a money view while it is shown, again whenever the player's data
    /// change: the auction's player money layout, which 010 only shows or hides (nothing in the build fills it).
    /// </summary>
    internal sealed class CurrentPlayerMoney : MonoBehaviour
    {
        [SerializeField] private AbstractGeneralMoneyView view;

        private IPlayerModel model;

        private void OnEnable()
        {
            model = MainConvergence.Ask<ICurrentPlayerModelProvider>().GetPlayerModel();
            model.OnAllChanged += Show;
            Show();
        }

        private void OnDisable() => model.OnAllChanged -= Show;

        private void Show() => view.UpdateFromValues(model.CoinsTotal, model.PremiumMoney);
    }
}
