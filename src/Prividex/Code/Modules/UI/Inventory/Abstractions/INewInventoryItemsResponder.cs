/*
 * Receiver for a list of new inventory item ids to react to.
 */
using System.Collections.Generic;

namespace Prividex.Code.Modules.UI.Inventory.Abstractions {
    public interface INewInventoryItemsResponder {
        void RespondToNewInventoryItems(List<long> itemIdsList);
    }
}
