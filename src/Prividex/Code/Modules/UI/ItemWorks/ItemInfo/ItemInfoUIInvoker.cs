/*
 * Opens the item info UI for the item model supplied by a component on a serialized GameObject,
 * skipping models that are null or lack a full data set.
 */
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using Prividex.Code.Modules.MainConvergenceShortcut;
using Prividex.Code.Modules.UI.ItemWorks.ItemInfo.Abstractions;
using UnityEngine;

namespace Prividex.Code.Modules.UI.ItemWorks.ItemInfo {
    internal class ItemInfoUIInvoker : MonoBehaviour {
        [SerializeField]
        private GameObject itemModelProviderGameObject;

        private IItemModelProvider itemModelProvider;

        protected void Start() {
            // ShowInfo depends on this lookup, so it must not be called before Start has run.
            itemModelProvider = itemModelProviderGameObject.GetComponent<IItemModelProvider>();
        }

        public void ShowInfo() {
            IItemModel itemModel = itemModelProvider.GetItemModel();
            if (itemModel != null && itemModel.IsFullDataSet) {
                MainConvergence.Ask<IItemInfoUI>().Launch(itemModel);
            }
        }
    }
}
