/*
 * Common abstract base for every battle event type; its protected constructor means only
 * subclasses can create an instance.
 */
namespace Prividex.Code.Modules.Battle.Battlefield.BattleEvents.Abstractions
{
    public abstract class AbstractBattleEvent
    {
        protected AbstractBattleEvent() { }
    }
}
