/*
 * Hands out battlefield models and takes them back through ReturnToFactory.
 */
namespace Prividex.Code.Common.Interfaces.Battle {
    public interface IBattlefieldModelFactory {
        IBattlefieldModel CreateModel();
        
        void ReturnToFactory(IBattlefieldModel battlefieldModel);
    }
}
