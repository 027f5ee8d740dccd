namespace Prividex.Code.Common.Abstractions
{
    /// <summary>
    /// Reacts after login completes.
    /// </summary>
    public interface ILogInResponder
    {
        void RespondAfterLogIn();
    }
}
