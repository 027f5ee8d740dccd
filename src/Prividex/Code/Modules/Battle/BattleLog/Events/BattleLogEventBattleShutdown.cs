/*
 * Marker battle log event with no fields beyond the inherited Order and Processor.
 */
namespace Prividex.Code.Modules.Battle.BattleLog.Events
{
    internal class BattleLogEventBattleShutdown : AbstractBattleLogEvent
    {
        public BattleLogEventBattleShutdown() { }
    }
}
