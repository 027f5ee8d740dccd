/*
 * Holds one finished, display-ready battle log line produced by the preprocessor.
 */
using Prividex.Code.Common.Interfaces.Battle.Log;

namespace Prividex.Code.Modules.Battle.BattleLog
{
    internal class BattleLogTextMessageModel : IBattleLogTextMessageModel
    {
        public string Text { get; internal set; }
    }
}
