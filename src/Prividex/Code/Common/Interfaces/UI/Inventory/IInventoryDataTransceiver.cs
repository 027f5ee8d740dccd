/*
 * Asynchronous item loaders for inventory-based actions. Each method takes its action-specific
 * arguments, then a success handler that receives an IInventoryFullDataRoot and an error handler
 * that receives a string. The variants cover arbitrary ids, runes, gems, encrustation, enchanting,
 * disenchanting, improving, krine, unpacking, seals, gifting and two transfor loads. Results reach
 * the caller only through these handlers, since every method returns void.
 */
using System;
using System.Collections.Generic;

namespace Prividex.Code.Common.Interfaces.UI.Inventory
{
    public interface IInventoryDataTransceiver
    {
        /// <summary>
        /// Takes any enumerable of item ids, so a list or an array can be passed.
        /// </summary>
        void LoadArbitraryItems(IEnumerable<long> ids, Action<IInventoryFullDataRoot> handler, Action<string> errorHandler);
        
        void LoadItemsForRuneDestruction(Action<IInventoryFullDataRoot> handler, Action<string> errorHandler);

        void LoadItemsForRuneApplication(int baseSlotId, Action<IInventoryFullDataRoot> handler, Action<string> errorHandler);

        void LoadItemsForPickingRuneOut(Action<IInventoryFullDataRoot> handler, Action<string> errorHandler);
        
        /// <summary>
        /// Encrustation needs two slot ids, the base slot and the encrustation slot, while the rune
        /// and enchant loads take only the base slot.
        /// </summary>
        void LoadItemsForEncrustation(int baseSlotId, int encrustationSlotId, Action<IInventoryFullDataRoot> handler, Action<string> errorHandler);
        
        void LoadItemsForPickingGemOut(Action<IInventoryFullDataRoot> handler, Action<string> errorHandler);
        
        void LoadItemsForEnchanting(int baseSlotId, Action<IInventoryFullDataRoot> handler, Action<string> errorHandler);
        
        void LoadItemsForDisenchanting(Action<IInventoryFullDataRoot> handler, Action<string> errorHandler);
        
        void LoadItemsForTakingOutEnchantment(Action<IInventoryFullDataRoot> handler, Action<string> errorHandler);
        
        /// <summary>
        /// Improving is keyed by an action code string and a long articule id.
        /// </summary>
        void LoadItemsForImproving(string actionCode, long articuleId, Action<IInventoryFullDataRoot> handler, Action<string> errorHandler);
        
        /// <summary>
        /// The krine and unpacking loads identify the item by an int link plus a string unpack id,
        /// while the transfor loads use a long item id.
        /// </summary>
        void LoadItemsForKrineUsage(int itemLink, string unpackId, Action<IInventoryFullDataRoot> handler, Action<string> errorHandler);
        
        void LoadInvokingItemsForItemUnpacking(int itemLink, string unpackId, Action<IInventoryFullDataRoot> handler, Action<string> errorHandler);

        void LoadTargetItemsForItemUnpacking(int itemLink, string unpackId, Action<IInventoryFullDataRoot> handler, Action<string> errorHandler);

        /// <summary>
        /// The preset-player seal load takes no id, while the next one needs the seal's id.
        /// </summary>
        void LoadItemsForSealApplicationOnPresetPlayer(Action<IInventoryFullDataRoot> handler, Action<string> errorHandler);

        void LoadItemsForSealApplication(long sealId, Action<IInventoryFullDataRoot> handler, Action<string> errorHandler);

        void LoadItemsForGifting(Action<IInventoryFullDataRoot> handler, Action<string> errorHandler);

        void LoadTransforItems1(long itemId, string unpackId, Action<IInventoryFullDataRoot> handler, Action<string> errorHandler);

        void LoadTransforItems2(long itemId, string unpackId, Action<IInventoryFullDataRoot> handler, Action<string> errorHandler);
    }
}
