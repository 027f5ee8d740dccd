/*
 * One plain log line that carries only its text.
 */
namespace Prividex.Code.Common.Interfaces.Battle.Log {
    public interface IBattleLogTextMessageModel {
        string Text { get; }
    }
}
