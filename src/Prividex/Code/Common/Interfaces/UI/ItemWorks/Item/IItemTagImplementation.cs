using Prividex.Code.Common.EnumsAndConstants.Item;

namespace Prividex.Code.Common.Interfaces.UI.ItemWorks.Item {

	/// <summary>
	/// Links a type to the ItemTags value it stands for.
	/// </summary>
	public interface IItemTagImplementation {

		ItemTags ItemTag { get; }

	} // end of implementation interface

} // end of namespace
