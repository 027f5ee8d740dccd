/*
 * Reacts after the user logs out.
 */
namespace Prividex.Code.Common.Interfaces {
    public interface ILogoutResponder {
        void RespondAfterLogout();
    }
}
