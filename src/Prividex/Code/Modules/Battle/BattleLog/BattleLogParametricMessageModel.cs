/*
 * Carries the raw values of one battle log line (line type, health, ability, nickname, level and a
 * number), which the preprocessor turns into display text.
 */
using Prividex.Code.Common.EnumsAndConstants.Battle;
using Prividex.Code.Common.Interfaces.Battle.Log;

namespace Prividex.Code.Modules.Battle.BattleLog
{
    internal class BattleLogParametricMessageModel : IBattleLogParametricMessageModel
    {
        public BattleLogLineTypes LineType { get; set; }
        public int CurrentHealthPoints { get; set; }
        public int MaximumHealthPoints { get; set; }
        public string AbilityName { get; set; }
        public string Nickname { get; set; }
        public int Level { get; set; }
        public int Value { get; set; }
    }
}
