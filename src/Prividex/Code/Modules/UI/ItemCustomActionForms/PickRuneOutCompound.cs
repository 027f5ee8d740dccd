/*
 * Shows a form for removing a rune from an item. It opens the PickRuneOut UI, loads eligible
 * items, and fills one dropdown whose selection drives a display of that item's rune name and rune
 * item. Models built from the loaded data are kept in itemModelToItemData, so the rune item can be
 * rebuilt from the selected item's full data. The commit button sends a URL carrying only the
 * selected item's id, built at click time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Prividex.Code.Abstractions.XmlLoader;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Modules.UI.Inventory.Abstractions;
using Prividex.Code.Common.Abstractions.UI.ItemCustomActionForms;
using Prividex.Code.Common.Abstractions.UI.ItemWorks;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using Prividex.Code.Common.Interfaces.UI.MessageDisplay;
using Prividex.Code.Common.UI.Dropdowns.ItemAndText;
using Prividex.Code.Common.Utils;
using Prividex.Code.Modules.UI.Management.Abstractions;
using UnityEngine;

namespace Prividex.Code.Modules.UI.ItemCustomActionForms
{
    internal class PickRuneOutCompound : AbstractFormCompound, IPickRuneOut
    {
        /// <summary>
        /// Keys are the model objects placed in the dropdown rows; DisplaySubRunes looks up the
        /// selected row's model here to reach its RuneData.
        /// </summary>
        [NotNull]
	    private Dictionary<IItemModel, IFullItemData> itemModelToItemData;

        /// <summary>
        /// Must run before Show, which depends on every service resolved here.
        /// </summary>
        private void Start()
        {
            XmlLoader = Convergence.Ask<IXmlLoader>();
            Paths = Convergence.Ask<IMainHostNameProvider>();
            InventoryDataTransceiver = Convergence.Ask<IInventoryDataTransceiver>();
            MessageDisplay = Convergence.Ask<IMessageDisplay>();
            Localizations = Convergence.Ask<IRawLocalizationDataProvider>();
            UiManager = Convergence.Ask<IUiManager>();
        }

        public void Show([NotNull] IItemActionData actionData)
        {
            Instance = UiManager.OpenArbitraryUi(Uis.PickRuneOut);
            // Kept so the callbacks can detect that a later Show replaced Instance.
            var form = Instance;
            PickRuneOutBindings bindings = Instance.GetComponent<PickRuneOutBindings>();
            bindings.UiRoot.SetActive(false);
            bindings.ItemAndTextDropdown.OnValueChange += _ => DisplaySubRunes();
            // For host H, link L and item id 42, the request URL is HL&param[item_id]=42.
            bindings.CommitButton.onClick.AddListener(() => Commit($"{Paths.GetMainHostUrl()}{actionData.Link}&param[item_id]=" +
                                                              bindings.ItemAndTextDropdown.GetSelected().ItemModel.Id
                                                              .ToString()));
            
            InventoryDataTransceiver.LoadItemsForPickingRuneOut(data =>
            {
                // Ignores a response that arrives after the form was closed or superseded.
                if (Instance == null || Instance != form || !UiManager.IsUiInstanceOpen(Instance))
                {
                    return;
                }

                List<IFullItemData> itemDatas = data.GetItemDatas();
                // An empty result closes the form and shows a localized notice instead.
                if (!itemDatas.Any())
                {
                    MessageDisplay.ShowMessage(Localizations.GetLocalizedString("formManager.remove_not_rune_text"));
                    UiManager.CloseUiInstance(Instance);

                    return;
                }

                itemModelToItemData = new Dictionary<IItemModel, IFullItemData>();
                List<ItemAndTextDropdownItemData> dropdownDatas = new List<ItemAndTextDropdownItemData>();
                foreach (IFullItemData itemFullData in itemDatas)
                {
                    IItemModel itemModel = Convergence.Ask<IItemModelsFactory>().ProduceEmptyModel()
                        .PopulateFromFullData(itemFullData);

                    dropdownDatas.Add(new ItemAndTextDropdownItemData
                    {
                        ItemModel = itemModel,
                        Text = HtmlToTextMeshProTagsConverter.Convert(itemModel.Title)
                    });
                    itemModelToItemData.Add(itemModel, itemFullData);
                }

                bindings.ItemAndTextDropdown.DataProvider.SetItemsData(dropdownDatas);
                bindings.ItemAndTextDropdown.SetSelected(dropdownDatas.First());
                // The root is revealed only now, after the dropdown has rows and a selection.
                bindings.UiRoot.SetActive(true);

                // Called directly so the rune display reflects the first item when the form
                // appears.
                DisplaySubRunes();
            }, error =>
            {
                Convergence.Ask<IMessageDisplay>().ShowMessage(error);
                Debug.LogError(error);

                CloseFormIfCurrent(form);
            });

            void DisplaySubRunes()
            {
                ItemAndTextDropdownItemData selected = bindings.ItemAndTextDropdown.GetSelected();
                // The label comes from the selected model's Rune, while the rune item shown below
                // is built from the stored full data's RuneData.
                IItemRuneModel runeModel = selected.ItemModel.Rune;
                bindings.RuneName.text = runeModel.LabelText;
                IItemModel itemModel = Convergence.Ask<IItemModelsFactory>().ProduceEmptyModel();
                itemModel.PopulateFromRuneData(itemModelToItemData[selected.ItemModel].RuneData);
                bindings.Item.Model = itemModel;
            }
        }
    }
}
