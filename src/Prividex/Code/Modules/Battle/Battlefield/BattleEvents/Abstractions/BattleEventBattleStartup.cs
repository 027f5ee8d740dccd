/*
 * Battle event with no payload; responders react only to its type being dispatched.
 */
namespace Prividex.Code.Modules.Battle.Battlefield.BattleEvents.Abstractions
{
    public class BattleEventBattleStartup: AbstractBattleEvent
    { }
}
