namespace Prividex.Code.Common.Interfaces {
    /// <summary>
    /// Called once authentication has finished, before the authentication module reports ready.
    /// </summary>
    public interface IAuthenticationDoneResponder {
        void RespondToAuthenticationDone();
    }
}
