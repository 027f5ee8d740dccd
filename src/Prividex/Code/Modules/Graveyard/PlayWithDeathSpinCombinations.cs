namespace Prividex.Code.Modules.Graveyard
{
    /// <summary>
    /// Possibilities of play with death results
    /// </summary>
    internal enum PlayWithDeathSpinCombinations
    {
        /// <summary>
        /// Raw value
        /// </summary>
        Unset = 0,
        /// <summary>
        /// Resurrection
        /// </summary>
        Resurrection,
        /// <summary>
        /// Rare prize
        /// </summary>
        RarePrize,
        /// <summary>
        /// Much lowered buyout price
        /// </summary>
        MuchLoweredBuyoutPrice,
        /// <summary>
        /// Lowered resurrection time
        /// </summary>
        LoweredResurrectionTime,
        /// <summary>
        /// Much lowered resurrection time
        /// </summary>
        MuchLoweredResurrectionTime,
        /// <summary>
        /// Lowered buyout price
        /// </summary>
        LoweredBuyoutPrice,
        /// <summary>
        /// Lose
        /// </summary>
        Lose
    }
}
