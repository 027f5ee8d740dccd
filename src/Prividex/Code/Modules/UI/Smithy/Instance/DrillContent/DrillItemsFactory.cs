/*
 * Hands out drill list cells through the shared pool and takes them back. The cell prefab is
 * registered under a private enum key only if no one has registered it yet.
 */
using com.rensavik.Unity.Converged;
using com.rensavik.Unity.Pool.Abstractions;
using UnityEngine;

namespace Prividex.Code.Modules.UI.Smithy.Instance.DrillContent
{
    internal class DrillItemsFactory : ConvergedMonoBehaviour
    {
        [SerializeField] private GameObject itemPrefab;

        private IPool pool;

        private enum ItemType
        {
            DrillListItem
        }

        private void Start()
        {
            pool = Convergence.Ask<IPool>();
            // The check avoids a second registration when another instance has already registered
            // the prefab.
            if (!pool.IsPrefabTypeRegistered(ItemType.DrillListItem))
            {
                pool.RegisterPrefabType(ItemType.DrillListItem, itemPrefab);
            }
        }

        internal GameObject ProduceDrillItem(Transform parent) => pool.TakeFromPool(ItemType.DrillListItem, parent);

        internal void DisposeOfDrillItem(GameObject item) => pool.CollectGameObjectToPool(item);
    }
}
