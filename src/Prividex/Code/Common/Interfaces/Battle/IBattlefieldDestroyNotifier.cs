/*
 * Raised when the battlefield is destroyed; the event carries no data.
 */
using System;

namespace Prividex.Code.Common.Interfaces.Battle {
    public interface IBattlefieldDestroyNotifier {
        event Action OnBattlefieldDestroy;
    }
}
