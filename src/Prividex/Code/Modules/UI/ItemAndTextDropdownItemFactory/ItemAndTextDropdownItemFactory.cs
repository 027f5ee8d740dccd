/*
 * Hands out dropdown items as pooled instances of one prefab and returns them to that pool, which
 * Awake fetches through the convergence object, so Awake must run before CreateItem.
 */
using UnityEngine;
using com.rensavik.Unity.Convergence.Abstractions;
using com.rensavik.Unity.Pool.Abstractions;
using com.rensavik.Unity.UI.Dropdown;
using Prividex.Code.Common.UI.Dropdowns.ItemAndText;

namespace Prividex.Code.Modules.UI.ItemAndTextDropdownItemFactory
{
	internal class ItemAndTextDropdownItemFactory : AbstractDropdownItemFactory<ItemAndTextDropdownItem>
	{
		[SerializeField] private ScriptableObject convergenceObject;
        [SerializeField] private ItemAndTextDropdownItem itemPrefab;
		
		private IPool pool;

		private void Awake()
		{
			// The direct cast throws if the assigned asset does not implement IConvergence.
			IConvergence convergence = (IConvergence)convergenceObject;
			pool = convergence.Ask<IPool>();

			if(!pool.IsPrefabRegistered(itemPrefab))
			{
				pool.RegisterPrefab(itemPrefab);
			}
		}

		public override ItemAndTextDropdownItem CreateItem(Transform container)
		{
			return pool.TakeFromPool(itemPrefab, container);
		}

		public override void RecycleItem(ItemAndTextDropdownItem item)
		{
			// Before Awake sets the pool, recycling is silently skipped and the item stays where
			// it is.
			pool?.CollectUnityObjectToPool(item);
		}
	}
}
