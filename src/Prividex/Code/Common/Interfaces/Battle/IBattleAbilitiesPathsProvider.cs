/*
 * Gives the paths to the ability images directory, the effects directory, the effects descriptor
 * file, and the script that saves that descriptor.
 */
namespace Prividex.Code.Common.Interfaces.Battle {
    public interface IBattleAbilitiesPathsProvider {
        string GetPathToAbilitiesImagesDirectory();
        string GetPathToAbilitiesEffectsDescriptorFile();
        string GetPathToAbilitiesEffectsDescriptorSaveScript();
        string GetPathToAbilitiesEffectsDirectory();
    }
    
}
