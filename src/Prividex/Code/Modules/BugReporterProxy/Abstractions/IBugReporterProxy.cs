using Prividex.Code.Modules.BugReporter.Abstractions;

namespace Prividex.Code.Modules.BugReporterProxy.Abstractions
{
    /// <summary>
    /// The bug reporter under the name its proxy implements: callers asking for either find it.
    /// </summary>
    public interface IBugReporterProxy : IBugReporter
    {
    }
}
