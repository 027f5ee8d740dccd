namespace Prividex.Code.Common.Interfaces.Battle {
    /// <summary>
    /// Whose turn it was before the change and whose it is now.
    /// </summary>
    public delegate void BattleTurnChange(bool wasMyTurn, bool isNowMyTurn);
}
