/*
 * Battlefield view. Run starts it, SetModel binds a battlefield model, and Shutdown stops it.
 * ShowBattleWaiting can only be set, never read.
 */
namespace Prividex.Code.Common.Interfaces.Battle {
    public interface IBattlefieldView {
        void Run();
        
        void SetModel(IBattlefieldModel battlefieldModel);
        
        void Shutdown();

        bool ShowBattleWaiting { set; }
    }
}
