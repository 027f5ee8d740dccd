/*
 * Marker battle log event with no fields beyond Order and Processor.
 */
namespace Prividex.Code.Modules.Battle.BattleLog.Events
{
    internal class BattleLogEventSuperGame : AbstractBattleLogEvent
    {
        public BattleLogEventSuperGame() { }
    }
}
