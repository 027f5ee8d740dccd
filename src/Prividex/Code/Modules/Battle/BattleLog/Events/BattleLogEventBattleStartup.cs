/*
 * Marker battle log event; like the shutdown event, it adds no data of its own.
 */
namespace Prividex.Code.Modules.Battle.BattleLog.Events
{
    internal class BattleLogEventBattleStartup : AbstractBattleLogEvent
    {
        public BattleLogEventBattleStartup() { }
    }
}
