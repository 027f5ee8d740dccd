namespace Prividex.Code.Common.Interfaces.UI.ItemWorks.Item {

	public interface IItemMainActionsPathsProvider {

		/// <summary>
		/// Supplies the request paths for item actions and for dropping a gift.
		/// </summary>
		string GetPathToActionFile();
		string GetPathToDropGift();

	} // end of item main actions paths provider interface

} // end of namespace
