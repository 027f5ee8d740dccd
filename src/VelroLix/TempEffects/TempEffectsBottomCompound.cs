/*
 * Keeps the bottom list of temporary-effect panels in step with the item list it is given. Panels
 * are matched to models by Id: panels whose Id has vanished are destroyed, existing ones are
 * re-fed the new model, and missing ones are created from the prefab. The panels are then ordered
 * by Expire and the container height is recomputed. When a panel raises OnExpire, it is dropped
 * from both caches and destroyed, the list is rebuilt, and OnItemExpire tells listeners.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.rensavik.Unity.Converged;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.UI.ItemWorks.Item;
using Prividex.Code.Common.UI.MyUnityUI;
using SolroNex;
using UnityEngine;

namespace VelroLix.TempEffects
{
    internal class TempEffectsBottomCompound : ConvergedMonoBehaviour
    {
        [SerializeField]
        private GameObject _itemPrefab;
        [SerializeField]
        private RectTransform _itemsParent;
        [SerializeField]
        private MyVerticalLayoutGroup _itemsLayout;

        /// <summary>
        /// The list object passed to SetModel. removeItemFromCache removes entries from this same
        /// instance.
        /// </summary>
        private List<IItemModel> _itemModels;
        
        /// <summary>
        /// Keyed by model instance, but every lookup in this class compares Ids.
        /// </summary>
        private Dictionary<IItemModel, TempEffectItemCompound> _itemsShowed = new ();
        
        public event Action OnItemExpire;

        /// <summary>
        /// Removes the first entry with a matching Id from each cache, and does nothing for a cache
        /// that has none.
        /// </summary>
        private void removeItemFromCache(IItemModel item)
        {
            var valueInItemsModels = _itemModels.Where(i => i.Id == item.Id).FirstOrDefault();
            if (valueInItemsModels != null)
                _itemModels.Remove(valueInItemsModels);
            
            var valueInItemsShowed = _itemsShowed.Where(i => i.Key.Id == item.Id).FirstOrDefault().Key;
            if (valueInItemsShowed != null)
                _itemsShowed.Remove(valueInItemsShowed);
        }
        
        internal void SetModel(List<IItemModel> itemModels)
        {
            _itemModels = itemModels;
            
            updateItems();
        }

        private void updateItems()
        {
            List<IItemModel> itemsToRemove = new List<IItemModel>();
            // Collected first and removed afterwards, because removing from the dictionary while
            // enumerating it would throw.
            foreach ((IItemModel showedItem, var _) in _itemsShowed)
            {
                if (!_itemModels.Where(item => item.Id == showedItem.Id).Any())
                    itemsToRemove.Add(showedItem);
            }

            for (int i = 0; i < itemsToRemove.Count; i++)
            {
                _itemsShowed[itemsToRemove[i]].OnExpire -= removeShowed;
                Destroy(_itemsShowed[itemsToRemove[i]].gameObject);
                _itemsShowed.Remove(itemsToRemove[i]);
            }
            var mainHostNameProvider = Convergence.Ask<IMainHostNameProvider>();
            string iconsPath = mainHostNameProvider.GetMainHostUrl() + "files/";
            for (int i = 0; i < _itemModels.Count; i++)
            {
                var existItemModel = _itemsShowed.Where(kvp => kvp.Key.Id == _itemModels[i].Id)
                    .FirstOrDefault().Key;
                if (existItemModel != null)
                {
                    // The reused panel gets the new model, but its dictionary key stays the
                    // earlier model instance, so the ordering below reads Expire from that
                    // instance.
                    _itemsShowed[existItemModel].SetModel(iconsPath, _itemModels[i]);
                    continue;
                }

                var item = _itemPrefab.InstantiateUnder<TempEffectItemCompound>(_itemsParent);
                item.SetModel(iconsPath, _itemModels[i]);
                item.OnExpire += removeShowed;
                _itemsShowed.Add(_itemModels[i], item);
            }
            // The sibling-index loop takes this rebuilt dictionary's enumeration order as the
            // on-screen order.
            _itemsShowed = _itemsShowed.OrderBy(kvp => kvp.Key.Expire)
                .ToDictionary(kvp => kvp.Key, kvp => kvp.Value);

            var index = 0;
            foreach ((IItemModel _, TempEffectItemCompound value) in _itemsShowed)
            {
                value.transform.SetSiblingIndex(index++);
            }
            
            updateListSize();
        }

        private void removeShowed(TempEffectItemCompound item)
        {
            // First throws if the panel is no longer in the dictionary. The handler is
            // unsubscribed before destruction so a destroyed panel cannot call back.
            IItemModel itemModelToDestroy = _itemsShowed.Where(kvp => kvp.Value == item).Select(kvp => kvp.Key).First();
            _itemsShowed[itemModelToDestroy].OnExpire -= removeShowed;
            var panel = _itemsShowed[itemModelToDestroy].gameObject;
            // The caches are cleared before updateItems runs. Otherwise the Id would still be in
            // _itemModels while its key was gone, and a new panel would be instantiated for it.
            removeItemFromCache(itemModelToDestroy);
            Destroy(panel);
            
            updateItems();
            OnItemExpire?.Invoke();
        }

        /// <summary>
        /// Example: 3 panels with padding 5 and 5 and spacing 4 give 10 + 4×2 + 36×3 = 126. The
        /// clamp keeps the spacing term at 0 for an empty list.
        /// </summary>
        private void updateListSize() => _itemsParent.SetSizeWithCurrentAnchors(
            RectTransform.Axis.Vertical,
            _itemsLayout.padding.top + _itemsLayout.padding.bottom +
            _itemsLayout.spacing * Mathf.Clamp(_itemsShowed.Count - 1, 0, Int32.MaxValue) + 36 * _itemsShowed.Count);
    }
}
