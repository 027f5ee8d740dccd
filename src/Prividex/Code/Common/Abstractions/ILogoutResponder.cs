namespace Prividex.Code.Common.Abstractions
{
    /// <summary>
    /// Reacts after logout completes (authentication finds it as the Interfaces copy, which this one extends).
    /// </summary>
    public interface ILogoutResponder : Prividex.Code.Common.Interfaces.ILogoutResponder
    {
        void RespondAfterLogout();
    }
}
