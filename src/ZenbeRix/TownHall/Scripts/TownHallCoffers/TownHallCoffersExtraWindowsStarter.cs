using System;
using com.rensavik.Unity.Converged;
using Prividex.Code.Modules.UI.Management.Abstractions;

namespace ZenbeRix.TownHall.Scripts.TownHallCoffers
{
    /// <summary>
    /// Opens the coffers' windows that only the clan's chief reaches from the money tab: the fee payers, the debtors and
    /// the fees. Their views are not among the parts, so the windows open by their ids and nothing reads the clan's
    /// model or the fees' callback in them.
    /// </summary>
    public class TownHallCoffersExtraWindowsStarter : ConvergedMonoBehaviour
    {
        public void ShowPayersWindow(TownHallInfoModel model) => Convergence.Ask<IUiManager>().OpenArbitraryUi(Uis.TownHallPayers);

        public void ShowDebtorsWindow(TownHallInfoModel model) => Convergence.Ask<IUiManager>().OpenArbitraryUi(Uis.TownHallDebtors);

        public void ShowSetFeeWindow(TownHallInfoModel model, Action onFeesSaved) => Convergence.Ask<IUiManager>().OpenArbitraryUi(Uis.TownHallSetFee);
    }
}
