/*
 * Contract for dispatching any AbstractBattleEvent subtype through one generic method constrained
 * to battle events.
 */
namespace Prividex.Code.Modules.Battle.Battlefield.BattleEvents.Abstractions
{
    public interface IBattleEventsDispatcher
    {
        void DispatchEvent<T>(T @event) where T: AbstractBattleEvent;
    }
}
