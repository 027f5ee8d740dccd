/*
 * Turns an item model into a displayed hint. It takes a shallow clone of the model, starts remote
 * loads for any socket or rune images that are not yet present, and passes the clone to the
 * ItemHintView on the same object. Dependencies are looked up through Convergence in Start, so
 * ShowHint and CloseHint must not run before Start. Loaded textures reach the view later: the load
 * callbacks assign them onto the socket and rune models after the hint is already showing.
 */
using com.rensavik.Unity.Converged;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.UI;
using Prividex.Code.Common.Interfaces.UI.Hints;
using Prividex.Code.Common.Interfaces.UI.ItemWorks;
using Prividex.Code.Common.Interfaces.UI.ItemWorks.Item;
using UnityEngine;

namespace Prividex.Code.Modules.UI.ItemWorks.ItemHints
{
    /// <summary>
    /// RequireComponent makes Unity add an ItemHintView whenever this component is added, so the
    /// GetComponent call in Start finds one.
    /// </summary>
    [RequireComponent(typeof(ItemHintView))]
    internal class ItemHintController : ConvergedMonoBehaviour, IItemHintManager
    {
        private ItemHintView view;
        private ITextureProvider textureProvider;
        private IItemPathsProvider paths;

        private void Start()
        {
            view = GetComponent<ItemHintView>();
            // The view gets its tweener and localization provider from here instead of resolving
            // them itself.
            view.Tweener = Convergence.Ask<ITweener>();
            view.Localization = Convergence.Ask<IRawLocalizationDataProvider>();
            textureProvider = Convergence.Ask<ITextureProvider>();
            paths = Convergence.Ask<IItemPathsProvider>();
        }

        public void ShowHint(IItemModel model)
        {
            // Reassigns model to the result of CloneCurrentShallow before changing IsGhost, so the
            // IsGhost change lands on that result rather than directly on the object the caller
            // passed in.
            model = model.CloneCurrentShallow();
            model.IsGhost = false;
            // A load starts only when a texture is still null and its image name is not blank, so
            // a socket that already has a texture is not requested again. Each callback captures
            // its own socketModel from the loop, so every texture goes to the socket that asked
            // for it.
            foreach (var socketModel in model.Sockets)
            {
                if (socketModel.BackTexture == null && !string.IsNullOrWhiteSpace(socketModel.BackImageName))
                {
                    textureProvider.GetRemoteTextureAsync(paths.GetPathToBackgroundsDirectory() + socketModel.BackImageName, texture2D => socketModel.BackTexture = texture2D, true);
                }
                if (socketModel.FrontTexture == null && !string.IsNullOrWhiteSpace(socketModel.FrontImageName))
                {
                    textureProvider.GetRemoteTextureAsync(paths.GetPathToImagesDirectory() + socketModel.FrontImageName, texture2D => socketModel.FrontTexture = texture2D, true);
                }
            }
            // The rune is optional; when it is null, only the sockets are checked.
            IItemRuneModel runeModel = model.Rune;
            if (runeModel != null)
            {
                if (runeModel.FrontTexture == null && !string.IsNullOrWhiteSpace(runeModel.FrontImageName))
                {
                    textureProvider.GetRemoteTextureAsync(paths.GetPathToImagesDirectory() + runeModel.FrontImageName, texture2D => runeModel.FrontTexture = texture2D, true);
                }
                if (runeModel.BackTexture == null && !string.IsNullOrWhiteSpace(runeModel.BackImageName))
                {
                    textureProvider.GetRemoteTextureAsync(paths.GetPathToBackgroundsDirectory() + runeModel.BackImageName, texture2D => runeModel.BackTexture = texture2D, true);
                }
            }
            // The model is passed before any texture arrives. The rune and socket views subscribe
            // to texture-change events, so images appear once their loads complete.
            view.SetModel(model);
        }

        public void CloseHint()
        {
            // Null tells the view to hide the hint. This controller keeps no state of its own
            // about what is being shown.
            view.SetModel(null);
        }
    }
}
