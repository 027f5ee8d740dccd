using Prividex.Code.Common.Abstractions;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using Prividex.Code.Modules.MainConvergenceShortcut;
using UnityEngine;

namespace Prividex.Code.Modules.UI.ItemWorks.Item
{
    /// <summary>
    /// The scripts an item's main actions post to: action.php (dress, undress, drop, by acode) and
    /// the presents script for dropping a gift. Both start with the main host URL.
    /// </summary>
    class ItemMainActionsPathsProvider : MonoBehaviour, IItemMainActionsPathsProvider
    {
        private void Awake()
        {
            MainConvergence.Register(this);
        }

        private void OnDestroy()
        {
            MainConvergence.Unregister(this);
        }

        public string GetPathToActionFile() => MainConvergence.Ask<IMainHostNameProvider>().GetMainHostUrl() + "action.php";

        public string GetPathToDropGift() => MainConvergence.Ask<IMainHostNameProvider>().GetMainHostUrl() + "xml/decors.php?mode=drop";
    }
}
