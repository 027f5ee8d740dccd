/*
 * Declares a yes-or-no predicate over item models, and an interface through which one such
 * predicate can be installed.
 */
namespace Prividex.Code.Common.Interfaces.UI.ItemWorks {

	public delegate bool ItemContextActionCheck(Prividex.Code.Common.Interfaces.UI.ItemWorks.Item.IItemModel itemModel);

	public interface IItemsContextActionSlaveController {
		void SetItemsContextActionCheckFunction(ItemContextActionCheck checkFunction);
	}

} // end of namespace
