/*
 * Builds item models in three ways: empty placeholders, singly or in a counted list; from full
 * item data, one record or a whole sequence; and from an XML data root. The XML variant returns
 * nothing and delivers its list through a callback, so callers must continue in the handler
 * instead of reading a return value.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using Prividex.Code.Common.Data.Item;

namespace Prividex.Code.Common.Abstractions.UI.ItemWorks
{
    public interface IItemModelsFactory
    {
        IItemModel ProduceEmptyModel();
        List<IItemModel> ProduceEmptyModels(int howMany);
        /// <summary>
        /// The type parameter must derive from ItemsDatasBase and names the data class the XML root
        /// is read as.
        /// </summary>
        void ProduceModelsByXmlDataRoot<T>(XElement itemsDataRoot, Action<List<IItemModel>> handler) where T : ItemsDatasBase;
        List<IItemModel> ProduceModelsByItemsDatas(IEnumerable<IFullItemData> itemsDatas);
        IItemModel ProduceModelByItemData(IFullItemData itemData);
    }
}
