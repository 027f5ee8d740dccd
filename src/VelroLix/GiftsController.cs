/*
 * Shows the player's gifts in a virtualized list. Start waits a frame, resolves the items factory
 * and creates the loader. onLoad stores the models, swaps the preloader for the content and sizes
 * the OptimizedList to the model count. Each frame the list updates visibility, and the
 * state-change handler takes a pooled item for each index that becomes visible and returns it when
 * hidden. Closing the UI returns every shown item, drops the models and tells the loader. Enabling
 * again reloads, and a gift drop returns the items and reloads.
 */
using System.Collections;
using System.Collections.Generic;
using com.rensavik.Unity.Converged;
using Prividex.Code.Common.Interfaces.UI;
using Prividex.Code.Common.Abstractions.UI.ItemWorks;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using Prividex.Code.Common.Xml;
using VelroLix.Common.UI.OptimizedList;
using UnityEngine;

namespace VelroLix
{
    public class GiftsController : ConvergedMonoBehaviour, IUiCloseHandler, IGiftDropResponder
    {
        [SerializeField] private GameObject _preloaderGO;
        [SerializeField] private GameObject _mainGO;
        [SerializeField] private RectTransform _elementsParent;
        [SerializeField] private OptimizedList _optimizedList;

        private IItemsFactory _itemsFactory = null;
        private List<IItemModel> _itemModels = null;
        /// <summary>
        /// List index to the pooled item now on screen; every entry goes back to the pool before
        /// the map is cleared.
        /// </summary>
        private Dictionary<int, IItem> _itemsShowing = new Dictionary<int, IItem>();

        private GiftsModelLoaderController _loader;

        private void OnEnable()
        {
            _preloaderGO.SetActive(true);
            // On the first enable _loader is still null because Start has not run, so only Start
            // loads; after a close, the nulled models make a re-enable reload.
            if (_loader != null && _itemModels == null)
                _loader.LoadModel(onLoad);
        }
        
        private IEnumerator Start()
        {
            // Waits one frame before resolving services and starting the first load.
            yield return null;
            _preloaderGO.SetActive(true);
            _itemsFactory = Convergence.Ask<IItemsFactory>();
            _loader = new GiftsModelLoaderController(Convergence, gameObject);
            _loader.LoadModel(onLoad);
        }

        private void onLoad(List<IItemModel> itemModels)
        {
            _itemModels = itemModels;
            _preloaderGO.SetActive(false);
            _mainGO.SetActive(true);
            // The list gets the same count as _itemModels, so every index it reports is valid for
            // the model list.
            _optimizedList.Initialize(elementsCount: itemModels.Count, andSetContentHeight: true);
        }

        public void HandleUiClose()
        {
            // Items go back to the pool before the map and models are dropped.
            foreach(var (_, item) in _itemsShowing)
                _itemsFactory.ReturnItemToPool(item.GameObject);
            _itemsShowing.Clear();
            _itemModels = null;
            
            _loader?.OnUiClose();
        }
        
        #region OptimizedList

        public void OnOptimizedListElementStateChange(OptimizedListElementState state)
        {
            // Visibility events are ignored while no models are loaded, e.g. after a close.
            if (_itemModels == null)
                return;
            if (state.IsVisible)
            {
                var itemShower = _itemsFactory.ProduceRegularItemFromPool(_itemModels[state.Index]);
                var rectTransform = itemShower.GameObject.GetComponent<RectTransform>();
                // Equal offsets set the position, and sizeDelta then sets the size from the
                // element's rect.
                rectTransform.PutUnder(_elementsParent, true);
                rectTransform.offsetMin = state.Rect.position;
                rectTransform.offsetMax = state.Rect.position;
                rectTransform.sizeDelta = state.Rect.size;
                // Dictionary.Add throws on an index already present, so an index must not be
                // reported visible twice without a hidden event in between.
                _itemsShowing.Add(state.Index, itemShower);
            }
            else
            {
                if (_itemsShowing.ContainsKey(state.Index))
                {
                    var itemShower = _itemsShowing[state.Index];
                    _itemsFactory.ReturnItemToPool(itemShower.GameObject);
                    _itemsShowing.Remove(state.Index);
                }
            }
        }

        #endregion
        
        #region IGiftDropResponder

        /// <summary>
        /// The old models stay in place until onLoad replaces them, so visibility events during the
        /// reload still read them.
        /// </summary>
        public void RespondToGiftDropping(IItemModel itemModel)
        {
            _preloaderGO.SetActive(true);
            
            foreach(var (_, item) in _itemsShowing)
                _itemsFactory.ReturnItemToPool(item.GameObject);
            
            _itemsShowing.Clear(); 
            
            _loader.LoadModel(onLoad);
        }

        #endregion

        /// <summary>
        /// Visibility is checked every frame; the resulting events arrive in
        /// OnOptimizedListElementStateChange.
        /// </summary>
        private void Update() => _optimizedList.UpdateElementsVisibility();
    }
}
