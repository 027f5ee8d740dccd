namespace Prividex.Code.Common.Interfaces.UI.ItemWorks.Item {

	/// <summary>
	/// Contains everything that is fed to the client on purchase.
	/// No images are loaded yet and no full atribute values.
	/// </summary>
	public interface IPrimaryItemData {

		long Id { get; }
		string Title { get; }
		string Color { get; }
		/// <summary>
		/// An int articule id here, while other types use long.
		/// </summary>
		int ArticuleId { get; }
		int Amount { get; }
		long Expire { get; }

	} // end of primary item data interface

} // end of namespace
