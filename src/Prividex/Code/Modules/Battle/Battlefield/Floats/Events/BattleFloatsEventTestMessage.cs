/*
 * AbstractBattleFloatsEvent that adds an integer array of parameters.
 */
namespace Prividex.Code.Modules.Battle.Battlefield.Floats.Events
{
    internal class BattleFloatsEventTestMessage : AbstractBattleFloatsEvent
    {
        public int[] Parameters { get; set; }
    }
}
