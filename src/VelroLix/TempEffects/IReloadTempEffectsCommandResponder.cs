/*
 * Lets a component react to a chat command reloading temporary effects.
 */
namespace VelroLix.TempEffects
{
    public interface IReloadTempEffectsCommandResponder
    {
        void RespondToReloadTempEffectsChatCommand();
    }
}
