/*
 * Callback for a click on the battle log's clear button.
 */
namespace Prividex.Code.Abstractions.Battle.Log
{
    public interface IBattleLogClearButtonClickResponder
    {
        void RespondToClearBattleLogButtonClick();
    }
}
