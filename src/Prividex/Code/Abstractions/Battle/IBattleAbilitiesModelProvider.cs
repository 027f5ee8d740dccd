/*
 * Supplies the battle abilities model to whoever needs it.
 */
namespace Prividex.Code.Abstractions.Battle
{
    public interface IBattleAbilitiesModelProvider
    {
        IBattleAbilitiesModel GetBattleAbilitiesModel();
    }
}
