/*
 * Shows the inventory as a virtualized grid: only models whose cell overlaps the viewport get a
 * pooled item object from the items factory, and all others are returned to the pool. Widget input
 * is relayed outward as this view's own events. SetModel subscribes to the inventory model's
 * events and queues most rebuilds on the QueueProcessor as coroutines, so clears, adds and
 * refilters run in the order they arrive. Each rebuild refilters allItemModels, sorts the result,
 * places dummy slots, resizes the container and then recomputes visibility. The factory must be
 * set before queued work that shows or pools items runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Prividex.Code.Common;
using Prividex.Code.Common.EnumsAndConstants.Item;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.Settings;
using Prividex.Code.Common.Abstractions.UI.ItemWorks;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using Prividex.Code.Common.Structs;
using Prividex.Code.Common.UI.Tabs;
using Prividex.Code.Common.Utils;
using Prividex.Code.Modules.UI.Inventory.Abstractions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using ConvergedMonoBehaviour = com.rensavik.Unity.Converged.ConvergedMonoBehaviour;

namespace Prividex.Code.Modules.UI.Inventory
{
	/// <summary>
	/// Awake fetches this QueueProcessor with GetComponent, so the attribute keeps it present on
	/// the same object.
	/// </summary>
	[RequireComponent( typeof( QueueProcessor ) )]
	// ReSharper disable once ClassNeverInstantiated.Global
	public class InventoryView : ConvergedMonoBehaviour
	{
		[SerializeField] private GameObject lightInventory;
		[SerializeField] private GameObject darkInventory;

		internal event OnItemClickDelegate OnItemClick;
		internal delegate void OnItemClickDelegate( IItem item );

		internal event OnItemLongPressPreprocessDelegate OnItemLongPressPreprocess;
		internal delegate void OnItemLongPressPreprocessDelegate( PointerEventData pointerEventData, IItem item );

		internal event OnTabActivationDelegate OnTabActivationByUserInput;
		internal delegate void OnTabActivationDelegate( Tab activatedTab );

		internal event OnMiscellaneousFilterChangeDelegate OnMiscellaneousFilterChange;
		internal delegate void OnMiscellaneousFilterChangeDelegate( ItemTags filterTag, bool isSelected );

		internal event OnSearchInputValueChangeDelegate OnSearchInputValueChange;
		internal delegate void OnSearchInputValueChangeDelegate( string newValue );

		internal event OnRarityFilterChangeDelegate OnRarityFilterChange;
		internal delegate void OnRarityFilterChangeDelegate( ItemTags filterTag, bool isSelected );

		internal event Action OnClearFiltersButtonClick;

		internal event Action OnScrollChange;

		internal event Action OnItemsAdded;
		internal event Action OnItemRemoved;
		internal event OnItemClickDelegate OnItemContextButtonClick;

		/// <summary>
		/// One instance is reused as the final yield of each coroutine in this class.
		/// </summary>
		private QueueProcessor.DontYield dontYield;
		private GameObject currentInventory;
		private InventoryBindings bindings;
		private InventoryModel inventoryModel;
		/// <summary>
		/// allItemModels holds every added model, passedFiltersItemModels is its filtered and
		/// sorted subset in display order, and the map holds only the models that currently have a
		/// live item object.
		/// </summary>
		private List<IItemModel> allItemModels;
		private Dictionary<IItemModel, IItem> itemModelToVisibleItemMap;
		private List<IItemModel> passedFiltersItemModels;
		private RectTransform containerTransform;
		private GridLayoutGroup gridLayout;
		private Vector2 gridSpacing;
		private RectOffset gridPadding;
		private Vector2 gridSize;
		/// <summary>
		/// A float, so that i / columns in the layout math is not integer division.
		/// </summary>
		private float columns;
		private Rect viewportRect;
		private List<GameObject> dummies;
		private QueueProcessor queue;
		/// <summary>
		/// When set, the next UpdateContainerHeight restores the saved scroll position for the
		/// active tab and then clears the flag.
		/// </summary>
		private bool needToLoadScrollPosition;
		/// <summary>
		/// Read by UpdateItemsVisibility to turn the scroll position into a pixel offset, so it
		/// must be updated before visibility is recomputed.
		/// </summary>
		private float containerHeight;
		private IItemsFactory itemsFactory;
		private string capacityHintFormat;
		/// <summary>
		/// The active tab's tag is appended, so each tab keeps its own saved scroll position.
		/// </summary>
		private const string ScrollPositionPrefName = "InventoryScrollPosition_";

		protected override void Awake()
		{
			base.Awake();

			queue = GetComponent<QueueProcessor>();
			dontYield = new QueueProcessor.DontYield();

			ISettings settings = Convergence.Ask<ISettings>();

			// The light layout is chosen here, and every binding and grid metric below is read
			// from whichever layout is current.
			bool isLightInventorySelected = true;

			lightInventory.SetActive( isLightInventorySelected );
			darkInventory.SetActive( !isLightInventorySelected );

			currentInventory = isLightInventorySelected ? lightInventory : darkInventory;

			bindings = currentInventory.GetComponent<InventoryBindings>();
			// The viewport rect is cached once, so visibility tests use the size it has at Awake.
			viewportRect = bindings.Viewport.rect;
			capacityHintFormat = Convergence.Ask<IRawLocalizationDataProvider>()
					.GetLocalizedString( "backpack.capacity_hint_2" );

			containerTransform = bindings.ItemsContainer.GetComponent<RectTransform>();

			// The grid metrics are cached because item positions are computed by hand instead of
			// by the layout group.
			gridLayout = bindings.ItemsContainer.GetComponent<GridLayoutGroup>();
			gridSpacing = gridLayout.spacing;
			gridPadding = gridLayout.padding;
			gridSize = gridLayout.cellSize;
			columns = gridLayout.constraintCount;

			itemModelToVisibleItemMap = new Dictionary<IItemModel, IItem>();
			allItemModels = new List<IItemModel>();
			passedFiltersItemModels = new List<IItemModel>();
			dummies = new List<GameObject>();

			bindings.ClearFiltersButton.onClick.AddListener( () => { OnClearFiltersButtonClick?.Invoke(); } );

			bindings.TabGroup.OnTabActivation += (
					Tab tab ) => { OnTabActivationByUserInput?.Invoke( tab ); }
			;

			bindings.SearchInput.onValueChanged.AddListener(
					( string newValue ) => { OnSearchInputValueChange?.Invoke( newValue ); }
			);

			bindings.WholeInventoryFilter.onValueChanged.AddListener(
					( bool isSelected ) =>
					{
						OnMiscellaneousFilterChange?.Invoke( ItemTags.FilterWholeInventory, isSelected );
					}
			);

			bindings.ExpiryCheckbox.onValueChanged.AddListener(
					( bool isSelected ) =>
					{
						OnMiscellaneousFilterChange?.Invoke( ItemTags.Expires, isSelected );
					}
			);

			bindings.ScrollRect.onValueChanged.AddListener( HandleScrollChange );

			foreach ( Toggle toggle in bindings.RarityFilterToggles )
			{
				// The tag is copied into a local inside the loop, so each toggle's listener
				// reports its own tag.
				ItemTags filterTag = toggle.GetComponent<IItemTagImplementation>().ItemTag;
				toggle.onValueChanged.AddListener(
						( bool isSelected ) => { OnRarityFilterChange?.Invoke( filterTag, isSelected ); }
				);
			}
		}

		internal void SetModel( InventoryModel newInventoryModel )
		{
			// The model's events are subscribed below, so a second call would double every
			// handler. A second call throws instead.
			if ( inventoryModel != null )
				throw new Exception( "Inventory model should not be set twice, sorry." );

			needToLoadScrollPosition = true;

			inventoryModel = newInventoryModel;

			inventoryModel.OnItemsAdded +=
					( List<IItemModel> itemModels ) => queue.Enqueue( AddItems( itemModels ) );

			// Removal uses StartCoroutine instead of the queue. All of its work happens before its
			// first yield, so it takes effect at once and is not ordered behind queued adds.
			inventoryModel.OnItemRemoved += ( IItemModel itemModel ) => StartCoroutine( RemoveItem( itemModel ) );
			// This subscription comes before the refilter one, so the flag is already set when the
			// queued refilter resizes the container and loads the new tab's position.
			inventoryModel.OnActiveTabTagChange += () => needToLoadScrollPosition = true;

			inventoryModel.OnActiveTabTagChange += () => queue.Enqueue( RefilterAllItemsAndRepositionCoroutine() );
			inventoryModel.OnBeforePrimaryDataSet += () => queue.Enqueue( RemoveAllItemsBeforeAdding() );

			inventoryModel.OnMiscellaneousFilterChange += () =>
			{
				UpdateFilterVisuals();
				queue.Enqueue( RefilterAllItemsAndRepositionCoroutine() );
			};

			inventoryModel.OnRarityFilterChange += () =>
			{
				UpdateFilterVisuals();
				queue.Enqueue( RefilterAllItemsAndRepositionCoroutine() );
			};

			inventoryModel.OnSearchValueChange += () =>
			{
				UpdateFilterVisuals();
				queue.Enqueue( RefilterAllItemsAndRepositionCoroutine() );
			};

			inventoryModel.OnFiltersClear += () =>
			{
				queue.Enqueue( RefilterAllItemsAndRepositionCoroutine() );
				UpdateFilterVisuals();
			};

			// These calls set the widgets without raising their change events, so the initial sync
			// does not echo back to the model.
			UpdateFilterVisuals();
			UpdateActiveTab();

			List<IItemModel> itemModels = inventoryModel.GetItemsWithTags();

			// The initial fill goes through the queue like later adds. An empty list queues
			// nothing.
			if ( itemModels.Any() )
				queue.Enqueue( AddItems( itemModels ) );
		}

		private IEnumerator RemoveAllItemsBeforeAdding()
		{
			// The values are copied to a list first, because each item is returned to the pool
			// while the map still holds it. Dummies are left in place here.
			itemModelToVisibleItemMap.Values.ToList().ForEach(
					( IItem item ) => itemsFactory.ReturnItemToPool( item )
			);

			itemModelToVisibleItemMap.Clear();
			allItemModels.Clear();
			passedFiltersItemModels.Clear();

			yield return dontYield;
		}

		private IEnumerator RemoveItem( IItemModel itemModel )
		{
			// A model that is not currently on screen has no item object, but it is still dropped
			// from allItemModels below.
			if ( itemModelToVisibleItemMap.ContainsKey( itemModel ) )
			{
				IItem itemToRemove = itemModelToVisibleItemMap[itemModel];
				itemModelToVisibleItemMap.Remove( itemModel );
				itemsFactory.ReturnItemToPool( itemToRemove );
			}

			allItemModels.Remove( itemModel );
			RefilterAllItemsAndReposition();
			UpdateCapacityAndDummies();

			OnItemRemoved?.Invoke();

			yield return dontYield;
		}

		private void UpdateFilterVisuals()
		{
			// The WithoutNotify setters keep this sync from re-raising the input events wired up
			// in Awake.
			bindings.SearchInput.SetTextWithoutNotify( inventoryModel.ItemNameFilter );

			bindings.WholeInventoryFilter.SetIsOnWithoutNotify(
					inventoryModel.MiscellaneousFilterTags.Contains( ItemTags.FilterWholeInventory )
			);

			bindings.ExpiryCheckbox.SetIsOnWithoutNotify(
					inventoryModel.MiscellaneousFilterTags.Contains( ItemTags.Expires )
			);

			foreach ( Toggle toggle in bindings.RarityFilterToggles )
			{
				ItemTags filterTag = toggle.GetComponent<IItemTagImplementation>().ItemTag;
				toggle.SetIsOnWithoutNotify( inventoryModel.RarityFilterTags.Contains( filterTag ) );
			}
		}

		private void HandleScrollChange( Vector2 newValue )
		{
			// The position is saved on every scroll change, under the key of the tab active at
			// that moment.
			SaveScrollPositionToPrefs();
			UpdateItemsVisibility();
			OnScrollChange?.Invoke();
		}

		private void UpdateItemsVisibility()
		{
			// The keys are copied to a list because entries are removed during the loop. This pass
			// drops items whose models no longer pass the filters.
			foreach ( IItemModel itemModel in itemModelToVisibleItemMap.Keys.ToList() )
			{
				if ( !passedFiltersItemModels.Contains( itemModel ) )
				{
					itemsFactory.ReturnItemToPool( itemModelToVisibleItemMap[itemModel] );
					itemModelToVisibleItemMap.Remove( itemModel );
				}
			}

			// One means scrolled to the top and zero means the bottom.
			float normalizedPosition = bindings.ScrollRect.verticalNormalizedPosition;

			// i is one-based. With 4 columns and i = 6, row = ceil(1.5) = 2 and column = 6 - 1 * 4
			// = 2, which become row 1 and column 1 after the decrement.
			for ( int i = 1; i <= passedFiltersItemModels.Count; i++ )
			{
				IItemModel model = passedFiltersItemModels[i - 1];

				float row = Mathf.Ceil( i / columns );
				float column = i - ( row - 1 ) * columns;

				row -= 1;
				column -= 1;

				// x grows rightward from the left padding, and y goes negative downward from the
				// top padding.
				Vector3 normalLocalPosition = new Vector3(
						gridSize.x * column + gridSpacing.x * column + gridPadding.left,
						gridSize.y * -row - gridSpacing.y * row - gridPadding.top
				);

				// The cell is moved by the scrolled distance, (containerHeight - viewport height)
				// * (1 - normalizedPosition). For example, 1000 and 400 at position 0.5 give 300.
				// Subtracting the cell height makes the rect start at the cell's bottom edge.
				Rect itemCanvasRect = new Rect(
						new Vector2(
								normalLocalPosition.x,
								normalLocalPosition.y
								+ ( containerHeight - viewportRect.height ) * ( 1 - normalizedPosition )
								- gridSize.y
						),
						gridSize
				);

				// item stays null when the model has no live object.
				itemModelToVisibleItemMap.TryGetValue( model, out IItem item );

				if ( itemCanvasRect.Overlaps( viewportRect ) )
				{
					// A newly produced item is parented, wired to forward its click, long-press
					// and context-button events, and recorded in the map.
					if ( item == null )
					{
						item = itemsFactory.ProduceRegularItemFromPool( model );
						item.GameObject.SetActive( true );

						item.GameObject.transform.SetParent( containerTransform, false );

						item.View.OnClick += () => { OnItemClick?.Invoke( item ); };

						item.View.OnLongPressPreprocess += ( PointerEventData pointerEventData ) =>
								{
									OnItemLongPressPreprocess?.Invoke( pointerEventData, item );
								};

						item.GameObject.GetComponent<IItemContextButtonClickNotifier>().OnItemContextButtonClick +=
								( IItem clickedItem ) => { OnItemContextButtonClick?.Invoke( clickedItem ); };

						itemModelToVisibleItemMap.Add( model, item );
					}

					// The position is reapplied on every pass, so items already on screen follow
					// reordering.
					item.GameObject.transform.localPosition = normalLocalPosition;
				}
				else
				{
					if ( item != null )
					{
						itemsFactory.ReturnItemToPool( item );
						itemModelToVisibleItemMap.Remove( model );
					}
				}
			}
		}

		/// <summary>
		/// Uses the same one-based row and column math as UpdateItemsVisibility. Dummies are placed
		/// with it after the last filtered item.
		/// </summary>
		private void AddGameObjectToLayout( GameObject itemGameObject, int positionNumber )
		{
			RectTransform itemRectTransform = itemGameObject.GetComponent<RectTransform>();

			itemRectTransform.SetParent( containerTransform, false );

			float row = Mathf.Ceil( positionNumber / columns );
			float column = positionNumber - ( row - 1 ) * columns;

			row -= 1;
			column -= 1;

			Vector3 normalLocalPosition = new Vector3(
					gridSize.x * column + gridSpacing.x * column + gridPadding.left,
					gridSize.y * -row - gridSpacing.y * row - gridPadding.top
			);

			itemRectTransform.localPosition = normalLocalPosition;
		}

		private void SaveScrollPositionToPrefs()
		{
			PlayerPrefs.SetFloat(
					ScrollPositionPrefName + bindings.TabGroup.CurrentlyActiveTab.GetComponent<IItemTagImplementation>()
							.ItemTag.ToString(),
					bindings.ScrollRect.verticalNormalizedPosition
			);
		}

		private float LoadScrollPositionFromPrefs()
		{
			// The fallback of 1 opens a tab at the top when it has no saved value.
			return PlayerPrefs.GetFloat(
					ScrollPositionPrefName + bindings.TabGroup.CurrentlyActiveTab.GetComponent<IItemTagImplementation>()
							.ItemTag.ToString(),
					1
			);
		}

		public void SetItemsFactory( IItemsFactory factory )
		{
			itemsFactory = factory;
		}

		private IEnumerator AddItems( IEnumerable<IItemModel> itemModels )
		{
			// Adding is time-sliced: when more than 1/30 s has passed since the last yield, the
			// partial result is sorted and the dummies updated, then the coroutine yields a frame
			// and restarts the timer.
			float startTime = Time.realtimeSinceStartup;

			foreach ( IItemModel itemModel in itemModels )
			{
				allItemModels.Add( itemModel );
				ApplyFiltersToItemModel( itemModel );

				float elapsed = Time.realtimeSinceStartup - startTime;
				if ( elapsed > 1.0f / 30 )
				{
					SortItemModelsPastFilters();
					UpdateCapacityAndDummies();

					yield return null;

					startTime = Time.realtimeSinceStartup;
				}
			}

			// The container size and visibility are computed only once, after every model is in.
			SortItemModelsPastFilters();
			UpdateCapacityAndDummies();
			UpdateContainerHeight();
			UpdateItemsVisibility();
			UpdateNewItemsTabsMarks();

			OnItemsAdded?.Invoke();

			yield return dontYield;
		}

		private void ApplyFiltersToItemModel( IItemModel itemModel )
		{
			// A model passes if it matches the active tab or the whole-inventory filter, and also
			// any selected rarity, the name search and the expiry filter.
			bool passedActiveTabFilter = itemModel.CheckTag( inventoryModel.ActiveTabTag );

			bool passedWholeInventoryFilter = inventoryModel.MiscellaneousFilterTags.Contains( ItemTags.FilterWholeInventory )
											&& itemModel.CheckTag( ItemTags.FilterWholeInventory );

			bool passedRarityFilter = false;

			// No selected rarity means the rarity filter lets every model through.
			if ( !inventoryModel.RarityFilterTags.Any() )
			{
				passedRarityFilter = true;
			}
			else
			{
				foreach ( ItemTags itemTags in inventoryModel.RarityFilterTags )
				{
					if ( itemModel.CheckTag( itemTags ) )
					{
						passedRarityFilter = true;
						break;
					}
				}
			}

			// An empty search passes everything. Otherwise it is a case-insensitive substring
			// match on the title.
			bool passedSearchNameFilter =
					( string.IsNullOrEmpty( inventoryModel.ItemNameFilter ) )
					|| itemModel.Title.ToLower().Contains( inventoryModel.ItemNameFilter.ToLower() );

			bool passedWithExpiryFilter = !inventoryModel.MiscellaneousFilterTags.Contains( ItemTags.Expires )
										  || itemModel.CheckTag( ItemTags.Expires );

			bool passedAllFilters = ( passedActiveTabFilter || passedWholeInventoryFilter ) && passedRarityFilter
									&& passedSearchNameFilter && passedWithExpiryFilter;

			if ( passedAllFilters )
				passedFiltersItemModels.Add( itemModel );
		}

		private void SortItemModelsPastFilters()
		{
			// Models are ordered by tab, then by SortNumber.
			passedFiltersItemModels = passedFiltersItemModels.OrderBy( ( itemModel ) => itemModel.Tab )
					.ThenBy( ( itemModel ) => itemModel.SortNumber ).ToList();

			// With the expiry filter on, models are re-sorted by expiry. OrderBy is stable, so
			// ties keep their tab and SortNumber order.
			if ( inventoryModel.MiscellaneousFilterTags.Contains( ItemTags.Expires ) )
			{
				passedFiltersItemModels = passedFiltersItemModels.OrderBy( ( itemModel ) => itemModel.Expire )
						.ToList();
			}
		}

		private void UpdateCapacityAndDummies()
		{
			// Old dummies are parked back under the pool container, where the loop below can reuse
			// them.
			foreach ( GameObject dummy in dummies )
			{
				dummy.transform.SetParent( bindings.ItemDummiesPoolContainer.transform );
			}

			dummies.Clear();

			// While any filter is active, no dummies are shown, and the method returns before
			// touching the capacity hint, so the hint keeps its previous state.
			if ( !string.IsNullOrEmpty( inventoryModel.ItemNameFilter )
				 || inventoryModel.RarityFilterTags.Any()
				 || inventoryModel.MiscellaneousFilterTags.Any() )
			{
				return;
			}

			if ( inventoryModel.TabFullness.TryGetValue(
					inventoryModel.ActiveTabTag,
					out CurrentTotalInt capacity
			) )
			{
				if ( capacity.Total > 0 )
				{
					bindings.CapacityHint.GetModel().Text = capacityHintFormat.Replace(
							"%CURRENT%",
							capacity.Current.ToString()
					).Replace( "%TOTAL%", capacity.Total.ToString() );

					bindings.CapacityHintGameObject.SetActive( true );
				}
				else
				{
					bindings.CapacityHintGameObject.SetActive( false );
				}

				// One dummy is added per unit of Difference. Zero or a negative value adds none.
				int diff = capacity.Difference;
				int itemsCount = passedFiltersItemModels.Count;

				for ( int i = 0; i < diff; i++ )
				{
					GameObject dummy;

					// Each reused dummy is reparented into the grid by AddGameObjectToLayout, so
					// the next GetChild(0) returns a different one.
					if ( bindings.ItemDummiesPoolContainer.transform.childCount > 0 )
					{
						dummy = bindings.ItemDummiesPoolContainer.transform.GetChild( 0 ).gameObject;
					}
					else
					{
						dummy = GameObject.Instantiate( bindings.ItemDummySlotPrefab );
					}

					// Pre-increment places the first dummy right after the last filtered item.
					AddGameObjectToLayout( dummy, ++itemsCount );
					dummies.Add( dummy );
				}
			}
			else
			{
				bindings.CapacityHintGameObject.SetActive( false );
			}
		}

		private IEnumerator RefilterAllItemsAndRepositionCoroutine()
		{
			RefilterAllItemsAndReposition();
			yield return dontYield;
		}

		private void RefilterAllItemsAndReposition()
		{
			// The filtered list is rebuilt from scratch from allItemModels.
			passedFiltersItemModels.Clear();

			foreach ( IItemModel itemModel in allItemModels )
			{
				ApplyFiltersToItemModel( itemModel );
			}

			SortItemModelsPastFilters();
			UpdateCapacityAndDummies();
			UpdateContainerHeight();
			UpdateItemsVisibility();
		}

		private void UpdateContainerHeight()
		{
			float? normalPositionToLoad = null;

			if ( needToLoadScrollPosition )
			{
				needToLoadScrollPosition = false;
				normalPositionToLoad = LoadScrollPositionFromPrefs();
			}

			// Rows count dummies too. For example, 10 items and 2 dummies in 4 columns give 3 rows
			// and a height of 3 cells + top padding + 2 spacings.
			float rowsCount = Mathf.Ceil( ( passedFiltersItemModels.Count + dummies.Count ) / columns );

			// Zero rows would give top padding minus one spacing, which could be negative, so the
			// height is clamped at zero.
			containerHeight = Mathf.Max(
					0,
					rowsCount * gridLayout.cellSize.y + gridPadding.top + gridSpacing.y * ( rowsCount - 1 )
			);

			containerTransform.SetSizeWithCurrentAnchors( RectTransform.Axis.Vertical, containerHeight );

			// The saved position is applied after resizing, so it maps onto the new content
			// height.
			if ( normalPositionToLoad != null )
			{
				bindings.ScrollRect.verticalNormalizedPosition = ( float ) normalPositionToLoad;
			}
		}

		private void UpdateActiveTab()
		{
			List<Tab> tabs = bindings.TabGroup.GetRegisteredTabs();

			// Expects a registered tab whose tag equals the model's ActiveTabTag.
			Tab activeTab = tabs.Find(
					( Tab tab ) => tab.GetComponent<IItemTagImplementation>().ItemTag == inventoryModel.ActiveTabTag
			);

			activeTab.Activate( false );
		}

		/// <summary>
		/// Marks the models whose ids the new items marker holds, and each tab that has one of them.
		/// </summary>
		internal void UpdateNewItemsTabsMarks()
		{
			List<long> newItemsIds = Convergence.Ask<INewInventoryItemsMarker>().GetNewItemsIdsList();
			// Each model's flag is set on every call, so models no longer in the list also lose
			// their mark.
			allItemModels.ForEach( ( IItemModel itemModel ) => itemModel.IsMarkedAsNew = newItemsIds.Contains( itemModel.Id ) );

			foreach ( Tab tab in bindings.TabGroup.GetRegisteredTabs() )
			{
				InventoryTabBindings tabBindings = tab.GetComponent<InventoryTabBindings>();
				// A tab shows the mark if any new model carries that tab's tag.
				tabBindings.NewItemMark.SetActive( allItemModels.Exists(
						( IItemModel itemModel ) => itemModel.IsMarkedAsNew && itemModel.CheckTag( tabBindings.TagImplementation.ItemTag ) ) );
			}
		}

		internal IEnumerable<IItem> GetVisibleItems()
		{
			// Returns a copy, so the caller's list is unaffected when visibility changes later.
			return itemModelToVisibleItemMap.Values.ToList();
		}

		internal void PrepareToClose()
		{
			// The queue and coroutines are stopped first, so no pending add or refilter can
			// produce new items after the pool is refilled.
			queue.StopQueueProcessor();
			queue.Clear();
			StopAllCoroutines();

			itemModelToVisibleItemMap?.Values.ToList().ForEach(
					( IItem item ) => itemsFactory.ReturnItemToPool( item )
			);

			itemModelToVisibleItemMap?.Clear();
		}
	}
}
