namespace Prividex.Code.Common.Abstractions
{
    /// <summary>
    /// Called once every dependency reports that it is ready.
    /// </summary>
    public interface IAllReadyHandler
    {
        void HandleAllReady();
    }
}
