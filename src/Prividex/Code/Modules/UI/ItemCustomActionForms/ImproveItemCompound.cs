/*
 * Opens the improve-item form for a given item and action. It requests candidate items by the
 * action code and the item's ArticuleId, and keeps the form hidden until the list arrives. Loaded
 * candidates fill a dropdown with the first one selected. Commit sends the action link with the
 * chosen candidate's id appended as param[item_id]. An empty list or an error shows a message and
 * closes the form, and results for a replaced or closed form are ignored.
 */
namespace Prividex.Code.Modules.UI.ItemCustomActionForms
{
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine.Events;
    using UnityEngine;
    using Common.Interfaces;
    using Common.Abstractions.UI.ItemCustomActionForms;
    using Common.Abstractions.UI.ItemWorks;
    using Common.Abstractions.UI.ItemWorks.Item;
    using Common.Interfaces.UI.MessageDisplay;
    using Common.UI.Dropdowns.ItemAndText;
    using Common.Utils;
    using Management.Abstractions;

    internal class ImproveItemCompound : AbstractFormCompound, IImproveItem
    {
        /// <summary>
        /// Resolves the base-class services Show depends on, so it must run before Show is called.
        /// </summary>
        private void Start()
        {
            XmlLoader = Convergence.Ask<Abstractions.XmlLoader.IXmlLoader>();
            Paths = Convergence.Ask<IMainHostNameProvider>();
            InventoryDataTransceiver = Convergence.Ask<Inventory.Abstractions.IInventoryDataTransceiver>();
            MessageDisplay = Convergence.Ask<IMessageDisplay>();
            Localizations = Convergence.Ask<IRawLocalizationDataProvider>();
            UiManager = Convergence.Ask<IUiManager>();
        }

        public void Show(IItemActionData actionData, IItemModel itemModel)
        {
            Instance = UiManager.OpenArbitraryUi(Management.Abstractions.Uis.ImproveItem);
            // Kept so the callbacks can compare it with Instance and detect a newer open.
            var form = Instance;
            ImproveItemBindings bindings = Instance.GetComponent<ImproveItemBindings>();

            // Shown again only after the dropdown has been filled, so the user never sees an empty
            // selector.
            bindings.UiRoot.SetActive(false);
            
            bindings.CommitButton.onClick.AddListener(
                () =>
                {
                    ItemAndTextDropdownItemData selectedData = bindings.ItemAndTextDropdown.GetSelected();
                    // The id is appended with "&", so actionData.Link must already carry a query
                    // string; no separate parameters are sent.
                    Commit(Paths.GetMainHostUrl() + actionData.Link + "&param[item_id]=" +
                           selectedData.ItemModel.Id, null);
                });

            // Only candidates matching both the action code and the item's ArticuleId are
            // requested.
            InventoryDataTransceiver
                .LoadItemsForImproving(actionData.Acode,
                    itemModel.ArticuleId,
                    supplementaryData =>
                    {
                        // Ignores results for a form that has been closed, replaced or cleared
                        // while the request was pending.
                        if (Instance == null || Instance != form || !UiManager.IsUiInstanceOpen(Instance))
                        {
                            return;
                        }

                        List<IFullItemData>
                            itemDatas = supplementaryData.GetItemDatas();
            
                        // With no candidates, the user gets a localized message and the form is
                        // closed rather than shown empty.
                        if (!itemDatas.Any())
                        {
                            MessageDisplay.ShowMessage(Localizations.GetLocalizedString("formManager.itemimpr_not_item"));
                            UiManager.CloseUiInstance(Instance);

                            return;
                        }
            
                        List<ItemAndTextDropdownItemData> data = new();
            
                        // The candidates keep the order they were received in; unlike the gift
                        // list, they are not sorted.
                        foreach (IFullItemData itemData in itemDatas)
                        {
                            IItemModel candidateModel = Convergence.Ask<IItemModelsFactory>().ProduceEmptyModel()
                                .PopulateFromFullData(itemData);
                            data.Add(new ItemAndTextDropdownItemData { ItemModel = candidateModel, Text = HtmlToTextMeshProTagsConverter.Convert(candidateModel.Title) });
                        }
            
                        bindings.ItemAndTextDropdown.DataProvider.SetItemsData(data);
                        // Safe because the empty case already returned; the first received
                        // candidate is the default.
                        bindings.ItemAndTextDropdown.SetSelected(data.First());

                        bindings.UiRoot.SetActive(true);
                    },
                    error =>
                    {
                        Convergence.Ask<IMessageDisplay>().ShowMessage(error);
                        Debug.LogError(error);

                        // Closes only the form this request opened, leaving any newer instance
                        // alone.
                        CloseFormIfCurrent(form);
                    });
        }
    }
}
