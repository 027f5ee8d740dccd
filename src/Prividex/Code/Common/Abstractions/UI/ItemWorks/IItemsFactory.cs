/*
 * Pool-backed factory for item UI objects. Regular items can be taken blank, from full item data
 * or from an item model, each with an optional container transform to parent under.
 */
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using UnityEngine;

namespace Prividex.Code.Common.Abstractions.UI.ItemWorks
{
    public interface IItemsFactory
    {
        IItem ProduceRegularItemFromPool();
        IItem ProduceRegularItemFromPool(Transform containerTransform);
        IItem ProduceRegularItemFromPool(IFullItemData itemData);
        IItem ProduceRegularItemFromPool(IFullItemData itemData, Transform containerTransform);
        IItem ProduceRegularItemFromPool(IItemModel itemModel);
        IItem ProduceRegularItemFromPool(IItemModel itemModel, Transform containerTransform);
        /// <summary>
        /// Unlike regular items, a drag item must always be given both a model and a container.
        /// </summary>
        IItem ProduceDragItemFromPool(IItemModel itemModel, Transform containerTransform);
        /// <summary>
        /// Items go back to the pool either by their IItem or by their GameObject.
        /// </summary>
        void ReturnItemToPool(IItem item);
        void ReturnItemToPool(GameObject itemGameObject);
    }
}
