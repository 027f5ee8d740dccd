using System;
using System.Collections.Generic;

namespace Prividex.Code.Modules.UI.Inventory.Abstractions {
    /// <summary>
    /// Loads the item set for each task; every call reports through exactly one of the success
    /// handler or the error handler with a message.
    /// </summary>
    public interface IInventoryDataTransceiver {
        /// <summary>
        /// Loads only the items whose ids are passed, in whatever order the caller enumerates them.
        /// </summary>
        void LoadArbitraryItems(IEnumerable<long> ids, Action<IInventoryFullDataRoot> handler, Action<string> errorHandler);

        /// <summary>
        /// Инвентарь при уничтожении руны
        /// </summary>
        void LoadItemsForRuneDestruction(Action<IInventoryFullDataRoot> handler, Action<string> errorHandler);

        /// <summary>
        /// Инвентарь при нанесении рун, takedef 1, openphoto 29
        /// </summary>
        void LoadItemsForRuneApplication(int baseSlotId, Action<IInventoryFullDataRoot> handler, Action<string> errorHandler);

        /// <summary>
        /// Инвентарь при снятии руны, takedef 2, openphoto 30
        /// </summary>
        void LoadItemsForPickingRuneOut(Action<IInventoryFullDataRoot> handler, Action<string> errorHandler);

        /// <summary>
        /// Инвентарь при вставки камня в основной предмет, takedef 9, openphoto 72
        /// </summary>
        void LoadItemsForEncrustation(int baseSlotId, int encrustationSlotId, Action<IInventoryFullDataRoot> handler, Action<string> errorHandler);

        /// <summary>
        /// Инвентарь при снятия камня из основного предмета, takedef 10, openphoto 74
        /// </summary>
        void LoadItemsForPickingGemOut(Action<IInventoryFullDataRoot> handler, Action<string> errorHandler);

        /// <summary>
        /// Инвентарь при зачаровывании, takedef 16, openphoto 168
        /// </summary>
        void LoadItemsForEnchanting(int baseSlotId, Action<IInventoryFullDataRoot> handler, Action<string> errorHandler);
        
        /// <summary>
        /// Инвентарь при снятии зачарования, takedef 17
        /// </summary>
        void LoadItemsForDisenchanting(Action<IInventoryFullDataRoot> handler, Action<string> errorHandler);

        /// <summary>
        /// Инвентарь при изъятии из основного предмета акции наложения зачарования, takedef 18, openphoto 169
        /// </summary>
        void LoadItemsForTakingOutEnchantment(Action<IInventoryFullDataRoot> handler, Action<string> errorHandler);

        /// <summary>
        /// Инвентарь при необходимости применить еду/зелье/эликсир
        /// </summary>
        void LoadItemsForImproving(string actionCode, long articuleId, Action<IInventoryFullDataRoot> handler, Action<string> errorHandler);

        /// <summary>
        /// Инвентарь при необходимости применить предмет способный изменять внедеревенные локации
        /// </summary>
        void LoadItemsForKrineUsage(int itemLink, string unpackId, Action<IInventoryFullDataRoot> handler, Action<string> errorHandler);

        /// <summary>
        /// Инвентарь при распаковке предмета, к которому нельзя просто приложить другой предмет (для ключей и подобных)
        /// </summary>
        void LoadInvokingItemsForItemUnpacking(int itemLink, string unpackId, Action<IInventoryFullDataRoot> handler, Action<string> errorHandler);

        /// <summary>
        /// Инвентарь целевых предметов при распаковке предмета
        /// </summary>
        void LoadTargetItemsForItemUnpacking(int itemLink, string unpackId, Action<IInventoryFullDataRoot> handler, Action<string> errorHandler);

        /// <summary>
        /// Инвентарь при(см. SealApplicationOnPresetPlayerWindow)
        /// </summary>
        void LoadItemsForSealApplicationOnPresetPlayer(Action<IInventoryFullDataRoot> handler, Action<string> errorHandler);

        /// <summary>
        /// Инвентарь при(см. SealApplicationWindow)
        /// </summary>
        void LoadItemsForSealApplication(long sealId, Action<IInventoryFullDataRoot> handler, Action<string> errorHandler);
        
        /// <summary>
        /// Результат запроса, который возвращает другой игрок на наш запрос отдать определенный предмет
        /// </summary>
        void LoadItemsForGifting(Action<IInventoryFullDataRoot> handler, Action<string> errorHandler);
        
        /// <summary>
        /// Инвентарь для окна обмена.
        /// </summary>
        /// <param name="itemId">Код предмета.</param>
        /// <param name="unpackId">Код-идентификатор контейнера (если обмен запущен со снаряжения, то значение будет "equipment").</param>
        void LoadTransforItems1(long itemId, string unpackId, Action<IInventoryFullDataRoot> handler, Action<string> errorHandler);

        /// <summary>
        /// Same arguments as LoadTransforItems1, including unpackId taking "equipment" when the
        /// exchange starts from equipped gear.
        /// </summary>
        void LoadTransforItems2(long itemId, string unpackId, Action<IInventoryFullDataRoot> handler, Action<string> errorHandler);
    }
}
