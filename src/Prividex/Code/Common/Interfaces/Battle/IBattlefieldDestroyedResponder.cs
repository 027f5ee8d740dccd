/*
 * Reacts when the battlefield is destroyed.
 */
namespace Prividex.Code.Common.Interfaces.Battle {
    public interface IBattlefieldDestroyedResponder {
        void RespondToBattlefieldDestroyed();
    }
}
