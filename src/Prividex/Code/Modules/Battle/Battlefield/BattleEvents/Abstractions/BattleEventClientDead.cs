/*
 * Battle event pairing a user id with an IsMyOpponent flag; both are settable properties that
 * start at zero and false.
 */
namespace Prividex.Code.Modules.Battle.Battlefield.BattleEvents.Abstractions
{
    public class BattleEventClientDead: AbstractBattleEvent
    {
        public int UserId { get; set; }
        public bool IsMyOpponent { get; set; }
    }
}
