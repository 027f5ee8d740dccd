/*
 * Money view updated from values whose optional parameters default to 0, with four toggles for
 * showing each currency group.
 */
namespace Prividex.Code.Common.Abstractions.UI
{
    public interface IGeneralMoneyView
    {
        void UpdateFromValues(long coins, decimal crystals = 0, long glory = 0, long productionTimestamp = 0);

	    bool ShowCoinGroup { get; set; }
	    bool ShowPremiumGroup { get; set; }
	    bool ShowTeethGroup { get; set; }
	    bool ShowArticuleGroup { get; set; }
	}
}
