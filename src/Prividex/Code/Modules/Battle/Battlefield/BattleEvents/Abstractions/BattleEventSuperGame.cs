/*
 * Battle event with no payload; only its runtime type carries meaning for responders.
 */
namespace Prividex.Code.Modules.Battle.Battlefield.BattleEvents.Abstractions
{
    public class BattleEventSuperGame: AbstractBattleEvent
    {}
}
