namespace Prividex.Code.Common.Interfaces.UI.ItemWorks.Item {

	public interface IItemModelProvider {

		/// <summary>
		/// Lets callers get the model without depending on the view type.
		/// </summary>
		IItemModel GetItemModel();

	} // end of implementation interface

} // end of namespace
