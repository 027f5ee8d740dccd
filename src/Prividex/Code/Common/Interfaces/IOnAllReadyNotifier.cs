using System;

namespace Prividex.Code.Common.Interfaces {
    /// <summary>
    /// Tells when every component that must be ready at startup has reported ready; check IsReady
    /// first, as the event is raised once.
    /// </summary>
    public interface IOnAllReadyNotifier {
        bool IsReady { get; }
        event Action OnAllReady;
    }
}
