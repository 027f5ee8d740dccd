/*
 * Callback for when the battlefield has been destroyed.
 */
namespace Prividex.Code.Abstractions.Battle
{
    public interface IBattlefieldDestroyedResponder
    {
        void RespondToBattlefieldDestroyed();
    }
}
