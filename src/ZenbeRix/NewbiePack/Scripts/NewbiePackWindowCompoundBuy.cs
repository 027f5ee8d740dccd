using ZenbeRix.Common.Universal;

namespace ZenbeRix.NewbiePack.Scripts
{
    /// <summary>
    /// The buy button: the player confirms the pack's price, then the pack is bought through its URL.
    /// </summary>
    public partial class NewbiePackWindowCompound
    {
        private void OnBuyButtonClicked()
        {
            Shortcuts.YesNoWindow.Show(
                Shortcuts.Localization.GetLocalizedString("formManager.newbie_pay").Replace("%NUM%", _cost.ToString()),
                Shortcuts.Localization.GetLocalizedString("buttons.follow"),
                Shortcuts.Localization.GetLocalizedString("buttons.close"),
                Buy, null);
        }
    }
}
