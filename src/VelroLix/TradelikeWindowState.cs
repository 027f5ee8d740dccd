namespace VelroLix
{
    /// <summary>
    /// A trade's or a drilling deal's state, the number the server sends in the status's "status".
    /// </summary>
    public enum TradelikeWindowState
    {
        WaitingForOpponent,
        Tradeliking,
        OpponentCanceledTheTradelike,
    }

    /// <summary>
    /// A side's readiness, the number in a user's "status": not ready, ready first, ready second.
    /// </summary>
    public enum TradelikeUserStatus
    {
        IsReadyForDealCancel,
        IsReadyForDeal1,
        IsReadyForDeal2,
    }

    /// <summary>
    /// Whose side a user is, the number in a user's "sender" (the items query sends 1 for ours, 0 for theirs).
    /// </summary>
    public enum TradeUserType
    {
        NotWe,
        We,
    }

    /// <summary>
    /// Which of a side's sums a money view shows.
    /// </summary>
    public enum TradeUserMoneyType
    {
        Money,
        Tax,
    }

    /// <summary>
    /// An item's stat line in the older trade's item data.
    /// </summary>
    public struct TradeItemStat
    {
    }

    /// <summary>
    /// An item's action in the older trade's item data.
    /// </summary>
    public struct TradeItemAction
    {
    }
}
