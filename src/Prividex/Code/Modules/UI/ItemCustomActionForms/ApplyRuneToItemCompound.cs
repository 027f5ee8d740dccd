/*
 * Shows the form for applying a rune to an item: it opens the form hidden, asks the inventory
 * service for items that can take the rune, fills a dropdown with them and then reveals the form.
 * The commit button sends the chosen item's id through the base Commit, which handles the reply
 * and closes the form. Start must have run before Show, since Show uses the services it resolves.
 */
using System.Linq;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Abstractions.UI.ItemCustomActionForms;
using Prividex.Code.Modules.UI.Inventory.Abstractions;
using Prividex.Code.Common.Abstractions.UI.ItemWorks;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using Prividex.Code.Common.Interfaces.UI.MessageDisplay;
using Prividex.Code.Common.UI.Dropdowns.ItemAndText;
using Prividex.Code.Common.Utils;
using Prividex.Code.Modules.UI.Management.Abstractions;
using UnityEngine;

namespace Prividex.Code.Modules.UI.ItemCustomActionForms
{
    internal class ApplyRuneToItemCompound: AbstractFormCompound, IApplyRuneToItem
    {
        /// <summary>
        /// Resolves the services into the base class fields; the base Commit and CloseFormIfCurrent
        /// rely on XmlLoader and UiManager being set here.
        /// </summary>
        private void Start()
        {
            XmlLoader = Convergence.Ask<Abstractions.XmlLoader.IXmlLoader>();
            Paths = Convergence.Ask<IMainHostNameProvider>();
            InventoryDataTransceiver = Convergence.Ask<IInventoryDataTransceiver>();
            MessageDisplay = Convergence.Ask<IMessageDisplay>();
            Localizations = Convergence.Ask<IRawLocalizationDataProvider>();
            UiManager = Convergence.Ask<IUiManager>();
        }

        public void Show(IItemActionData actionData, int baseSlotId)
        {
            Instance = UiManager.OpenArbitraryUi(Uis.ApplyRuneToItem);
            // Keeps this call's form so the load callbacks can tell whether a later Show replaced
            // Instance.
            var form = Instance;
            var bindings = Instance.GetComponent<ApplyRuneToItemBindings>();
            // Hidden until the item list arrives, so nothing can be chosen or committed before the
            // dropdown is filled.
            bindings.UiRoot.SetActive(false);
            bindings.CommitButton.onClick.AddListener(() =>
            {
                var selectedDropdownItem = bindings.ItemAndTextDropdown.GetSelected();
                // Builds host plus action link plus the item parameter; for a link ending in
                // "?id=5" and item 42 the request ends in "?id=5&param[item_id]=42".
                Commit(Paths.GetMainHostUrl() + actionData.Link + "&param[item_id]=" + selectedDropdownItem.ItemModel.Id);
            });
            InventoryDataTransceiver.LoadItemsForRuneApplication(baseSlotId,
                (IInventoryFullDataRoot supplementaryData) =>
                {
                    // Drops the result if the form was closed or replaced while the items were
                    // loading.
                    if (Instance == null || Instance != form || !UiManager.IsUiInstanceOpen(Instance))
                    {
                        return;
                    }
                    var itemDatas = supplementaryData.GetItemDatas();
                    // With no eligible items the user gets the localized notice and the form
                    // closes without ever being shown.
                    if (!itemDatas.Any())
                    {
                        MessageDisplay.ShowMessage(Localizations.GetLocalizedString("formManager.enchant_not_rune_text"));
                        UiManager.CloseUiInstance(Instance);
                        return;
                    }

                    var ddItems = new System.Collections.Generic.List<ItemAndTextDropdownItemData>();
                    foreach (var itemFullData in itemDatas)
                    {
                        var itemModel = Convergence.Ask<IItemModelsFactory>().ProduceEmptyModel().PopulateFromFullData(itemFullData);
                        ddItems.Add(new ItemAndTextDropdownItemData {
                            ItemModel = itemModel, 
                            Text = HtmlToTextMeshProTagsConverter.Convert(itemModel.Title)
                        });
                    }
                
                    bindings.ItemAndTextDropdown.DataProvider.SetItemsData(ddItems);
                    // The empty case returned above, so First() has an element and the first item
                    // is preselected.
                    bindings.ItemAndTextDropdown.SetSelected(ddItems.First());

                    bindings.UiRoot.SetActive(true);
                }, (string error) =>
                {
                    // On a load error the hidden form is closed, since UiRoot is never activated.
                    Convergence.Ask<Common.Interfaces.UI.MessageDisplay.IMessageDisplay>().ShowMessage(error);
                    Debug.LogError(error);
                    CloseFormIfCurrent(form);
                });
        }
    }
}
