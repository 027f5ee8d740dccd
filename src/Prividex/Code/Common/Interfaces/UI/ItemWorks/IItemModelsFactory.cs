/*
 * Builds item models in three ways: as empty ones, singly or as a list of the given size, or from
 * full item datas. They can also be built from an XML element read through an ItemsDatasBase
 * subtype picked by the caller as the generic parameter.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Prividex.Code.Common.Data.Item;
using Prividex.Code.Common.Interfaces.UI.ItemWorks.Item;

namespace Prividex.Code.Common.Interfaces.UI.ItemWorks
{
    public interface IItemModelsFactory
    {
        IItemModel ProduceEmptyModel();

        List<IItemModel> ProduceEmptyModels(int howMany);

        List<IItemModel> ProduceModelsByXmlDataRoot<T>(XElement itemsDataRoot) where T : ItemsDatasBase;

        List<IItemModel> ProduceModelsByItemsDatas(IEnumerable<IFullItemData> itemsDatas);
    }
}
