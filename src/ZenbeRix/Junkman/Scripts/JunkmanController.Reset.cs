using ZenbeRix.Common.Universal;

namespace ZenbeRix.Junkman.Scripts
{
    /// <summary>
    /// The junkman's other half: the tray emptied (when the view is built and after a sale) and the exit's answer.
    /// </summary>
    public partial class JunkmanController
    {
        private void ResetViewValues()
        {
            _addedItems.ForEach(item => Shortcuts.ItemsFactory.ReturnItemToPool(item));
            _addedItems.Clear();
            _addedItemModels.Clear();
            _currentTradePrice = 0;
            _bindings.MoneyView.UpdateFromValues(0, 0, 0, 0);
            _bindings.SellButton.interactable = false;
            UpdateItems();
        }

        private void OnExitSent(ErrorRoot data)
        {
            if (data.HasError)
                Shortcuts.MessageDisplay.ShowMessage(data.Error);
            else
                Shortcuts.GameStateChangeChecker.CheckGameStateChange();
        }
    }
}
