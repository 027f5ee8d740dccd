/*
 * Spin outcomes. Unset is 0, so real outcomes start at 1, which the result window maps to array
 * index value minus one.
 */
namespace Prividex.Code.Modules.UI.Graveyard
{
    internal enum PlayWithDeathSpinCombinations
    {
        Unset,
        Resurrection,
        RarePrize,
        MuchLoweredBuyoutPrice,
        LoweredResurrectionTime,
        MuchLoweredResurrectionTime,
        LoweredBuyoutPrice,
        Lose
    }
}
