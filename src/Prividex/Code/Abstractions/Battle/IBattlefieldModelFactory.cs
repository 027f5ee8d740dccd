/*
 * Creates battlefield models and accepts them back through ReturnToFactory.
 */
namespace Prividex.Code.Abstractions.Battle
{
    public interface IBattlefieldModelFactory
    {
        IBattlefieldModel CreateModel();

        void ReturnToFactory(IBattlefieldModel battlefieldModel);
    }
}
