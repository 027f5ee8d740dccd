/*
 * Battle event with no data; as a separate type from BattleEventActionDone, it lets responders
 * tell the two apart.
 */
namespace Prividex.Code.Modules.Battle.Battlefield.BattleEvents.Abstractions
{
    public class BattleEventActionDoneKostyl: AbstractBattleEvent
    {
        public BattleEventActionDoneKostyl() {}
    }
}
