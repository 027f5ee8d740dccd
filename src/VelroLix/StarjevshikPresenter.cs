/*
 * Drives a trade window that mirrors the model's item list into a grid of slots under
 * _itemsContainer. Each slot is either an empty background from _pool or a pooled item view.
 * Initialize subscribes to the XML model; the first non-null answer resolves services and hooks
 * inventory clicks. Each answer then sets the description and hooks the race graphics, the
 * item-list subscription, the default empty grid and the sell button, each only once. Inventory
 * clicks go through the picker into _model.AddItem, clicking a grid item removes it again, and
 * each item-list update rebuilds the slots in place.
 */
using Prividex.Code.Common.Abstractions.UI.ItemWorks;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using VelroLix.XmlModels.Starjevshik;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Image = UnityEngine.UI.Image;

namespace VelroLix
{
	public class StarjevshikPresenter : MonoBehaviour, IService
	{
		[SerializeField]
		private GameObject _itemBackgroundPrototype;

		[SerializeField]
		private int _slotsInRow = 4;

		[SerializeField]
		private int _defaultRowsCount = 1;

		[SerializeField]
		private ConvergenceConnectorValue _convergence;

		[SerializeField]
		private StarjevshikModel _model;

		[SerializeField]
		private ItemPickerUtility _itemPicker;

		[SerializeField]
		private Transform _itemsContainer;

		[SerializeField]
		private GameObjectPool _pool;

		[SerializeField]
		private Button[] _closeWindowButtons;

		[SerializeField]
		private Button _sellButton;

		[SerializeField]
		private ActorRaceReactiveStatefulValue _heroRaceReactiveStateful;

		[SerializeField]
		private GameObject _gnomeGraphic;

		[SerializeField]
		private GameObject _humanGraphic;

		[SerializeField]
		private Sprite _humanTitle;

		[SerializeField]
		private Sprite _gnomeTitle;

		[SerializeField]
		private TextMeshProUGUI _descriptionText;

		[SerializeField]
		private Image _titleImage;


		/// <summary>
		/// One entry per grid slot, in display order. A null Item2 marks an empty background;
		/// otherwise Item1 is the wrapped item's GameObject.
		/// </summary>
		List<(GameObject, ItemWrapper)> _itemViews = new List<(GameObject, ItemWrapper)>();

		Root _xmlModel;
		IItemContextButtonClickNotifier _inventoryItemClickNotifier;
		IItemsFactory _itemsFactory;

		/// <summary>
		/// Subscription handles guarded by ??= in Initialize; Deinitialize disposes and nulls some
		/// of them so a later Initialize subscribes again.
		/// </summary>
		IDisposable _xmlModelCT;
		IDisposable _itemModelsCT;
		IDisposable _sellButtonCT;
		IDisposable _heroRaceCt;

		private void Start()
		{
			foreach (Button b in _closeWindowButtons)
				b.OnClickAsObservable().Subscribe(_ => _model.Close());
		}

		public void Initialize(Action onFinishCallback = null, params object[] arguments)
		{
			_xmlModelCT ??= _model.ModelXml.Where(a => a != null).Subscribe(answer =>
			{
				// Deinitialize nulls _xmlModel, so services are resolved again on the first answer
				// after each re-initialization.
				if (_xmlModel == null)
				{
					_inventoryItemClickNotifier = _convergence.Value.Ask<IItemContextButtonClickNotifier>();
					_inventoryItemClickNotifier.OnItemContextButtonClick += onInventoryItemClick;
					_itemsFactory = _convergence.Value.Ask<IItemsFactory>();
				}
				_xmlModel = answer;
				// The description is the third '|'-separated field of the parameter named
				// AvatarLnk_autobuy. First throws when no parameter has that name, and
				// components[2] needs at least two separators.
				string text = answer.Left_frame.Fv.Param.Where(p => p.Name == "AvatarLnk_autobuy").First().Value;
				string[] components = text.Split('|');
				_descriptionText.text = components[2];

				_heroRaceCt ??= _heroRaceReactiveStateful.ReactiveValue.Subscribe(race =>
				{
					// Dwarf shows the gnome graphic and title; any other race uses the human
					// title, and only Human turns on the human graphic.
					_gnomeGraphic.SetActive(race == ActorRace.Dwarf);
					_humanGraphic.SetActive(race == ActorRace.Human);
					_titleImage.sprite = race == ActorRace.Dwarf ? _gnomeTitle : _humanTitle;
					_titleImage.enabled = true;
				});
				_itemModelsCT ??= _model.ItemModels.Subscribe(onItemModelsUpdate);
				// Now lets init our item background prototypes.
				if (_itemViews.Count == 0)
					for (int i = 0; i < _slotsInRow * _defaultRowsCount; i++)
					{
						// Builds the default empty grid only while the slot list is empty; for
						// example, 4 slots times 1 row gives 4 backgrounds.
						GameObject view = _pool.GetNewInstanceOf(_itemBackgroundPrototype);
						view.transform.SetParent(_itemsContainer.transform);
						view.transform.localPosition = Vector3.one;
						view.transform.localScale = Vector3.one;
						view.transform.localRotation = Quaternion.identity;
						view.SetActive(true);
						_itemViews.Add((view, null));
					}
				_sellButtonCT ??= _sellButton.OnClickAsObservable().Subscribe(_ =>
				{
					_model.Sell();
				});
			});

		}

