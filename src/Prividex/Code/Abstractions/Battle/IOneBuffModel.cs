/*
 * Buff model that adds a perpetual flag, an effect id and an articule id.
 */
namespace Prividex.Code.Abstractions.Battle
{
    public interface IOneBuffModel : IBattleAbilobuffModel
    {
        bool IsPerpetual { get; }

        int EffectId { get; }

        int ArticuleId { get; }
    }
}
