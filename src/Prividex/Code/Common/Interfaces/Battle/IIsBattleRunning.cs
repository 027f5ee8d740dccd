using System;

namespace Prividex.Code.Common.Interfaces.Battle {
    /// <summary>
    /// Provides battle run status.
    /// </summary>
    public interface IIsBattleRunning {
        /// <summary>
        /// Gets a value indicating whether battle is run.
        /// </summary>
        Boolean IsRunning { get; }
    }
}
