/*
 * Produces pooled shop items from an item model or from badge data. Each overload can optionally
 * take a container transform to place the item under.
 */
using Prividex.Code.Common.Interfaces.UI.ItemWorks.Item;
using UnityEngine;

namespace Prividex.Code.Common.Interfaces.UI.Shop
{
	public interface IShopItemsFactory
	{
		IItem ProduceShopItemFromPool( IItemModel itemModel );
		IItem ProduceShopItemFromPool( IItemModel itemModel, Transform containerTransform );

		IItem ProduceBadgeItemFromPool( IBadgeData badgeData );
        IItem ProduceBadgeItemFromPool( IBadgeData badgeData, Transform containerTransform );
	} // end of shop items factory interface
}
