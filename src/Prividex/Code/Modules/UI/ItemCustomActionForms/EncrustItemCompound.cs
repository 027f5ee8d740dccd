/*
 * Opens the encrust form hidden, loads items matching a base and a stone slot, and fills the
 * dropdown as the other item forms do, also recording which item data each model came from.
 * Whenever the dropdown selection changes, the slot radios are rebuilt from the selected item's
 * encrustation data, with the first free slot turned on. Committing sends the chosen item id and
 * the active radio's slot.
 */
namespace Prividex.Code.Modules.UI.ItemCustomActionForms {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Common.Interfaces;
    using Prividex.Code.Modules.UI.Inventory.Abstractions;
    using Common.Abstractions.UI.ItemCustomActionForms;
    using Common.Abstractions.UI.ItemWorks;
    using Common.Abstractions.UI.ItemWorks.Item;
    using Common.Interfaces.UI.MessageDisplay;
    using Common.UI.Dropdowns.ItemAndText;
    using Common.Utils;
    using Management.Abstractions;
    using UnityEngine;
    using UnityEngine.UI;

    internal class EncrustItemCompound : AbstractFormCompound, IEncrustItem {
        /// <summary>
        /// Shared across calls: bindings and both maps belong to the most recent Show, and
        /// FillRadios reads them instead of captured locals.
        /// </summary>
        private EncrustItemBindings                                        bindings;
        private Dictionary<Toggle, IItemEncrustationData>                  toggleToData;
        /// <summary>
        /// Keyed by model reference, so FillRadios finds data for the selected model only if that
        /// model came from the latest load.
        /// </summary>
        private Dictionary<IItemModel, IFullItemData>                      itemModelToItemData;

        private void Start() {
            // Created once here and cleared on every refill rather than replaced.
            toggleToData = new Dictionary<Toggle, IItemEncrustationData>();

            XmlLoader = Convergence.Ask<Abstractions.XmlLoader.IXmlLoader>();
            Paths = Convergence.Ask<IMainHostNameProvider>();
            InventoryDataTransceiver = Convergence.Ask<IInventoryDataTransceiver>();
            MessageDisplay = Convergence.Ask<IMessageDisplay>();
            Localizations = Convergence.Ask<IRawLocalizationDataProvider>();
            UiManager = Convergence.Ask<IUiManager>();
        }

        public void Show(IItemActionData actionData, int baseSlotId, int stoneSlotId) {
            Instance = UiManager.OpenArbitraryUi(Uis.EncrustItem);
            var form = Instance;
            List<IFullItemData> itemDatas = null;

            bindings = Instance.GetComponent<EncrustItemBindings>();
            bindings.UiRoot.SetActive(false);
            // Each selection change rebuilds the radios for the newly selected item.
            bindings.ItemAndTextDropdown.OnValueChange += data => {
                ClearRadios();
                FillRadios();
            };
            // The form starts with no radios; only children carrying a Toggle are removed.
            ClearRadios();
            bindings.CommitButton.onClick.AddListener(() => {
                // Flags a commit that is made before the item list has loaded.
                UnityEngine.Debug.Assert(itemDatas != null, nameof(itemDatas) + " != null");

                var selectedItemModel = bindings.ItemAndTextDropdown.GetSelected().ItemModel;
                // Nothing is committed until a toggle is on; none is active when every slot has
                // a non-zero IncArtId.
                var activeToggle      = bindings.ToggleGroup.ActiveToggles().FirstOrDefault();
                if(activeToggle == null) { return; }
                var selectedToggle    = toggleToData[activeToggle];

                // With item Id 42 and slot 3, this appends "&param[item_id]=42&param[slot_id]=3"
                // to the host plus the link.
                Commit($"{Paths.GetMainHostUrl()}{actionData.Link}&param[item_id]={selectedItemModel.Id}&param[slot_id]={selectedToggle.Slot}");
            });

            InventoryDataTransceiver.LoadItemsForEncrustation(
                baseSlotId, stoneSlotId,
                OnCompleteSupplementaryDataRequest,
                OnSupplementaryDataTransceivingError);


            void OnCompleteSupplementaryDataRequest(IInventoryFullDataRoot supplementaryData) {
                if(Instance == null || Instance != form || !UiManager.IsUiInstanceOpen(Instance)) { return; }

                itemDatas = supplementaryData.GetItemDatas();
                if(!itemDatas.Any()) {
                    MessageDisplay.ShowMessage(Localizations.GetLocalizedString("formManager.paste_not_geme_text"));
                    UiManager.CloseUiInstance(Instance);

                    return;
                }

                // Rebuilt on each load, so the map holds only the models created for this dropdown
                // list.
                itemModelToItemData = new Dictionary<IItemModel, IFullItemData>();
                var dropdownItemsData = new List<ItemAndTextDropdownItemData>();

                foreach(var itemData in itemDatas) {
                    var itemModel = Convergence.Ask<IItemModelsFactory>().ProduceEmptyModel().PopulateFromFullData(itemData);

                    dropdownItemsData.Add(new ItemAndTextDropdownItemData {
                        ItemModel = itemModel,
                        Text      = HtmlToTextMeshProTagsConverter.Convert(itemModel.Title)
                    });

                    itemModelToItemData.Add(itemModel, itemData);
                }

                bindings.ItemAndTextDropdown.DataProvider.SetItemsData(dropdownItemsData);
                bindings.ItemAndTextDropdown.SetSelected(dropdownItemsData.First());
                bindings.UiRoot.SetActive(true);
            }

            void OnSupplementaryDataTransceivingError(string error) {
                Convergence.Ask<IMessageDisplay>().ShowMessage(error);
                Debug.LogError(error);
                CloseFormIfCurrent(form);
            }
        }

        private void FillRadios() {
            // Drops stale entries from the previous item; the old toggles themselves are removed
            // by ClearRadios, which the change handler calls first.
            toggleToData.Clear();

            // Throws KeyNotFoundException if the selected model was not recorded by the latest
            // load.
            var itemData = itemModelToItemData[bindings.ItemAndTextDropdown.GetSelected().ItemModel];
            var radioDataRoots = itemData.GetEncrustationDatas();
            var radioMarked = false;

            foreach(var data in radioDataRoots) {
                var toggle = UnityEngine.Object.Instantiate(bindings.TogglePrefab, bindings.TogglesContainer.transform);
                toggle.group = bindings.ToggleGroup;
                toggle.GetComponent<Common.UI.ToggleBindings>().Label.text = data.Text;

                toggleToData.Add(toggle, data);

                // Only the first slot with IncArtId 0 is turned on: for IncArtIds 5, 0, 0 the
                // second toggle is on and the third stays off.
                if(radioMarked || data.IncArtId != 0) { continue; }

                toggle.isOn = true;
                radioMarked = true;
            }
        }

        private void ClearRadios() {
            // Enumerating a Transform yields its children as object, hence the casts. Children
            // without a Toggle are kept. Unity's Destroy takes effect at the end of the frame, so
            // removed toggles still exist until then.
            foreach(var toDelete in bindings.TogglesContainer.transform) {
                if(((Transform)toDelete).GetComponent<Toggle>() == null) { continue; }

                Destroy(((Transform)toDelete).gameObject);
            }
        }
    }
}
