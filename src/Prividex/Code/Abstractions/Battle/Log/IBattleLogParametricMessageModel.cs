/*
 * One structured log line: a line type plus current and maximum health, ability name, nickname,
 * level and an int value.
 */
using Prividex.Code.Common.EnumsAndConstants.Battle;

namespace Prividex.Code.Abstractions.Battle.Log
{
    public interface IBattleLogParametricMessageModel
    {
        BattleLogLineTypes LineType { get; }
        int CurrentHealthPoints { get; }
        int MaximumHealthPoints { get; }
        string AbilityName { get; }
        string Nickname { get; }
        int Level { get; }
        int Value { get; }
    }
}
