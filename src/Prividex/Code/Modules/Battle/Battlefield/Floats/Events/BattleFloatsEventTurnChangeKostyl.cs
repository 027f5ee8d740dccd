/*
 * AbstractBattleFloatsEvent that adds a single IsMyTurn flag.
 */
namespace Prividex.Code.Modules.Battle.Battlefield.Floats.Events
{
    internal class BattleFloatsEventTurnChangeKostyl : AbstractBattleFloatsEvent
    {
        internal bool IsMyTurn { get; set; }
    }
}
