/*
 * Reacts after the user logs in.
 */
namespace Prividex.Code.Common.Interfaces {
    public interface ILogInResponder {
        void RespondAfterLogIn();
    }
}
