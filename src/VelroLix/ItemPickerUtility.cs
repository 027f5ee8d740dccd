/*
 * Routes an inventory item click either straight to a callback or through an amount picker window.
 * Stacks of one go to the first callback at once. Larger stacks open one picker, created on first
 * use and reused after that, and rebind its item and pick listener on each click. Picking an
 * amount or cancelling tears the window down through deallocWindow, and Destroy does the same.
 */
using System;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using UnityEngine;

namespace VelroLix
{
	public class ItemPickerUtility : MonoBehaviour
	{
		[SerializeField]
		private ItemsAmountPickerWindow _itemsAmountPickerPrefab;

		private ItemsAmountPickerWindow _itemAmountPicker;

		public void OnItemClick(IItem item, Action<int> lessThanTwoAmountCallback, Action<int> moreThanTwoAmountCallback)
		{
			// Amounts of 1 or less never open the window; for example, a single item passes 1 to
			// the first callback.
			if (item.Model.Amount <= 1)
			{
				lessThanTwoAmountCallback?.Invoke(item.Model.Amount);
				return;
			}

			// The picker is instantiated only when none is held, as a sibling of this component
			// with an identity local transform. The cancel listener is attached here once because
			// it does not depend on the item.
			if (_itemAmountPicker == null)
			{
				_itemAmountPicker = Instantiate(_itemsAmountPickerPrefab);
				_itemAmountPicker.transform.SetParent(transform.parent);
				_itemAmountPicker.transform.localPosition = Vector3.zero;
				_itemAmountPicker.transform.localRotation = Quaternion.identity;
				_itemAmountPicker.transform.localScale = Vector3.one;
				_itemAmountPicker.OnCanceled.AddListener(deallocWindow);
			}

			_itemAmountPicker.Item = item;
			// Clearing the listeners first means only the latest click's callback fires; otherwise
			// the callback of an earlier item would fire as well.
			_itemAmountPicker.OnAmountPicked.RemoveAllListeners();
			_itemAmountPicker.OnAmountPicked.AddListener(amount =>
			{
				moreThanTwoAmountCallback(amount);
				deallocWindow();
			});
		}

		public void Destroy()
			=> deallocWindow();

		void deallocWindow()
		{
			// Unhooks and destroys the window, then clears the field so the next large-stack click
			// builds a new one; calling it with no window open does nothing.
			if (_itemAmountPicker != null)
			{
				_itemAmountPicker.OnCanceled.RemoveAllListeners();
				_itemAmountPicker.OnAmountPicked.RemoveAllListeners();
				Destroy(_itemAmountPicker.gameObject);
				_itemAmountPicker = null;
			}
		}
	}
}
