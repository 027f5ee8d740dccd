/*
 * Money display updated from coins and crystals, with teeth and articule defaulting to 0. Crystals
 * is a decimal, like PremiumMoney, and each currency group has its own visibility flag.
 */
namespace Prividex.Code.Common.Interfaces.UI
{
    public interface IGeneralMoneyView
    {
        void UpdateFromValues(long coins, decimal crystals, long teeth = 0, long articule = 0);
        
        bool ShowCoinGroup{ get; set; }

        bool ShowPremiumGroup { get; set; }

        bool ShowTeethGroup { get; set; }

        bool ShowArticuleGroup { get; set; }
    }
}
