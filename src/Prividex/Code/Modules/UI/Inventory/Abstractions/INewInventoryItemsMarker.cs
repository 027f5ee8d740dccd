/*
 * Tracks new item ids, clears the mark singly or in bulk, and signals changes.
 */
using System;
using System.Collections.Generic;

namespace Prividex.Code.Modules.UI.Inventory.Abstractions {
    public interface INewInventoryItemsMarker {
        event Action OnChange;

        List<long> GetNewItemsIdsList();
        void SetItemAsNoLongerNew(long itemId);
        void SetItemsAsNoLongerNew(List<long> itemIds);
    }
}
