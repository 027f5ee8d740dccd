/*
 * Supplies path strings for ability images, the effects descriptor file, its save script and the
 * effects directory.
 */
namespace Prividex.Code.Abstractions.Battle
{
    public interface IBattleAbilitiesPathsProvider
    {
        string GetPathToAbilitiesImagesDirectory();

        string GetPathToAbilitiesEffectsDescriptorFile();

        string GetPathToAbilitiesEffectsDescriptorSaveScript();

        string GetPathToAbilitiesEffectsDirectory();
    }
}
