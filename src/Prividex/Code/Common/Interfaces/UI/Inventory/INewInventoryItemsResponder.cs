/*
 * Callback contract that receives a list of ids of new inventory items.
 */
using System.Collections.Generic;

namespace Prividex.Code.Common.Interfaces.UI.Inventory
{
    public interface INewInventoryItemsResponder
    {
        void RespondToNewInventoryItems(List<long> itemIdsList);
    }
}
