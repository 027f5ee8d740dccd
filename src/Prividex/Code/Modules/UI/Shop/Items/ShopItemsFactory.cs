/*
 * Produces shop item and badge item views from the shared pool and attaches their models. It
 * registers itself with the convergence in Awake and looks up the pool and the item model factory
 * in Start. It also registers both prefabs in Start, so produce calls work only after Start has
 * run.
 */
using Prividex.Code.Common.Abstractions.UI.ItemWorks;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using Prividex.Code.Common.Abstractions.UI.Shop;
using com.rensavik.Unity.Convergence.Abstractions;
using com.rensavik.Unity.Pool.Abstractions;
using UnityEngine;

namespace Prividex.Code.Modules.UI.Shop.Items {
    internal class ShopItemsFactory : MonoBehaviour, IShopItemsFactory {
        /// <summary>
        /// Pool keys for the two prefabs registered in Start.
        /// </summary>
        private enum PrefabTypes {
            ShopItem = 0,
            ShopBadgeItem = 1
        }
        
        [SerializeField] private AbstractConvergence convergence;
        [SerializeField] private GameObject shopBadgeItemPrefab;
        [SerializeField] private GameObject shopItemPrefab;
        private IPool pool;
        private IItemModelsFactory itemModelsFactory;
        
        private void Awake() {
            convergence.Register(this);
        }
        
        private void Start() {
            pool = convergence.Ask<IPool>();
            pool.RegisterPrefabType(PrefabTypes.ShopItem, shopItemPrefab);
            pool.RegisterPrefabType(PrefabTypes.ShopBadgeItem, shopBadgeItemPrefab);
            itemModelsFactory = convergence.Ask<IItemModelsFactory>();
        }
        
        public IItem ProduceShopItemFromPool(IItemModel itemModel)
            => ProduceShopItemFromPool(itemModel, null);

        public IItem ProduceShopItemFromPool(IItemModel itemModel, Transform containerTransform) {
            GameObject shopItemGameObject = pool.TakeFromPool(PrefabTypes.ShopItem, containerTransform);
            ShopItemExtensionBindings shopItemExtensionBindings = shopItemGameObject.GetComponent<ShopItemExtensionBindings>();
            // The caller receives the IItem from the bindings' itemItself, not a component on the
            // pooled root.
            IItem shopItem = shopItemExtensionBindings.ItemItself;
            shopItem.Model = itemModel;
            
            return shopItem;
        }

        public IItem ProduceBadgeItemFromPool(IBadgeData badgeData)
            => ProduceBadgeItemFromPool(badgeData, null);
        
        public IItem ProduceBadgeItemFromPool(IBadgeData badgeData, Transform containerTransform) {
            IItem badgeItem = pool.TakeFromPool(PrefabTypes.ShopBadgeItem, containerTransform).GetComponent<IItem>();
            // Each badge gets a fresh empty model filled from its badge data, so badges never
            // share a model.
            IItemModel itemModel = itemModelsFactory.ProduceEmptyModel();
            itemModel.PopulateFromBadgeData(badgeData);
            badgeItem.Model = itemModel;
            
            return badgeItem;
        }

        private void OnDestroy() {
            convergence?.Unregister(this);
        }
    }
}
