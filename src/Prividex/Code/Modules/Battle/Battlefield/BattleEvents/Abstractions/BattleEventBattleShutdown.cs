/*
 * Battle event with no payload; its type alone is the message.
 */
namespace Prividex.Code.Modules.Battle.Battlefield.BattleEvents.Abstractions
{
    public class BattleEventBattleShutdown: AbstractBattleEvent
    {
    }
}
