namespace Prividex.Code.Common.Abstractions
{
    /// <summary>
    /// Reacts after login completes (authentication finds it as the Interfaces copy, which this one extends).
    /// </summary>
    public interface ILogInResponder : Prividex.Code.Common.Interfaces.ILogInResponder
    {
        void RespondAfterLogIn();
    }
}
