/*
 * Supplies a battle abilities model on request.
 */
namespace Prividex.Code.Common.Interfaces.Battle {
    public interface IBattleAbilitiesModelProvider {
        IBattleAbilitiesModel GetBattleAbilitiesModel();
    }
}
