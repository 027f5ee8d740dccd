/*
 * Pool-backed factory for shop entries: shop items from an item model and badge items from badge
 * data, each with or without a container transform to parent under.
 */
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using UnityEngine;

namespace Prividex.Code.Common.Abstractions.UI.Shop
{
    public interface IShopItemsFactory
    {
        IItem ProduceShopItemFromPool(IItemModel itemModel);
        IItem ProduceShopItemFromPool(IItemModel itemModel, Transform containerTransform);
        IItem ProduceBadgeItemFromPool(IBadgeData badgeData);
        IItem ProduceBadgeItemFromPool(IBadgeData badgeData, Transform containerTransform);
    }
}
