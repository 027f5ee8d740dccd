/*
 * A one-method contract for reacting to a chat command to reload temporary effects.
 */
namespace ZenbeRix.TempEffects.Scripts
{
    public interface IReloadTempEffectsCommandResponder
    {
        void RespondToReloadTempEffectsChatCommand();
    }
}
