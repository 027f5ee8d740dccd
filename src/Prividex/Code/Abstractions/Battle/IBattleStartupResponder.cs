/*
 * Callback run when the battle starts up.
 */
namespace Prividex.Code.Abstractions.Battle
{
    public interface IBattleStartupResponder
    {
        void RespondToBattleStartup();
    }
}
