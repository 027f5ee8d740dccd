/*
 * Battle participant roles, where Unset is 0 and so the default.
 */
namespace Prividex.Code.Common.EnumsAndConstants.Battle
{
    public enum BattleParticipantTypes
    {
        Unset,
        CurrentPlayer,
        CurrentOpponent,
        Ally,
        Enemy
    }
}
