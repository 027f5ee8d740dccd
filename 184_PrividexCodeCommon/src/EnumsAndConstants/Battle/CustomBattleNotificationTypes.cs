namespace Prividex.Code.Common.EnumsAndConstants.Battle
{
    /// <summary>
    /// Player and opponent variants are paired; ItsPlayerTurn is the default value.
    /// </summary>
    public enum CustomBattleNotificationTypes
    {
        ItsPlayerTurn,
        ItsOpponentTurn,
        DamageToOpponent,
        DamageToPlayer,
        SuperGame,
        OpponentChange,
        HealToPlayer,
        HealToOpponent,
        CriticalHitToOpponent,
        CriticalHitToPlayer,
    }
}