		public void Deinitialize(Action onFinishCallback = null, params object[] arguments)
		{
			_itemPicker.Destroy();
			if (_inventoryItemClickNotifier != null)
				_inventoryItemClickNotifier.OnItemContextButtonClick -= onInventoryItemClick;
			_inventoryItemClickNotifier = null;
			_xmlModel = null;
			_itemsFactory = null;

			_itemModelsCT?.Dispose();
			_itemModelsCT = null;
			_heroRaceCt?.Dispose();
			_heroRaceCt = null;
			_xmlModelCT?.Dispose();
			_xmlModelCT = null;
		}

		private void onInventoryItemClick(IItem item)
		{
			// Both callbacks add the chosen amount of the clicked item; the picker decides which
			// one runs, based on the stack size.
			Action<int> lessThanTwoAmountCallback = (a) =>
			{
				_model.AddItem(item.Model, amount: a);
			};

			Action<int> moreThanTwoAmountCallback = (a) =>
			{
				_model.AddItem(item.Model, amount: a);
			};

			_itemPicker.OnItemClick(item, lessThanTwoAmountCallback, moreThanTwoAmountCallback);
		}

		void returnItemToInventory(IItem tradeItem)
		{
			// Clicking a traded item removes its whole current amount from the model.
			_model.RemoveItem(tradeItem.Model, tradeItem.Model.Amount);
		}

