/*
 * Battle event with no data; responders react only to its type.
 */
namespace Prividex.Code.Modules.Battle.Battlefield.BattleEvents.Abstractions
{
    public class BattleEventActionDone: AbstractBattleEvent
    {
        public BattleEventActionDone() { }
    }
}
