/*
 * Battle event carrying one integer user id, set through a public property after construction.
 */
namespace Prividex.Code.Modules.Battle.Battlefield.BattleEvents.Abstractions
{
    public class BattleEventBeforeClientDisqualification: AbstractBattleEvent
    {
        public int UserId { get; set; }
    }
}
