/*
 * Result handed to transceiver load callbacks; exposes full data of the returned items.
 */
using System.Collections.Generic;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;

namespace Prividex.Code.Modules.UI.Inventory.Abstractions {
    public interface IInventoryFullDataRoot {
        List<IFullItemData> GetItemDatas();
    }
}
