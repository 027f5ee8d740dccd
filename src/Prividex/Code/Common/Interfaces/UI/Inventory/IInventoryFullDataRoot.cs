/*
 * Root of a full inventory data response; it returns the item datas as a list of IFullItemData.
 */
using System.Collections.Generic;
using Prividex.Code.Common.Interfaces.UI.ItemWorks.Item;

namespace Prividex.Code.Common.Interfaces.UI.Inventory
{
    public interface IInventoryFullDataRoot
    {
        List<IFullItemData> GetItemDatas();
    }
}
