/*
 * Shows a pet's paperdoll panel: level, name, avatar, food and energy bars, six equipment slots,
 * and tabbed lists of info rows, abilities and food items. Start resolves services, registers two
 * row prefabs in the shared pool and asks PetPaperdollDataProvider for the pet data, whose
 * callback builds the whole view through UpdateView. OnDisable returns every produced item and row
 * to its pool and collapses the content, so each re-enable reloads and rebuilds from empty. Equip
 * and unequip events for the pet slot group change the slot objects directly and then reload data
 * to refresh only the info list, while a successful custom action reloads data to refresh bars,
 * food and info.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using com.rensavik.Unity.Converged;
using UnityEngine;
using UnityEngine.UI;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Abstractions.UI.Hints;
using Prividex.Code.Modules.UI.Inventory.Abstractions;
using Prividex.Code.Common.Abstractions.UI.InventoryAndPaperdoll;
using Prividex.Code.Common.Abstractions.UI.ItemWorks;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using Prividex.Code.Common.Data.Item;
using Prividex.Code.Common.Interfaces.UI.MessageDisplay;
using Prividex.Code.Common.Interfaces.PlayerData;
using com.rensavik.Unity.Pool.Abstractions;
using EnumsAndConstants = Prividex.Code.Common.EnumsAndConstants;
using TMPro;
using UnityEngine.EventSystems;

namespace ZenbeRix.Pet.Scripts
{
    public class PetPaperdollCompound : ConvergedMonoBehaviour,
        IItemEquipResponder, IItemUnequipResponder, IItemCustomActionSuccessResponder
    {
        private IRawLocalizationDataProvider localization;
        private IPool pool;
        private IItemsFactory itemsFactory;
        private IInventoryAndPaperdollActionsController inventoryAndPaperdollActionsController;
        private PetPaperdollDataProvider dataProvider;
        private PetPaperdollBindings bindings;
        
        private PetXmlStructures.PetData petData;
        /// <summary>
        /// Equipped item objects keyed by slot number (100 to 105); the equip and unequip handlers
        /// use it to find what sits in a slot, and OnDisable returns and removes every entry.
        /// </summary>
        private Dictionary<int, IItem> dressedItems = new Dictionary<int, IItem>();
        /// <summary>
        /// Pooled info rows in display order; their count decides the background alternation of
        /// each new row.
        /// </summary>
        private List<GameObject> infoGo = new List<GameObject>();
        private List<GameObject> spellGo = new List<GameObject>();
        /// <summary>
        /// Holds produced food items, which go back through the items factory rather than the
        /// GameObject pool.
        /// </summary>
        private List<IItem> foodGo = new List<IItem>();
        
        /// <summary>
        /// Width in UI units of a full progress bar; SetProgressBar scales it by the fill fraction.
        /// </summary>
        private readonly int progressBarMaxWidth = 116;
        /// <summary>
        /// Keys under which the row prefabs from the bindings are registered in the shared pool.
        /// </summary>
        private const string infoGoPrefab = "infoGoPrefab";
        private const string spellGoPrefab = "spellGoPrefab";
        /// <summary>
        /// Lets OnEnable skip the first activation: Unity calls OnEnable before Start, when
        /// dataProvider is not yet set, so Start makes the first load itself.
        /// </summary>
        private bool wasStarted = false;
        /// <summary>
        /// Ensures the info button gets its EventTrigger only once; it survives disable and
        /// re-enable, while UpdateView runs on every load.
        /// </summary>
        private EventTrigger infoTrigger;

        #region Unity callbacks

        private void Start()
        {
            localization = Convergence.Ask<IRawLocalizationDataProvider>();
            itemsFactory = Convergence.Ask<IItemsFactory>();
            inventoryAndPaperdollActionsController = Convergence.Ask<IInventoryAndPaperdollActionsController>();
            pool = Convergence.Ask<IPool>();
            dataProvider = GetComponent<PetPaperdollDataProvider>();
            bindings = GetComponent<PetPaperdollBindings>();
            // The pool is shared, so registration is guarded in case another instance already
            // registered these keys.
            if (!pool.IsPrefabTypeRegistered(infoGoPrefab)) pool.RegisterPrefabType(infoGoPrefab, bindings.InfoListItem);
            if (!pool.IsPrefabTypeRegistered(spellGoPrefab)) pool.RegisterPrefabType(spellGoPrefab, bindings.AbilitiesListItem);
            
            dataProvider.LoadPetData(OnPetDataLoaded);
            wasStarted = true;
        }

        private void OnEnable()
        {
            if (wasStarted) dataProvider.LoadPetData(OnPetDataLoaded);
        }

        private void OnDisable()
        {
            // Keys are gathered first and removed afterwards because a Dictionary cannot be
            // modified while it is being enumerated.
            var dressedKeys = new List<int>();
            foreach (var kv in dressedItems)
            {
                itemsFactory.ReturnItemToPool(kv.Value);
                dressedKeys.Add(kv.Key);
            }
            foreach (var key in dressedKeys)
                dressedItems.Remove(key);

            infoGo.ForEach(go => pool.CollectGameObjectToPool(go));
            infoGo.Clear();
            spellGo.ForEach(go => pool.CollectGameObjectToPool(go));
            spellGo.Clear();
            foodGo.ForEach(go => itemsFactory.ReturnItemToPool(go));
            foodGo.Clear();
            // Zero horizontal scale hides the content without destroying it; OnPetDataLoaded
            // restores scale 1 after the fresh data is drawn, so nothing is visible during the
            // reload.
            bindings.Content.GetComponent<RectTransform>().localScale = new Vector3(0f, 1f, 1f);
        }

        #endregion

        private void OnPetDataLoaded(PetXmlStructures.PetData data)
        {
            // Unity's overloaded == reports a destroyed component as null, so a response that
            // arrives after this object was destroyed is dropped before it touches the bindings.
            if (this == null) return;
            petData = data;
            UpdateView();
            bindings.Content.GetComponent<RectTransform>().localScale = new Vector3(1f, 1f, 1f);
        }

        /// <summary>
        /// Builds the whole view from petData. The first call adds an EventTrigger to the info
        /// button, and its listener opens the info for the current petData.
        /// </summary>
        private void UpdateView()
        {
            bindings.LeveLabel.text = petData.Level.ToString();
            bindings.NameLabel.text = petData.Name;

            // Info button press
            if (infoTrigger == null)
            {
                var trigger = bindings.InfoButton.gameObject.AddComponent<EventTrigger>();
                var entry = new EventTrigger.Entry { eventID = EventTriggerType.PointerDown };
                // The lambda reads the petData field at click time, not when it is added, so it
                // follows later reloads.
                entry.callback.AddListener(e => dataProvider.OpenPetInfo(petData.Id));
                trigger.triggers.Add(entry);
                infoTrigger = trigger;
            }

            // Avatar
            dataProvider.LoadTextureData(bindings.AvatarImg, petData.Avatar);
            
            // Hint icons
            bindings.FoodIcon.GetComponent<ISimpleHintInvoker>().GetModel().Text = localization.GetLocalizedString("pers.satietyIcon");
            bindings.EnergyIcon.GetComponent<ISimpleHintInvoker>().GetModel().Text = localization.GetLocalizedString("pers.energyIcon");
            
            // Hunger and energy
            SetProgressBar(bindings.FoodProgressGroup, bindings.FoodProgressBar, bindings.FoodProgressLabel, petData.FoodCurrentValue, petData.FoodMaxValue);
            SetProgressBar(bindings.EnergyPogressGroup, bindings.EnergyPogressBar, bindings.EnergyPogressLabel, petData.EnergyCurrentValue, petData.EnergyMaxValue);
            
            // Equipment
            bindings.HelmetSlot.GetComponent<ISimpleHintInvoker>().GetModel().Text = localization.GetLocalizedString("pers.slot_101");
            bindings.LeashSlot.GetComponent<ISimpleHintInvoker>().GetModel().Text = localization.GetLocalizedString("pers.slot_105");
            bindings.ArmorSlot.GetComponent<ISimpleHintInvoker>().GetModel().Text = localization.GetLocalizedString("pers.slot_100");
            bindings.TailSlot.GetComponent<ISimpleHintInvoker>().GetModel().Text = localization.GetLocalizedString("pers.slot_103");
            bindings.PawsSlot.GetComponent<ISimpleHintInvoker>().GetModel().Text = localization.GetLocalizedString("pers.slot_104");
            bindings.ClawsSlot.GetComponent<ISimpleHintInvoker>().GetModel().Text = localization.GetLocalizedString("pers.slot_102");
            
            // The switch places slot 100 in armor, 101 helmet, 102 claws, 103 tail, 104 paws and
            // 105 leash. If two items share a slot number, both are placed but only the first is
            // kept in dressedItems.
            foreach (FullItemData item in petData.Items.Item)
            {
                IItem itemGo = null;
                switch (item.SlotNumber)
                {
                    case 100:
                        itemGo = itemsFactory.ProduceRegularItemFromPool(item, bindings.ArmorSlot.transform);
                        break;
                    case 101:
                        itemGo = itemsFactory.ProduceRegularItemFromPool(item, bindings.HelmetSlot.transform);
                        break;
                    case 102:
                        itemGo = itemsFactory.ProduceRegularItemFromPool(item, bindings.ClawsSlot.transform);
                        break;
                    case 103:
                        itemGo = itemsFactory.ProduceRegularItemFromPool(item, bindings.TailSlot.transform);
                        break;
                    case 104:
                        itemGo = itemsFactory.ProduceRegularItemFromPool(item, bindings.PawsSlot.transform);
                        break;
                    case 105:
                        itemGo = itemsFactory.ProduceRegularItemFromPool(item, bindings.LeashSlot.transform);
                        break;
                }

                // Pressing the placed item's context button asks the inventory controller to
                // unequip that item's model.
                itemGo.Model.SetTag(EnumsAndConstants.Item.ItemTags.Notinteractable, true);
                itemGo.GameObject.GetComponent<IItemContextButtonClickNotifier>().OnItemContextButtonClick +=
                    it => inventoryAndPaperdollActionsController.UnequipItem(it.Model);
                
                if (!dressedItems.ContainsKey(item.SlotNumber)) dressedItems.Add(item.SlotNumber, itemGo);
            }

            // Tabs
            bindings.InfoTabLabel.text = localization.GetLocalizedString("pers.infoTab");
            bindings.AbilitiesTabLabel.text = localization.GetLocalizedString("pers.spellTab");
            bindings.FoodTabLabel.text = localization.GetLocalizedString("pers.foodTab");

            // Info
            foreach (var info in petData.Infos.Info)
            {
                GameObject itemGo = pool.TakeFromPool(infoGoPrefab, bindings.InfoListContent.transform);
                itemGo.GetComponent<PetInfoItemCompound>().Model = info;
                // Alternates row backgrounds: the first row sees count 0 and gets true, the second
                // gets false, and so on.
                itemGo.GetComponent<PetInfoItemCompound>().SetBgAlpha(infoGo.Count % 2 == 0);
                infoGo.Add(itemGo);
            }
            
            // Spells
            foreach (var spell in petData.Spells.Spell)
            {
                GameObject itemGo = pool.TakeFromPool(spellGoPrefab, bindings.AbilitiesListContent.transform);
                itemGo.GetComponent<PetAbilityCompound>().Model = spell;
                spellGo.Add(itemGo);
            }
            
            // Food
            foreach (FullItemData food in petData.Food.Item)
            {
                IItem foodItem = itemsFactory.ProduceRegularItemFromPool(food, bindings.FoodListContent.transform);
                foodItem.Model.SetTag(EnumsAndConstants.Item.ItemTags.Notinteractable, true);
                // Clicking a food item's context button runs its first custom action through
                // OnFoodItemClick.
                foodItem.GameObject.GetComponent<IItemContextButtonClickNotifier>().OnItemContextButtonClick +=
                    item => OnFoodItemClick(item.Model);
                foodGo.Add(foodItem);
            }
        }

        /// <summary>
        /// Fills a bar as currentValue/maxValue clamped to 1, sets its width to that fraction of
        /// progressBarMaxWidth and labels it as a percentage, with the raw "current/max" text in
        /// the group's hint. For 30/60 the fraction is 0.5, the width 58 and the label "50%"; for
        /// 150/100 it clamps to 1 and shows "100%".
        /// </summary>
        private void SetProgressBar(GameObject barGroup, Image barImg, TextMeshProUGUI barLabel, int currentValue, int maxValue)
        {
            if (barGroup == null) return;
            var hintController = barGroup.GetComponent<ISimpleHintInvoker>();
            if (hintController != null && hintController.GetModel() != null)
                hintController.GetModel().Text = currentValue + "/" + maxValue;
            var progress = Math.Min((float)currentValue / maxValue, 1f);
            // 0/0 yields NaN, drawn as an empty bar at 0%; a positive value over a zero maximum
            // yields infinity, which Math.Min already clamps to 1.
            if (float.IsNaN(progress)) progress = 0f;
            barImg.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, progress * progressBarMaxWidth);
            // Convert.ToInt32 rounds half to even, so a fraction of 0.125 gives 12.5 and shows
            // "12%".
            barLabel.text = Convert.ToInt32(progress * 100).ToString() + "%";
        }

        /// <summary>
        /// Acts only on pet slot items: pools the slot's object, forgets it and reloads data to
        /// refresh the info list. The slot must be in dressedItems, because the indexer throws
        /// KeyNotFoundException otherwise.
        /// </summary>
        public void HandleItemUnequip(IItemModel itemModel, int amount)
        {
            if (itemModel.SlotGroup != EnumsAndConstants.Item.ItemSlotGroups.Pet) return;
            
            itemsFactory.ReturnItemToPool(dressedItems[itemModel.SlotNumber]);
            dressedItems.Remove(itemModel.SlotNumber);
            
            dataProvider.LoadPetData(OnItemChange);
        }

        public void HandleItemEquip(IItemModel itemModel, int amount)
        {
            if (itemModel.SlotGroup != EnumsAndConstants.Item.ItemSlotGroups.Pet) return;
            
            // The equipped model takes the first of its allowed slots as its slot number.
            itemModel.SlotNumber = itemModel.Slots[0];
            IItem itemGo = null;
            if (dressedItems.ContainsKey(itemModel.SlotNumber))
            {
                itemGo = dressedItems[itemModel.SlotNumber];
                // An occupied slot is first broadcast as an unequip to every registered responder;
                // if this component is among them, HandleItemUnequip pools the old object and
                // removes its entry before the new one is produced.
                Convergence.AskAll<IItemUnequipResponder>().ForEach(responder =>
                    responder.HandleItemUnequip(itemGo.Model, itemGo.Model.Amount));
            }

            switch (itemModel.SlotNumber)
            {
                case 100:
                    itemGo = itemsFactory.ProduceRegularItemFromPool(itemModel.CloneCurrentShallow(), bindings.ArmorSlot.transform);
                    break;
                case 101:
                    itemGo = itemsFactory.ProduceRegularItemFromPool(itemModel.CloneCurrentShallow(), bindings.HelmetSlot.transform);
                    break;
                case 102:
                    itemGo = itemsFactory.ProduceRegularItemFromPool(itemModel.CloneCurrentShallow(), bindings.ClawsSlot.transform);
                    break;
                case 103:
                    itemGo = itemsFactory.ProduceRegularItemFromPool(itemModel.CloneCurrentShallow(), bindings.TailSlot.transform);
                    break;
                case 104:
                    itemGo = itemsFactory.ProduceRegularItemFromPool(itemModel.CloneCurrentShallow(), bindings.PawsSlot.transform);
                    break;
                case 105:
                    itemGo = itemsFactory.ProduceRegularItemFromPool(itemModel.CloneCurrentShallow(), bindings.LeashSlot.transform);
                    break;
            }
            
            itemGo.Model.SetTag(EnumsAndConstants.Item.ItemTags.Notinteractable, true);
            itemGo.GameObject.GetComponent<IItemContextButtonClickNotifier>().OnItemContextButtonClick +=
                it => inventoryAndPaperdollActionsController.UnequipItem(it.Model);
            
            // After a self-handled unequip the key is gone, so the new object is added; if the key
            // is still present, the existing entry is kept.
            if (!dressedItems.ContainsKey(itemModel.SlotNumber)) dressedItems.Add(itemModel.SlotNumber, itemGo);
            // The reload lands in OnItemChange, which refreshes only the info rows.
            dataProvider.LoadPetData(OnItemChange);
        }

        /// <summary>
        /// Replaces petData and rebuilds only the info rows; the equipment objects were already
        /// updated by the equip or unequip handler.
        /// </summary>
        private void OnItemChange(PetXmlStructures.PetData data)
        {
            if (this == null || gameObject == null) return;
            petData = data;

            infoGo.ForEach(go => pool.CollectGameObjectToPool(go));
            infoGo.Clear();
            foreach (var info in petData.Infos.Info)
            {
                GameObject itemGo = pool.TakeFromPool(infoGoPrefab, bindings.InfoListContent.transform);
                itemGo.GetComponent<PetInfoItemCompound>().Model = info;
                itemGo.GetComponent<PetInfoItemCompound>().SetBgAlpha(infoGo.Count % 2 == 0);
                infoGo.Add(itemGo);
            }
        }

        public void OnFoodItemClick(IItemModel itemModel)
        {
            // Only the first custom action of the clicked food is run; food without actions does
            // nothing.
            if (itemModel.CustomActionsList.Count == 0) return;

            var actionData = itemModel.CustomActionsList[0];
            dataProvider.SendAction(itemModel, actionData, data =>
            {
                var err = data.Root?.Attribute("error")?.Value;
                // A response counts as successful when the root "error" attribute is missing,
                // blank or "0"; any other value is shown to the player as the message text.
                if (string.IsNullOrWhiteSpace(err) || err == "0")
                {
                    // Success refreshes the player model and all inventories, then notifies every
                    // custom-action success responder; for this component that reloads pet data
                    // into OnPetFoodUsed.
                    Convergence.Ask<ICurrentPlayerModelUpdater>().UpdateCurrentPlayerModel();
                    Convergence.AskAll<IInventoryReloadResponder>().ForEach(responder => responder.Reload());
                    Convergence.AskAll<IItemCustomActionSuccessResponder>().ForEach(responder =>
                        responder.RespondToItemCustomActionSuccess(itemModel, actionData));
                }
                else
                {
                    Convergence.Ask<IMessageDisplay>().ShowMessage(err);
                }
            });
        }
        
        /// <summary>
        /// Refreshes what a custom action can change: both bars, the food list and the info list,
        /// leaving equipment alone. Unlike UpdateView it tolerates missing Food or Infos sections
        /// and missing list containers.
        /// </summary>
        private void OnPetFoodUsed(PetXmlStructures.PetData data)
        {
            if (this == null || gameObject == null) return;
            petData = data;
            
            SetProgressBar(bindings.FoodProgressGroup, bindings.FoodProgressBar, 
                bindings.FoodProgressLabel, petData.FoodCurrentValue, petData.FoodMaxValue);
            SetProgressBar(bindings.EnergyPogressGroup, bindings.EnergyPogressBar, 
                bindings.EnergyPogressLabel, petData.EnergyCurrentValue, petData.EnergyMaxValue);
           
            
            // Food
            foodGo.ForEach(item => { if (item.GameObject != null) itemsFactory.ReturnItemToPool(item); });
            // Items whose GameObject is already gone are not handed to the factory, but the list
            // is cleared in full either way.
            foodGo.Clear();
            if (petData.Food != null)
            {
                foreach (FullItemData food in petData.Food.Item)
                {
                    // Stops producing rows once the container has been destroyed; the same guard
                    // appears for the info list below.
                    if (bindings.FoodListContent == null) break;
                    IItem foodItem = itemsFactory.ProduceRegularItemFromPool(food, bindings.FoodListContent.transform);
                    foodItem.Model.SetTag(EnumsAndConstants.Item.ItemTags.Notinteractable, true);
                    foodItem.GameObject.GetComponent<IItemContextButtonClickNotifier>().OnItemContextButtonClick +=
                        it => OnFoodItemClick(it.Model);
                    foodGo.Add(foodItem);
                }
            }
            
            infoGo.ForEach(go => pool.CollectGameObjectToPool(go));
            infoGo.Clear();
            if (petData.Infos != null)
            {
                foreach (var info in petData.Infos.Info)
                {
                    if (bindings.InfoListContent == null) break;
                    GameObject itemGo = pool.TakeFromPool(infoGoPrefab, bindings.InfoListContent.transform);
                    itemGo.GetComponent<PetInfoItemCompound>().Model = info;
                    itemGo.GetComponent<PetInfoItemCompound>().SetBgAlpha(infoGo.Count % 2 == 0);
                    infoGo.Add(itemGo);
                }
            }
        }

        /// <summary>
        /// Runs for every successful custom item action, not only food clicked in this panel, and
        /// refreshes through OnPetFoodUsed.
        /// </summary>
        public void RespondToItemCustomActionSuccess(IItemModel itemModel, IItemActionData actionData)
        {
            dataProvider.LoadPetData(OnPetFoodUsed);
        }
    }
}
