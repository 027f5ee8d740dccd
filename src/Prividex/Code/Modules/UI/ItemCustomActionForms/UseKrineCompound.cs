/*
 * Opens the krine usage form for one krine item, lists candidate inventory items loaded
 * asynchronously, and sends a commit request for the item the player toggles. Start resolves every
 * service through Convergence, so Show depends on Start having already run. Show opens the UI
 * hidden and wires the commit button before asking the inventory transceiver for candidates. The
 * success callback reveals the form and fills it with pooled items, while the error callback
 * reports the error and closes the form.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Prividex.Code.Abstractions.XmlLoader;

using Prividex.Code.Common.Interfaces;
using Prividex.Code.Modules.UI.Inventory.Abstractions;
using Prividex.Code.Common.Abstractions.UI.ItemCustomActionForms;
using Prividex.Code.Common.Abstractions.UI.ItemWorks;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using Prividex.Code.Common.Interfaces.UI.MessageDisplay;
using Prividex.Code.Modules.UI.Management.Abstractions;

using UnityEngine;
using UnityEngine.UI;

namespace Prividex.Code.Modules.UI.ItemCustomActionForms
{
    internal class UseKrineCompound : AbstractFormCompound, IUseKrine
    {
        private IItemsFactory itemsFactory;
        private IItemModelsFactory itemModelsFactory;


        private void Start()
        {
            XmlLoader = Convergence.Ask<IXmlLoader>();
            Paths = Convergence.Ask<IMainHostNameProvider>();
            InventoryDataTransceiver = Convergence.Ask<IInventoryDataTransceiver>();
            MessageDisplay = Convergence.Ask<IMessageDisplay>();
            Localizations = Convergence.Ask<IRawLocalizationDataProvider>();
            UiManager = Convergence.Ask<IUiManager>();

            itemsFactory = Convergence.Ask<IItemsFactory>();
            itemModelsFactory = Convergence.Ask<IItemModelsFactory>();
        }


        public void Show(IItemActionData actionData, IItemModel krineItemModel)
        {
            // The opened instance is captured in form so the asynchronous callbacks can tell
            // whether a later Show call has replaced Instance.
            Instance = UiManager.OpenArbitraryUi(Uis.UseKrine);
            var form = Instance;
            UseKrineBindings bindings = Instance.GetComponent<UseKrineBindings>();
            // The form stays hidden until the candidate list arrives, so the player never sees an
            // empty form.
            bindings.UiRoot.SetActive(false);
            bindings.LeftItem.Model = krineItemModel;
            bindings.CommitButton.onClick.AddListener(() =>
            {
                // First throws if no toggle is active; the EnsureValidState call after the list is
                // built is what switches a toggle on.
                IItem activeItem = bindings.ToggleGroup.ActiveToggles().First().GetComponentInParent<IItem>();

                // Count is always 1. With Link "?a=use", krine articule 5, and a chosen item with
                // articule 7 and id 42, the URL is the host followed by
                // "?a=use&art_id=5&item_link=7&item_link_id=42&count=1".
                Commit(Paths.GetMainHostUrl() + actionData.Link + "&art_id=" + krineItemModel.ArticuleId + "&item_link=" + activeItem.Model.ArticuleId +
                    "&item_link_id=" + activeItem.Model.Id + "&count=" + 1, null);
            });

            InventoryDataTransceiver.LoadItemsForKrineUsage(krineItemModel.LinkTypeId, actionData.UnpackId, supplementaryData =>
            {
                // The form may have been closed or reopened while loading, so the result is
                // dropped unless this exact form is still open.
                if (Instance == null || Instance != form || !UiManager.IsUiInstanceOpen(Instance))
                {
                    return;
                }

                List<IFullItemData> inventoryItems = supplementaryData.GetItemDatas();

                // With no usable items, the player gets a localized message and the form closes
                // instead of being shown empty.
                if (!inventoryItems.Any())
                {
                    MessageDisplay.ShowMessage(Localizations.GetLocalizedString("formManager.not_item_for_action"));
                    UiManager.CloseUiInstance(Instance);
                    return;
                }

                bindings.UiRoot.SetActive(true);

                foreach (IFullItemData itemData in inventoryItems)
                {
                    IItemModel itemModel = itemModelsFactory.ProduceEmptyModel();
                    itemModel.PopulateFromFullData(itemData);
                    // Each item comes from a pool and is parented under the right container;
                    // joining the shared toggle group makes the choices mutually exclusive.
                    IItem item = itemsFactory.ProduceRegularItemFromPool(bindings.RightItemsContainer.transform);
                    item.Model = itemModel;
                    item.Toggling.ToggleGroup = bindings.ToggleGroup;
                }

                bindings.ToggleGroup.EnsureValidState();

                StartCoroutine(FixControlsLayout());

                IEnumerator FixControlsLayout()
                {
                    // Waiting one frame lets Unity compute the layout, so the measured rect
                    // reflects the final size.
                    yield return null;

                    Rect rect = bindings.ControlsLayout.GetComponent<RectTransform>().rect;

                    // The measured size is frozen into a LayoutElement, and ControlsLayout is
                    // disabled so it no longer changes that size.
                    LayoutElement layoutElement = bindings.ControlsLayout.gameObject.AddComponent<LayoutElement>();
                    layoutElement.preferredWidth = rect.width;
                    layoutElement.preferredHeight = rect.height;

                    bindings.ControlsLayout.enabled = false;
                }
            }, error =>
            {
                Convergence.Ask<IMessageDisplay>().ShowMessage(error);
                Debug.LogError(error);

                // The captured form, not the current Instance, is passed so the close applies to
                // the form this request belongs to.
                CloseFormIfCurrent(form);
            });
        }
    }
}
