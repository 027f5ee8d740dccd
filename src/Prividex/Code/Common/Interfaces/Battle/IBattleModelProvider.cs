/*
 * Gives the model of the battlefield the battle is fought on.
 */
namespace Prividex.Code.Common.Interfaces.Battle {
    public interface IBattleModelProvider {
        IBattlefieldModel GetBattleModel();
    }
}
