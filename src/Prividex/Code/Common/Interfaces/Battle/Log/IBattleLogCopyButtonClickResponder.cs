namespace Prividex.Code.Common.Interfaces.Battle.Log {
    /// <summary>
    /// Told when the chat's battle-log tab's copy button is clicked.
    /// </summary>
    public interface IBattleLogCopyButtonClickResponder {
        void RespondToCopyBattleLogButtonClick();
    }
}
