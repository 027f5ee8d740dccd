/*
 * Holds one auction category's id and title plus a Selected flag whose setter raises
 * OnSelectionChange only when the value actually changes.
 */
using System;

namespace Prividex.Code.Modules.UI.Auction.Instance
{
	internal class AuctionCategoryModel
	{
		internal string Id { get; set; }

		internal string Title { get; set; }

		#region Selected

		/// <summary>
		/// Notifies, when value got changed.
		/// </summary>
		internal event Action OnSelectionChange;

		private bool selected;

		internal bool Selected
		{
			get => selected;
			set
			{
				if (value == selected) return;

				selected = value;

				OnSelectionChange?.Invoke();
			}
		}

		#endregion
	}
}
