/*
 * Opens and closes the shared item hint for the item on this object and asks MainConvergence for
 * the hint manager on each call. With a pointer, hover enter shows the hint and exit hides it; in
 * touch mode no hover listeners are added. The hint is also hidden when any UI opens or closes,
 * when the application loses focus and when it is paused.
 */
using Prividex.Code.Common;
using Prividex.Code.Common.Abstractions.UI.Hints;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using Prividex.Code.Common.MyInput;
using Prividex.Code.Modules.MainConvergenceShortcut;
using Prividex.Code.Modules.UI.Management.Abstractions;
using UnityEngine;

namespace Prividex.Code.Modules.UI.ItemWorks.ItemInfo
{
    internal class ItemInfoHintInvoker : MonoBehaviour
    {
        [SerializeField]
        private PointerEventsDispatcher pointerEventsDispatcher;
        [SerializeField]
        private GameObject itemModelProviderGameObject;

        protected void Start()
        {
            if (!ApplicationConfig.IsTouchMode)
            {
                pointerEventsDispatcher.OnEnter.AddListener(ShowInfo);
                pointerEventsDispatcher.OnExit.AddListener(HideInfo);
            }
            // The hint hides both when a UI opens and when one closes, and the event argument is
            // ignored.
            MainConvergence.Ask<IUiManager>().OnUiOpen += _ => HideInfo();
            MainConvergence.Ask<IUiManager>().OnUiClose += _ => HideInfo();
        }

        private void ShowInfo()
        {
            IItemModelProvider itemModelProvider = itemModelProviderGameObject.GetComponent<IItemModelProvider>();
            IItemHintManager itemHintManager = MainConvergence.Ask<IItemHintManager>();
            IItemModel itemModel = itemModelProvider.GetItemModel();
            // The property pattern also rejects a null model, so a hint is shown only for a
            // non-null model with a full data set.
            if (itemModel is { IsFullDataSet: true })
            {
                itemHintManager.ShowHint(itemModel);
            }
        }

        private void HideInfo()
        {
            IItemHintManager itemHintManager = MainConvergence.Ask<IItemHintManager>();
            itemHintManager.CloseHint();
        }

        private void OnApplicationFocus(bool hasFocus)
        {
            if (!hasFocus)
            {
                HideInfo();
            }
        }

        private void OnApplicationPause(bool pauseStatus)
        {
            if (pauseStatus)
            {
                HideInfo();
            }
        }
    }
}
