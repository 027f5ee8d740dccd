/*
 * Marker battle log event carrying only the inherited Order and Processor.
 */
namespace Prividex.Code.Modules.Battle.BattleLog.Events
{
    internal class BattleLogEventActionDone: AbstractBattleLogEvent
    {
        public BattleLogEventActionDone()
        {

        }
    }
}
