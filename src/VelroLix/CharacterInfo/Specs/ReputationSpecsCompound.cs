/*
 * Shows reputation specs as a virtualized list of pooled rows, in model order with no filtering or
 * sorting. SetModel sizes the OptimizedList to all items, and Update rechecks visibility every
 * frame. OnOptimizedListElementStateChange takes a pooled row for each index that becomes visible
 * and returns it when the index is hidden, so list indices map straight onto Items. HandleUiClose
 * returns every live row and unregisters the pool prefab type.
 */
using System.Collections.Generic;
using System.Linq;
using VelroLix.Common.UI.OptimizedList;
using com.rensavik.Unity.Converged;
using com.rensavik.Unity.Pool.Abstractions;
using UnityEngine;
using UnityEngine.UI;
using Prividex.Code.Common.Interfaces.UI;

namespace VelroLix.CharacterInfo.Specs
{
    internal class ReputationSpecsCompound : ConvergedMonoBehaviour, IUiCloseHandler
    {
        [SerializeField]
        private RectTransform _elementsParent;

        [SerializeField]
        private OptimizedList _optimizedList;

        [SerializeField]
        private GameObject _itemPrefab;
        private string _reputationItemPrefab = "_reputationItemPrefab";
        /// <summary>
        /// Tracks shown rows by index; Add throws if an index is shown twice without being hidden
        /// in between.
        /// </summary>
        private Dictionary<int, GameObject> _itemsShowing = new Dictionary<int, GameObject>();
        private SpecsModel _battleSpecsModel;
        private IPool _pool;

        internal void SetModel(SpecsModel battleSpecsModel)
        {
            Run();

            _battleSpecsModel = battleSpecsModel;
            _pool = Convergence.Ask<IPool>();

            _optimizedList.Initialize(battleSpecsModel.Items.Length, true);
        }

        /// <summary>
        /// Expects SetModel to have run first, since _pool is assigned there.
        /// </summary>
        public void HandleUiClose()
        {
            foreach (var (_, element) in _itemsShowing)
            {
                _pool.CollectGameObjectToPool(element);
            }

            _itemsShowing.Clear();

            _battleSpecsModel = null;
            if (_pool.IsPrefabTypeRegistered(_reputationItemPrefab))
                _pool.UnregisterPrefabType(_reputationItemPrefab);
        }

        public void OnOptimizedListElementStateChange(OptimizedListElementState state)
        {
            // Events that arrive after HandleUiClose are ignored.
            if (_battleSpecsModel == null)
                return;

            if (state.IsVisible)
            {
                // Registered here because HandleUiClose unregisters it.
                if (!_pool.IsPrefabTypeRegistered(_reputationItemPrefab))
                    _pool.RegisterPrefabType(_reputationItemPrefab, _itemPrefab);

                var go = _pool.TakeFromPool(_reputationItemPrefab);
                go.SetActive(true);
                var rowCompound = go.GetComponent<ReputationSpecRowController>();
                rowCompound.SetModel(_battleSpecsModel.Items[state.Index]);

                var rect = go.GetComponent<RectTransform>();
                // Uses the same placement as the battle-spec rows: the list's y, a 14-unit right
                // inset and the element's height, with a background on even indices.
                rect.PutUnder(_elementsParent);
                rect.offsetMin = new Vector2(0, state.Rect.position.y);
                rect.offsetMax = new Vector2(-14, state.Rect.position.y);
                rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, state.Rect.size.y);

                go.GetComponent<Image>().enabled = state.Index % 2 == 0;

                _itemsShowing.Add(state.Index, go);
            }
            else
            {
                // The dictionary indexer throws if this index was never shown.
                var go = _itemsShowing[state.Index];
                var compound = go.GetComponent<ReputationSpecRowController>();
                compound.Deinitialize();
                go.SetActive(false);
                _pool.CollectGameObjectToPool(go);
                _itemsShowing.Remove(state.Index);
            }
        }

        private void Update() => _optimizedList.UpdateElementsVisibility();
    }
}
