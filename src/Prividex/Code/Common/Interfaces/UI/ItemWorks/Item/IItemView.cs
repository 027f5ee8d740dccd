using UnityEngine.EventSystems;

namespace Prividex.Code.Common.Interfaces.UI.ItemWorks.Item {

	public interface IItemView {

		event System.Action OnClick;
		/// <summary>
		/// Raised before a long press is handled, with the raw pointer data.
		/// </summary>
		event System.Action<PointerEventData> OnLongPressPreprocess;

	} // end of item view interface

} // end of namespace
