/*
 * Plain log line that holds only its text.
 */
namespace Prividex.Code.Abstractions.Battle.Log
{
    public interface IBattleLogTextMessageModel
    {
        string Text { get; }
    }
}
