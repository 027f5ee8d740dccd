/*
 * Exposes the Unity pieces an item's interaction is wired to: a pointer events dispatcher, a
 * context-interaction indicator object and trash, gift-drop, info and custom-action buttons.
 */
using Prividex.Code.Common.MyInput;
using UnityEngine;
using UnityEngine.UI;

namespace Prividex.Code.Common.Interfaces.UI.ItemWorks.Item {

	public interface IItemBindings {

		PointerEventsDispatcher PointerEventsDispatcher { get; }
		GameObject ContextInteractionIndicator { get; }
		Button TrashButton { get; }
		Button DropGiftButton { get; }
		Button InfoButton { get; }
		Button CustomActionsButton { get; }

	} // end of item bindings interface

} // end of namespace
