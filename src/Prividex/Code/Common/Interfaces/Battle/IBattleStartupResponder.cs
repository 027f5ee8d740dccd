/*
 * Reacts when a battle starts up.
 */
namespace Prividex.Code.Common.Interfaces.Battle {
    public interface IBattleStartupResponder {
        void RespondToBattleStartup();
    }
}
