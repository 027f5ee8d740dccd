/*
 * Reacts to a click on the button that clears the battle log.
 */
namespace Prividex.Code.Common.Interfaces.Battle.Log {
    public interface IBattleLogClearButtonClickResponder {
        void RespondToClearBattleLogButtonClick();
    }
}