		void onItemModelsUpdate(IItemModel[] models)
		{
			// Walks the models and the slots side by side: a matching item keeps its view, and any
			// other slot is replaced by a new item view. It then trims or blanks the leftover
			// slots, pads to whole rows and adds a spare row when every slot is filled.
			_sellButton.interactable = models.Length > 0;

			int index = 0;

			while (index < models.Length)
			{
				IItemModel itemModel = models[index];

				// new item
				if (index >= _itemViews.Count)
				{
					// Appends past the end of the list when there are more models than slots.
					ItemWrapper wrapper = getItemView(itemModel, index + 1);// inner indices is shifted by one - first child is background prototype
					_itemViews.Add((wrapper.Item.GameObject, wrapper));
					index++;
					continue;
				}

				// item exists at this point

				if (_itemViews[index].Item2 != null
					&& itemModel.IsTheSameAs(_itemViews[index].Item2.Item.Model))// is the same - just update its amount
				{
					// A matching item keeps its view, and only its amount is copied from the new
					// model.
					_itemViews[index].Item2.Item.Model.Amount = itemModel.Amount;
					index++;
					continue;
				}

				// has to remove existing item

				(GameObject, ItemWrapper) itemInfo = _itemViews[index];

				if (itemInfo.Item2 == null)
				{
					// A background slot is returned to the pool; an item slot is released before
					// its replacement is built at the same index.
					itemInfo.Item1.SetActive(false);
					_pool.ReturnInstanceToPool(_itemBackgroundPrototype, itemInfo.Item1);
				}
				else
					itemInfo.Item2.ReleaseToPool();

				ItemWrapper newWrapper = getItemView(itemModel, index + 1);// inner indices is shifted by one - first child is background prototype

				_itemViews[index] = (newWrapper.Item.GameObject, newWrapper);

				index++;
			}

			// means the cells in end of list are redundant and should be removed
			for (; index < _itemViews.Count; index++)
			{
				(GameObject, ItemWrapper) itemInfo = _itemViews[index];

				// For slots left over after the models run out, those beyond the default grid are
				// removed, and item slots inside it turn back into backgrounds. index-- offsets
				// RemoveAt so the same position is checked again. For example, with a 4-slot
				// default, 2 models and 6 item slots, slots 2 and 3 become backgrounds and slots 4
				// and 5 are removed.
				if (itemInfo.Item2 != null)
				{
					itemInfo.Item2.OnClick -= returnItemToInventory;
					itemInfo.Item2.ReleaseToPool();
					if (index >= _slotsInRow * _defaultRowsCount)
					{
						_itemViews.RemoveAt(index--);
					}
					else
					{
						GameObject view = _pool.GetNewInstanceOf(_itemBackgroundPrototype);
						view.transform.SetParent(_itemsContainer.transform);
						view.transform.localPosition = Vector3.one;
						view.transform.localScale = Vector3.one;
						view.transform.localRotation = Quaternion.identity;
						view.SetActive(true);
						_itemViews[index] = (view, null);
					}
				}
				else if (index >= _slotsInRow * _defaultRowsCount)
				{
					_itemViews[index].Item1.SetActive(false);
					_pool.ReturnInstanceToPool(_itemBackgroundPrototype, _itemViews[index].Item1);
					_itemViews.RemoveAt(index--);
				}
			}

			// now need to check if we have enough redundant cells to fill every row
			int rowContentsCount = (_itemViews.Count / _slotsInRow + (_itemViews.Count % _slotsInRow == 0 ? 0 : 1)) * _slotsInRow;

			// index equals the slot count here, so this appends backgrounds up to the rounded-up
			// row total; for example, 5 slots with 4 per row gives (1+1)*4 = 8, so 3 are added.
			for (; index < rowContentsCount; index++)
			{
				GameObject view = _pool.GetNewInstanceOf(_itemBackgroundPrototype);
				view.transform.SetParent(_itemsContainer.transform);
				view.transform.localPosition = Vector3.one;
				view.transform.localScale = Vector3.one;
				view.transform.localRotation = Quaternion.identity;
				view.SetActive(true);
				_itemViews.Add((view, null));
			}

			// now also must make sure there are is at least one free row
			if (_itemViews.Count == models.Length && models.Length > 0)
			{
				// When every slot holds an item, one full row of empty slots is appended; for
				// example, 8 models in 8 slots grow to 12. An empty model list adds nothing here.
				for (index = 0; index < _slotsInRow; index++)
				{
					GameObject view = _pool.GetNewInstanceOf(_itemBackgroundPrototype);
					view.transform.SetParent(_itemsContainer.transform);
					view.transform.localPosition = Vector3.one;
					view.transform.localScale = Vector3.one;
					view.transform.localRotation = Quaternion.identity;
					view.SetActive(true);
					_itemViews.Add((view, null));
				}
			}
		}

		ItemWrapper getItemView(IItemModel model, int indexOfSibling)
        {
			// Takes a pooled item, assigns the model, resets its local transform at the given
			// sibling position, adds the cursor behaviour and wraps it so a click returns the item
			// to the inventory.
			IItem itemView = _itemsFactory.ProduceRegularItemFromPool();
			itemView.Model = model;
			itemView.GameObject.transform.SetParent(_itemsContainer);
			itemView.GameObject.transform.localPosition = Vector3.zero;
			itemView.GameObject.transform.localScale = Vector3.one;
			itemView.GameObject.transform.localRotation = Quaternion.identity;
			itemView.GameObject.transform.SetSiblingIndex(indexOfSibling);// 0 child is background
			itemView.GameObject.AddComponent<PointerMouseCursorBehaviour>();

			var wrapper = new ItemWrapper(itemView);
			wrapper.OnClick += returnItemToInventory;

			return wrapper;
		}
	}
}
