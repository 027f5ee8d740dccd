/*
 * Marker battle log event with no data beyond Order and Processor.
 */
namespace Prividex.Code.Modules.Battle.BattleLog.Events
{
    internal class BattleLogEventNewBattlefield : AbstractBattleLogEvent
    {
        public BattleLogEventNewBattlefield() { }
    }
}
