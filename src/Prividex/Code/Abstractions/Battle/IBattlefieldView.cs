/*
 * Battlefield view contract: set a model, Run, Shutdown, and a write-only battle waiting toggle.
 */
namespace Prividex.Code.Abstractions.Battle
{
    public interface IBattlefieldView
    {
        void Run();

        void SetModel(IBattlefieldModel battlefieldModel);

        void Shutdown();

        bool ShowBattleWaiting { set; }
    }
}
