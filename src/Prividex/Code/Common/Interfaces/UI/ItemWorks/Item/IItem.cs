/*
 * Describes a UI item: its Unity object handles, a settable model announced by OnModelSet, a view
 * that reports clicks and long presses, and toggle-group state; two obsolete members remain for UI
 * ancestry checks and pool release.
 */
using Prividex.Code.Modules.UI.Management.Abstractions;
using UnityEngine;

namespace Prividex.Code.Common.Interfaces.UI.ItemWorks.Item {

	public interface IItem : IItemModelProvider {

		event System.Action OnModelSet;

		GameObject GameObject { get; }
		RectTransform RectTransform { get; }
		Transform Transform { get; }

		IItemModel Model { get; set; }
		IItemView View { get; }
		IItemToggling Toggling { get; }

		[System.Obsolete("This method is obsolete and may become deprecated.")]
		bool IsChildOrGrandChildOfUi( Uis ui );

		[System.Obsolete("This method is obsolete and may become deprecated. Use factory return to pool method instead.")]
		void ReleaseToPool();

	} // end of item interface

} // end of namespace
