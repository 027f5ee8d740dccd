namespace Prividex.Code.Common.Abstractions
{
    /// <summary>
    /// Called once every dependency reports that it is ready (the main module's system controller finds it as the Interfaces copy, which this one extends).
    /// </summary>
    public interface IAllReadyHandler : Prividex.Code.Common.Interfaces.IAllReadyHandler
    {
        void HandleAllReady();
    }
}
