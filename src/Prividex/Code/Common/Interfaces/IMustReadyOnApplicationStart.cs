namespace Prividex.Code.Common.Interfaces {
    /// <summary>
    /// A module that the SystemController readies on application start: it is an IReady.
    /// </summary>
    public interface IMustReadyOnApplicationStart : IReady {
    }
}
