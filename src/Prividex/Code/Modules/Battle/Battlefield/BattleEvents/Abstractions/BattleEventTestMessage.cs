/*
 * Battle event holding an integer array of parameters, which is null until assigned.
 */
namespace Prividex.Code.Modules.Battle.Battlefield.BattleEvents.Abstractions
{
    public class BattleEventTestMessage: AbstractBattleEvent
    {
        public int [] Parameters { get; set; }
    }
}
