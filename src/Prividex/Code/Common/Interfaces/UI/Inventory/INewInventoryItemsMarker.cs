/*
 * Tracks which inventory item ids count as new. It returns them as a list, clears the new mark for
 * one id or a list of ids, and offers OnChange for listeners.
 */
using System;
using System.Collections.Generic;

namespace Prividex.Code.Common.Interfaces.UI.Inventory
{
    public interface INewInventoryItemsMarker
    {
        event Action OnChange;

        List<long> GetNewItemsIdsList();

        void SetItemAsNoLongerNew(long itemId);
        
        void SetItemsAsNoLongerNew(List<long> itemIds);
    }
}
