/*
 * Reasons a battle ended, where Unset is 0 and therefore every field's default value.
 */
namespace Prividex.Code.Common.EnumsAndConstants.Battle
{
    public enum BattleOverReasons
    {
        Unset,
        LeftForeDisqualification,
        GameDisbanded,
        LeftForeParticipantIsDead,
        BattlefieldDestroy,
        EnemyForeSlain,
        ChipsEnded,
    }
}
