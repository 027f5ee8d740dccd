/*
 * Builds server URLs for battle ability images, ability-effect descriptors and assets, avatars and
 * buff images by appending fixed relative paths to the main host URL. The host provider is looked
 * up once in Start, so every getter depends on Start having run first.
 */
using com.rensavik.Unity.Converged;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.Battle;
using Prividex.Code.Common.Utils;

namespace Prividex.Code.Modules.Battle
{
    internal class BattlePathsProvider : ConvergedMonoBehaviour, IBattleAbilitiesPathsProvider, IBattleAvatarsPathProvider, IBattleBuffsPathsProvider
    {
        /// <summary>
        /// Assigned in Start from the convergence lookup and left null until then.
        /// </summary>
        private IMainHostNameProvider mainPathsProvider;

        private void Start()
        {
            mainPathsProvider = Convergence.Ask<IMainHostNameProvider>();
        }

        public string GetPathToAbilitiesImagesDirectory()
        {
            return mainPathsProvider.GetMainHostUrl() + "files/spells/";
        }
        
        public string GetPathToAbilitiesEffectsDescriptorFile()
        {
            return mainPathsProvider.GetMainHostUrl() + "files/abieffects/descriptor.json";
        }

        public string GetPathToAbilitiesEffectsDescriptorSaveScript()
        {
            return mainPathsProvider.GetMainHostUrl() + "save_abie_effects_data.php";
        }

        public string GetPathToAbilitiesEffectsDirectory()
        {
            // The effects directory is split into subfolders by the value from
            // PvrSuffix.GetSuffix, and the trailing '/' lets callers append a file name directly.
            return mainPathsProvider.GetMainHostUrl() + "files/abieffects/" + PvrSuffix.GetSuffix() + '/';
        }

        public string GetPathToBattleAvatarsDirectory()
        {
            return mainPathsProvider.GetMainHostUrl() + "files/avatars/";
        }

        public string GetPathToBattleBuffsImageDirectory()
        {
            // Buff images resolve to the same directory as ability images.
            return mainPathsProvider.GetMainHostUrl() + "files/spells/";
        }
    }
}
