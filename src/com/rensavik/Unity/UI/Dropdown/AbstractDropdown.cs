/*
 * A generic dropdown that renders one item per entry from its data provider, tracks the selected
 * entry and raises OnValueChange when it changes. Run creates the item map and fills it,
 * subscribes to the provider's data-set event and the toggle button, then hides the list and
 * clears the selection; Awake calls it, and isRun makes later calls do nothing. When the
 * provider's data is replaced, every item is recycled and rebuilt. Clicking an item selects its
 * data and hides the list, and subclasses supply item creation and recycling.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace com.rensavik.Unity.UI.Dropdown
{
	public abstract class AbstractDropdown<TDataProvider, TItemData, TItem> : MonoBehaviour
		where TDataProvider: AbstractDropdownDataProvider<TItemData>
		where TItemData: class
		where TItem: AbstractDropdownItem<TItemData>
	{
		[SerializeField]
		private Button toggleButton;
		[SerializeField]
		private GameObject listRoot;
		[SerializeField]
		private GameObject itemsContainer;
		[SerializeField]
		private TItem headerItem;
		[SerializeField]
		private GameObject headerPlaceholder;
		[SerializeField]
		private TDataProvider dataProvider;
		public TDataProvider DataProvider { get => dataProvider; }
		public event Action<TItemData> OnValueChange;
		private Dictionary<TItemData, TItem> renderedItemsByData;
		private bool isRun;
		private TItemData selectedData;

		
		protected void Awake()
		{
			Run();
		}

		public void Run()
		{
			if (!isRun)
			{
				// The map must exist before UpdateItems, because AddItem writes into it.
				renderedItemsByData = new Dictionary<TItemData, TItem>();
				UpdateItems();
				dataProvider.OnDataSet += HandleDataSet;
				if(toggleButton != null)
				{
					toggleButton.onClick.AddListener(HandleToggleButtonClick);
				}
				HideList();
				// selectedData starts null, so this only sets the placeholder and header and
				// raises no OnValueChange.
				SetSelected(null);
				isRun = true;
			}
		}

		private void HandleDataSet()
		{
			ClearAllItems();
			UpdateItems();
		}

		private void UpdateItems()
		{
			List<TItemData> items = dataProvider.GetItemsData();
			foreach (TItemData item in items)
			{
				AddItem(item);
			}
		}

		protected void HandleToggleButtonClick()
		{
			InnerToggleList();
		}

		private void InnerToggleList()
		{
			listRoot.SetActive(!listRoot.activeSelf);
		}

		public void ToggleList()
		{
			InnerToggleList();
		}

		public void ShowList()
		{
			listRoot.SetActive(true);
		}

		public void HideList()
		{
			listRoot.SetActive(false);
		}

		public void SetSelected(TItemData itemData)
		{
			if(headerPlaceholder != null)
			{
				headerPlaceholder.SetActive(itemData == null);
			}
			if(headerItem != null)
			{
				headerItem.SetData(itemData);
			}
			// Reference comparison, so selecting the same object again refreshes the header
			// without raising OnValueChange.
			if(selectedData != itemData)
			{
				selectedData = itemData;
				OnValueChange?.Invoke(itemData);
			}
		}

		public TItemData GetSelected()
		{
			return selectedData;
		}

		public void ClearAllItems()
		{
			foreach (TItem item in renderedItemsByData.Values)
			{
				RecycleItem(item);
			}
			renderedItemsByData.Clear();
		}

		public void RemoveItem(TItemData itemData)
		{
			// The indexer throws KeyNotFoundException for data that was never added.
			TItem itemRendered = renderedItemsByData[itemData];
			RecycleItem(itemRendered);
			renderedItemsByData.Remove(itemData);
		}

		protected abstract void RecycleItem(TItem item);

		public void AddItem(TItemData itemData)
		{
			TItem item = CreateItem(itemsContainer.transform);
			item.SetData(itemData);
			item.OnTrigger += () => HandleItemTrigger(item);
			// Add throws ArgumentException for data already in the map, so duplicate entries in
			// the provider list fail here.
			renderedItemsByData.Add(itemData, item);
		}

		protected abstract TItem CreateItem(Transform container);

		protected void HandleItemTrigger(TItem item)
		{
			SetSelected(item.GetData());
			HideList();
		}
	}
}
