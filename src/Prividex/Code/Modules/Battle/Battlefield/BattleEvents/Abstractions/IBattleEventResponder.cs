/*
 * Two responder contracts: the non-generic one takes any AbstractBattleEvent and must inspect its
 * runtime type, while the generic one is constrained to a single event type.
 */
namespace Prividex.Code.Modules.Battle.Battlefield.BattleEvents.Abstractions
{
    public interface IBattleEventResponder
    {
        void RespondToBattleEvent(AbstractBattleEvent battleEvent);
    }
    
    public interface IBattleEventResponder<T>
        where T: AbstractBattleEvent
    {
        void RespondToBattleEvent(T battleEvent);
    }
}
