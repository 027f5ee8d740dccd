/*
 * Shows the rows of a SpecsModel in a virtualized list, creating pooled row objects only for
 * entries the OptimizedList reports as visible. SetModel sizes the list to the model's item count,
 * and Update asks the list each frame to recompute visibility, which calls back
 * OnOptimizedListElementStateChange. Visible entries take an object from the pool, bind its data
 * and position it; hidden ones are deinitialized and returned. _itemsShowing maps each list index
 * to its active object, and HandleUiClose returns them all and unregisters the prefab type.
 */
using System.Collections.Generic;
using com.rensavik.Unity.Converged;
using Converged.Unity;
using com.rensavik.Unity.Pool.Abstractions;
using Prividex.Code.Common.Interfaces.UI;
using VelroLix.Common.UI.OptimizedList;
using UnityEngine;

namespace VelroLix.CharacterInfo.Specs
{
    internal class OtherSpecsCompound : ConvergedMonoBehaviour, IUiCloseHandler
    {
        [SerializeField] private RectTransform _elementsParent;
        [SerializeField] private OptimizedList _optimizedList;
        [SerializeField] private GameObject _itemPrefab;

        private SpecsModel _otherSpecsModel;
        /// <summary>
        /// Pool key for the row prefab; its value is the field's own name.
        /// </summary>
        private string _reputationItemPrefab = nameof(_reputationItemPrefab);
        private IPool _pool;

        private Dictionary<int, GameObject> _itemsShowing = new Dictionary<int, GameObject>();

        internal void SetModel(SpecsModel otherSpecsModel)
        {
            Run();
            
            _otherSpecsModel = otherSpecsModel;
            _pool = Convergence.Ask<IPool>();
            _optimizedList.Initialize(otherSpecsModel.Items.Length, resetContainerPositionOnEnable: true);
        }

        public void HandleUiClose()
        {
            foreach (var (_, item) in _itemsShowing)
            {
                _pool.CollectToPool(item);
            }
            _itemsShowing.Clear();
            _otherSpecsModel = null;
            if (_pool.IsPrefabTypeRegistered(_reputationItemPrefab))
                _pool.UnregisterPrefabType(_reputationItemPrefab);
        }

        public void OnOptimizedListElementStateChange(OptimizedListElementState state)
        {
            // Ignores callbacks that arrive after HandleUiClose cleared the model.
            if (_otherSpecsModel == null) return;
            if (state.IsVisible)
            {
                // Registered lazily because HandleUiClose unregisters the type, so reopening must
                // register it again.
                if (!_pool.IsPrefabTypeRegistered(_reputationItemPrefab))
                    _pool.RegisterPrefabType(_reputationItemPrefab, _itemPrefab);
                var item = _pool.TakeFromPool(_reputationItemPrefab);
                item.SetActive(true);
                var reputationController = item.GetComponent<ReputationSpecRowController>();
                reputationController.SetModel(_otherSpecsModel.Items[state.Index]);

                var itemRectTransform = item.GetComponent<RectTransform>();
                itemRectTransform.PutUnder(_elementsParent, keepLocalPosition: true);
                itemRectTransform.offsetMin = new Vector2(0, state.Rect.position.y);
                // Together with the line above this stretches the row across the parent with a
                // 14-unit right inset; the next line sets its height from the list rect.
                itemRectTransform.offsetMax = new Vector2(-14, state.Rect.position.y);
                itemRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, state.Rect.size.y);
                // Background shows on even indices only, so rows 0, 2, 4 are shaded and 1, 3 are
                // not.
                item.GetComponent<UnityEngine.UI.Image>().enabled = (state.Index % 2) == 0;
                // Dictionary.Add throws on a duplicate key, so an index must be hidden before it
                // is shown again.
                _itemsShowing.Add(state.Index, item);
            }
            else
            {
                // The indexer throws if this index was never shown.
                var item = _itemsShowing[state.Index];
                var reputationController = item.GetComponent<ReputationSpecRowController>();
                reputationController.Deinitialize();
                item.SetActive(false);
                _pool.CollectToPool(item);
                _itemsShowing.Remove(state.Index);
            }
        }

        private void Update() => _optimizedList.UpdateElementsVisibility();
    }
}
