using UnityEngine.UI;

namespace Prividex.Code.Common.Interfaces.UI.ItemWorks.Item {

	/// <summary>
	/// Implemented by item views.
	/// </summary>
	public interface IItemToggling {

		/// <summary>
		/// Setting ToggleGroup makes the item's selection exclusive within that group.
		/// </summary>
		ToggleGroup ToggleGroup { get; set; }
		Toggle Toggle { get; }
		bool ToggleSelected { get; set; }
		event System.Action OnValueChange;

	} // end of item toggling interface

} // end of namespace
