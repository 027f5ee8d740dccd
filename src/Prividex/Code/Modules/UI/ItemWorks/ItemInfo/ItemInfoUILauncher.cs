/*
 * Opens and closes the item info screen through the UI manager found via MainConvergence, and
 * registers itself with MainConvergence while it exists. Each launch first closes open item info
 * instances, then opens a new one and hands the context and earlier UI contexts to its inner part
 * in UI mode. Closing also removes item info UI factory instances.
 */
using System.Collections.Generic;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using Prividex.Code.Modules.MainConvergenceShortcut;
using Prividex.Code.Modules.UI.ItemWorks.ItemInfo.Abstractions;
using Prividex.Code.Modules.UI.Management.Abstractions;
using Prividex.Code.Modules.UI.UiContext.Abstractions;
using UnityEngine;

namespace Prividex.Code.Modules.UI.ItemWorks.ItemInfo {
    internal class ItemInfoUILauncher : MonoBehaviour, IItemInfoUI {
        private ItemInfoUIBindings bindings;

        private IUiManager uiManager;

        private void Awake() {
            MainConvergence.Register(this);
        }

        private void OnDestroy() {
            MainConvergence.Unregister(this);
        }

        /// <summary>
        /// Shortcut for a launch with no earlier UI contexts: wraps the model in a fresh context
        /// and passes an empty list.
        /// </summary>
        public void Launch(IItemModel itemModel) {
            Launch(new ItemInfoContext {
                ItemModel = itemModel
            }, new List<IAbstractUiContext>());
        }

        public void Launch(ItemInfoContext context, List<IAbstractUiContext> previousUiContexts) {
            uiManager = MainConvergence.Ask<IUiManager>();
            // Clears any item info instances already open before the new one is opened.
            uiManager.CloseUiInstancesByType(Uis.ItemInfo);
            bindings = uiManager.OpenArbitraryUi(Uis.ItemInfo)
                .GetComponent<ItemInfoUIBindings>();
            ItemInfoInner inner = bindings.Inner;
            inner.Run(context, previousUiContexts, ItemInfoModes.UI);
        }

        public void Close() {
            // Uses uiManager set by an earlier Launch, or asks for it when Close comes before any
            // Launch.
            if (uiManager == null) uiManager = MainConvergence.Ask<IUiManager>();
            uiManager.CloseUiInstancesByType(Uis.ItemInfo);
            uiManager.CloseUiInstancesByType(Uis.ItemInfoUiFactory);
        }
    }
}
