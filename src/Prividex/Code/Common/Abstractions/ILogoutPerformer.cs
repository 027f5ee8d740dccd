/*
 * Offers one logout entry point per cause: cross button, session expiry, escape, inactivity.
 */
namespace Prividex.Code.Common.Abstractions
{
    public interface ILogoutPerformer
    {
        void LogoutByInGameCrossButton();
        void LogoutBySessionExpire();
        void LogoutByEscapeButton();
        void LogoutByInactivity();

    }
}
