/*
 * Raised when the turn changes, with whose turn it was and is.
 */
namespace Prividex.Code.Common.Interfaces.Battle {
    public interface IBattleTurnChangeNotifier {
        event BattleTurnChange OnBattleTurnChange;
    }
}
