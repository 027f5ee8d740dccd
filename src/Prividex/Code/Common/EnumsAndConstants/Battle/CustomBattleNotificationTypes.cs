/*
 * Implicitly numbered int enum of battle notice kinds, running from ItsPlayerTurn at 0 to
 * SinglePlayerNotify at 26, so inserting or reordering a member renumbers every later one.
 */
namespace Prividex.Code.Common.EnumsAndConstants.Battle
{
    /// <summary>
    /// Player and opponent variants are paired; ItsPlayerTurn is the default value.
    /// </summary>
    public enum CustomBattleNotificationTypes
    {
        ItsPlayerTurn,
        ItsOpponentTurn,
        /// <summary>
        /// Damage lists the opponent first but Heal lists the player first, so the pairs do not
        /// share one order.
        /// </summary>
        DamageToOpponent,
        DamageToPlayer,
        SuperGame,
        OpponentChange,
        HealToPlayer,
        HealToOpponent,
        CriticalHitToOpponent,
        CriticalHitToPlayer,
        BotModeActivated,
        /// <summary>
        /// From Disrupted on, the names run in alphabetical order; Disrupted is 11.
        /// </summary>
        Disrupted,
        Dodge,
        DodgeThenHeal,
        FullRowBonus1,
        FullRowBonus2,
        FuryDamage2,
        FuryDamage3,
        Heal,
        HealThenHeal,
        Miss,
        MissThenHeal,
        MyBurn,
        MyCure,
        OpponentBurn,
        OpponentCure,
        SinglePlayerNotify,
    }
}
