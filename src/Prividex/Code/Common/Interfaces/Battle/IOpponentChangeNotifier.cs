/*
 * Announces a change of opponent through OnOpponentChange.
 */
using System;

namespace Prividex.Code.Common.Interfaces.Battle {
    public interface IOpponentChangeNotifier {
        event Action OnOpponentChange;
    }
}
