/*
 * Builds ItemModel instances, empty or filled from full item data, and registers itself with
 * MainConvergence from Awake until OnDestroy. ProduceModelsByXmlDataRoot deserializes an XML
 * element as T, converts its item datas and hands the list to the handler. Its results therefore
 * arrive only through that callback.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Prividex.Code.Common.Abstractions.UI.ItemWorks;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using Prividex.Code.Common.Data.Item;
using Prividex.Code.Common.Utils;
using Prividex.Code.Modules.MainConvergenceShortcut;
using UnityEngine;

namespace Prividex.Code.Modules.UI.ItemWorks.Item
{
    class ItemModelsFactory : MonoBehaviour, IItemModelsFactory
    {
        #region CONVERGENCE

        private void Awake()
        {
            MainConvergence.Register(this);
        }

        private void OnDestroy()
        {
            MainConvergence.Unregister(this);
        }

        #endregion

        public IItemModel ProduceEmptyModel()
        {
            return new ItemModel();
        }

        public List<IItemModel> ProduceEmptyModels(int howMany)
        {
            // A negative howMany makes the List constructor throw ArgumentOutOfRangeException;
            // zero gives an empty list.
            List<IItemModel> output = new List<IItemModel>(howMany);

            for (var iterationNumber = 0; iterationNumber < howMany; iterationNumber++)
            {
                output.Add(ProduceEmptyModel());
            }

            return output;
        }

        public void ProduceModelsByXmlDataRoot<T>(XElement itemsDataRoot, Action<List<IItemModel>> handler) where T : ItemsDatasBase
        {
            // The handler receives models in the order GetItemDatas returns them, inside the
            // deserialization callback.
            XmlSerialization.DeserializeAsync<T>(itemsDataRoot, data => { handler.Invoke(ProduceModelsByItemsDatas(data.GetItemDatas())); });
        }

        public List<IItemModel> ProduceModelsByItemsDatas(IEnumerable<IFullItemData> itemsDatas)
        {
            var outputModelsList = new List<IItemModel>();

            // Each datum gets its own fresh model, so the models share no state other than the
            // data objects they store.
            foreach (IFullItemData datum in itemsDatas)
            {
                IItemModel emptyModel = ProduceEmptyModel();
                emptyModel.PopulateFromFullData(datum);
                outputModelsList.Add(emptyModel);
            }
            return outputModelsList;
        }

        public IItemModel ProduceModelByItemData(IFullItemData itemData) => ProduceEmptyModel().PopulateFromFullData(itemData);
    }
}
