namespace Prividex.Code.Common.Abstractions
{
    /// <summary>
    /// Reacts after logout completes.
    /// </summary>
    public interface ILogoutResponder
    {
        void RespondAfterLogout();
    }
}
