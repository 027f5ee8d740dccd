/*
 * Hands out item views from the shared pool and gives them models. Start registers the one item
 * prefab with the pool and looks up the model factory, so no item can be produced before Start.
 * The overloads narrow step by step: data becomes a model, and a model is set on a view taken from
 * the pool. Returned items go back through the pool's collect call.
 */
using com.rensavik.Unity.Pool.Abstractions;
using Prividex.Code.Common.Abstractions.UI.ItemWorks;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using Prividex.Code.Modules.MainConvergenceShortcut;
using UnityEngine;

namespace Prividex.Code.Modules.UI.ItemWorks.Item
{
    /// <summary>
    /// Takes items from the pool (the regular item prefab; the dragged copy is the same prefab) and
    /// gives them their models; returned items go back to the pool, which resets them.
    /// </summary>
    class ItemsFactory : MonoBehaviour, IItemsFactory
    {
        /// <summary>
        /// The key the prefab is registered under and taken by.
        /// </summary>
        private enum PrefabTypes
        {
            RegularItem
        }

        [SerializeField] private GameObject itemPrefab;

        /// <summary>
        /// Both are set in Start.
        /// </summary>
        private IPool pool;
        private IItemModelsFactory itemModelsFactory;

        private void Awake()
        {
            MainConvergence.Register(this);
        }

        private void OnDestroy()
        {
            MainConvergence.Unregister(this);
        }

        private void Start()
        {
            pool = MainConvergence.Ask<IPool>();
            pool.RegisterPrefabType(PrefabTypes.RegularItem, itemPrefab);
            itemModelsFactory = MainConvergence.Ask<IItemModelsFactory>();
        }

        /// <summary>
        /// The cast picks the Transform overload; a bare null would match the Transform, data and
        /// model overloads equally.
        /// </summary>
        public IItem ProduceRegularItemFromPool() => ProduceRegularItemFromPool((Transform)null);

        public IItem ProduceRegularItemFromPool(Transform containerTransform)
            => pool.TakeFromPool(PrefabTypes.RegularItem, containerTransform).GetComponent<IItem>();

        public IItem ProduceRegularItemFromPool(IFullItemData itemData) => ProduceRegularItemFromPool(itemData, null);

        /// <summary>
        /// Builds a fresh model from the data through the model factory, then hands it to the model
        /// overload.
        /// </summary>
        public IItem ProduceRegularItemFromPool(IFullItemData itemData, Transform containerTransform)
            => ProduceRegularItemFromPool(itemModelsFactory.ProduceModelByItemData(itemData), containerTransform);

        public IItem ProduceRegularItemFromPool(IItemModel itemModel) => ProduceRegularItemFromPool(itemModel, null);

        public IItem ProduceRegularItemFromPool(IItemModel itemModel, Transform containerTransform)
        {
            IItem item = ProduceRegularItemFromPool(containerTransform);
            // The model is set after the view leaves the pool, so the Model setter subscribes,
            // loads the image and redraws for it.
            item.Model = itemModel;
            return item;
        }

        /// <summary>
        /// A dragged item is made exactly like a regular one.
        /// </summary>
        public IItem ProduceDragItemFromPool(IItemModel itemModel, Transform containerTransform)
            => ProduceRegularItemFromPool(itemModel, containerTransform);

        public void ReturnItemToPool(IItem item) => ReturnItemToPool(item.GameObject);

        public void ReturnItemToPool(GameObject itemGameObject) => pool.CollectGameObjectToPool(itemGameObject);
    }
}
