/*
 * Announces a move through the parameterless OnMove event.
 */
using System;

namespace Prividex.Code.Common.Interfaces.Battle {
    public interface IOnMoveNotifier {
        event Action OnMove;
    }
}
