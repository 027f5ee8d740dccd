/*
 * Shows one trade side's offered items in a container that always keeps at least 12 slots.
 * _itemModels and _itemViews are parallel lists: a null model pairs with a plain background
 * placeholder from the pool, and a non-null model pairs with an item view from the items factory.
 * Initialize builds the first 12 placeholders once and subscribes to the side's item and user
 * streams. Each item update diffs the new array against the slots one index at a time, and for our
 * own side a click on an item returns it to the inventory.
 */
using System;
using System.Collections.Generic;
using Prividex.Code.Common.Abstractions.UI.ItemWorks;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using UniRx;
using UnityEngine;
using TMPro;

namespace VelroLix
{
    public class TradingMiniViewPresenter : MonoBehaviour, IService
    {
        #region Transform configuring

        [SerializeField] private TradeUserType _type;

        #endregion

        #region Model configuring

        [SerializeField] private TradeNewModel _model;

        #endregion

        #region Data view configuring

        [SerializeField] private GameObject _itemBackgroundPrototype;
        [SerializeField] private GameObject _itemsContainer;
        [SerializeField] private GameObjectPool _pool;

        [SerializeField] private ConvergenceConnectorValue _convergence;

        [SerializeField] private TextMeshProUGUI _nickname;
        
        [SerializeField] private TradelikePresenter _tradePresenter;

        #endregion

        #region Business configuring

        private IItemsFactory _itemsFactory;
        /// <summary>
        /// Slot i of both lists always describes the same slot; every add, replace and remove below
        /// touches both lists together.
        /// </summary>
        private List<IItemModel> _itemModels = new List<IItemModel>();
        private List<(GameObject, ItemWrapper)> _itemViews = new List<(GameObject, ItemWrapper)>();

        #endregion

        #region Binding

        private IDisposable _usersCt;
        private IDisposable _itemsCt;

        #endregion

        #region IService implementation

        public void Initialize(Action onFinishCallback = null, params object[] arguments)
        {
            // The placeholders are built only when the lists are empty, so views kept from an
            // earlier Initialize are reused rather than duplicated.
            if (_itemViews.Count == 0)
            {
                for (int i = 0; i < 12; i++)
                {
                    var go = _pool.GetNewInstanceOf(_itemBackgroundPrototype);
                    go.transform.SetParent(_itemsContainer.transform);
                    go.transform.localPosition = Vector3.one;
                    go.transform.localRotation = Quaternion.identity;
                    go.transform.localScale = Vector3.one;
                    go.SetActive(true);

                    _itemViews.Add((go, null));
                    _itemModels.Add(null);
                }
            }

            _itemsFactory = _convergence.Value.Ask<IItemsFactory>();
            // Both subscriptions are created together, so _itemsCt alone guards against
            // subscribing twice.
            if (_itemsCt == null)
            {
                _itemsCt = (_type == TradeUserType.We ? _model.OurItems : _model.TheirItems).Subscribe(onItemsCame);
                _usersCt = (_type == TradeUserType.We ? _model.We : _model.NotWe).Subscribe(user => _nickname.text = user.Name);
            }
        }

        public void Deinitialize(Action onFinishCallback = null, params object[] arguments)
        {
            _itemsCt?.Dispose();
            _itemsCt = null;
            
            _usersCt?.Dispose();
            _usersCt = null;
            
            _itemsFactory = null;
        }

        /// <summary>
        /// The first loop fills slots 0 to models.Length - 1, and the second loop clears or trims
        /// every slot after that.
        /// </summary>
        private void onItemsCame(IItemModel[] models)
        {
            int i = 0;
            while (i < models.Length)
            {
                var model = models[i];
                
                // An incoming array longer than the slot list grows both lists with a new item
                // view.
                if (i >= _itemModels.Count)
                {
                    var item = getItemView(model, i + 1);
                    _itemModels.Add(model);
                    _itemViews.Add((item.Item.GameObject, item));
                    i++;
                    continue;
                }
                
                IItemModel oldModel = _itemModels[i];
                
                // When the model matches the one already in the slot, the view is kept and only
                // the amount is copied onto the stored model.
                if (model.IsTheSameAs(oldModel))
                {
                    oldModel.Amount = model.Amount;
                    i++;
                    continue;
                }
                
                var old = _itemViews[i];

                // A slot whose wrapper is null holds a placeholder, which goes back to the pool;
                // otherwise the item view is released to its own pool before it is replaced.
                if (old.Item2 == null)
                {
                    old.Item1.SetActive(false);
                    _pool.ReturnInstanceToPool(_itemBackgroundPrototype, old.Item1);
                }
                else
                {
                    old.Item2.ReleaseToPool();
                }

                var newItem = getItemView(model, i + 1);
                _itemViews[i] = (newItem.Item.GameObject, newItem);
                _itemModels[i] = model;
                i++;
            }

            // Leftover slots past the incoming count are reset: below index 12 an item becomes a
            // placeholder, and at 12 or more the slot is removed. For example, with 14 item slots
            // and 3 new models, slots 3 to 11 become placeholders and slots 12 and 13 are removed.
            for (; i < _itemModels.Count; i++)
            {
                var itemModel = _itemModels[i];
                var old = _itemViews[i];
                if (itemModel != null)
                {
                    old.Item2.OnClick -= _tradePresenter.ReturnItemToInventory;
                    old.Item2.ReleaseToPool();

                    if (i >= 12)
                    {
                        _itemModels.RemoveAt(i);
                        // The post-decrement makes the loop look at the same index again, because
                        // RemoveAt shifted the next slot down into it.
                        _itemViews.RemoveAt(i--);
                    }
                    else
                    {
                        // SetParent puts the new placeholder last among the container's children,
                        // not at the slot's position.
                        var go = _pool.GetNewInstanceOf(_itemBackgroundPrototype);
                        go.transform.SetParent(_itemsContainer.transform);
                        go.transform.localPosition = Vector3.one;
                        go.transform.localRotation = Quaternion.identity;
                        go.SetActive(true);

                        _itemModels[i] = null;
                        _itemViews[i] = (go, null);
                    }
                }
                else if (i >= 12)
                {
                    _itemViews[i].Item1.SetActive(false);
                    _pool.ReturnInstanceToPool(_itemBackgroundPrototype, _itemViews[i].Item1);
                    _itemModels.RemoveAt(i);
                    _itemViews.RemoveAt(i--);
                }
            }
        }

        /// <summary>
        /// Places the item at sibling index one past its slot index, and wraps it so that clicks on
        /// our side's items call ReturnItemToInventory.
        /// </summary>
        private ItemWrapper getItemView(IItemModel model, int indexOfSibling)
        {
            var iTem = _itemsFactory.ProduceRegularItemFromPool();
            iTem.Model = model;
            iTem.GameObject.transform.SetParent(_itemsContainer.transform);
            iTem.GameObject.transform.localPosition = Vector3.zero;
            iTem.GameObject.transform.localRotation = Quaternion.identity;
            iTem.GameObject.transform.localScale = Vector3.one;
            iTem.GameObject.transform.SetSiblingIndex(indexOfSibling);
            var item = new ItemWrapper(iTem);
            if (_type == TradeUserType.We) item.OnClick += _tradePresenter.ReturnItemToInventory;
            return item;
        }
        
        #endregion
    }
}
