/*
 * Logs the user out, with one method per trigger: cross button, session expiry, escape button or
 * inactivity.
 */
namespace Prividex.Code.Common.Interfaces {
    public interface ILogoutPerformer {
        void LogoutByInGameCrossButton();
        void LogoutBySessionExpire();
        void LogoutByEscapeButton();
        void LogoutByInactivity();
    }
}
