using Prividex.Code.Common.Interfaces.UI.ItemWorks.Item;
using UnityEngine;

namespace Prividex.Code.Common.Interfaces.UI.ItemWorks {

	/// <summary>
	/// Maybe not the best place for this information, but we don't want to hog info off of ItemModel.cs,
	/// since we want to make that class independent of every single thing.
	/// So we need to provide info for that somehow.
	/// </summary>
	public interface IItemsInfoProvider {

		/// <summary>
		/// Results arrive through the handler rather than as a return value, so callers must not
		/// assume the list is ready when this returns.
		/// </summary>
		void FetchItemModelsForItemArticuleIds( long[] articuleIds, System.Action<System.Collections.Generic.List<IItemModel>> handler );
		/// <summary>
		/// Looks up inventory items by their item ids, whereas the method above takes articule ids;
		/// the two id kinds are not interchangeable.
		/// </summary>
		void FetchInventoryItemModelsForItemIds( long[] itemIds, System.Action<System.Collections.Generic.List<IItemModel>> handler );

	} // end of item info provider interface

	/// <summary>
	/// Produces item views from a pool; every produced item should go back through ReturnItemToPool
	/// rather than being destroyed.
	/// </summary>
	public interface IItemsFactory {

		/// <summary>
		/// Overloads without a container leave parenting to the caller.
		/// </summary>
		IItem ProduceRegularItemFromPool();
		IItem ProduceRegularItemFromPool( Transform containerTransform );
		/// <summary>
		/// Takes raw server data; the model overloads below take data that has already been
		/// transformed.
		/// </summary>
		IItem ProduceRegularItemFromPool( IFullItemData itemData );
		IItem ProduceRegularItemFromPool( IFullItemData itemData, Transform containerTransform );
		IItem ProduceRegularItemFromPool( IItemModel itemModel );
		IItem ProduceRegularItemFromPool( IItemModel itemModel, Transform containerTransform );

		/// <summary>
		/// Drag items have only a model-and-container overload, so a drag copy always needs its
		/// parent given.
		/// </summary>
		IItem ProduceDragItemFromPool( IItemModel itemModel, Transform containerTransform );

		void ReturnItemToPool( IItem item );
		/// <summary>
		/// Accepts the bare GameObject for callers that no longer hold the IItem reference.
		/// </summary>
		void ReturnItemToPool( GameObject itemGameObject );

	} // end of items factory interface

} // end of namespace
