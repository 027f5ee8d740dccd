using System;

namespace Prividex.Code.Common.Interfaces.HotSwap {
    /// <summary>
    /// Raised when the game reloads its frame without a restart.
    /// </summary>
    public interface IHotSwap {
        event Action OnHotSwap;
    }
}
