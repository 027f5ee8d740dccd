/*
 * Holds a dropdown's serialized item data; GetItemsData returns a copy of the list, and
 * SetItemsData replaces the list and raises OnDataSet so a subscribed dropdown rebuilds its items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

namespace com.rensavik.Unity.UI.Dropdown
{
	public abstract class AbstractDropdownDataProvider<T_ItemData> : UIBehaviour
	{
		[SerializeField]
		private List<T_ItemData> data;
		internal List<T_ItemData> GetItemsData() => data.ToList();
		public void SetItemsData(List<T_ItemData> data)
		{
			this.data = data;
			OnDataSet?.Invoke();
		}

		internal event Action OnDataSet;
	}

}
