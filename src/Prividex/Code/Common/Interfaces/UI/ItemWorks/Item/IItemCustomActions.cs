namespace Prividex.Code.Common.Interfaces.UI.ItemWorks.Item {

	public interface IItemCustomActions {
	
		/// <summary>
		/// Opens the list of custom actions for this item model.
		/// </summary>
		void ShowCustomActionsForItem( IItemModel itemModel );

	} // end of item custom actions interface

} // end of namespace
