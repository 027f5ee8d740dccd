/*
 * Declares creating an item under a given container transform and recycling it, for subclasses to
 * implement.
 */
using UnityEngine;

namespace com.rensavik.Unity.UI.Dropdown
{
	public abstract class AbstractDropdownItemFactory<TItem> : MonoBehaviour
	{
		public abstract TItem CreateItem(Transform container);

		public abstract void RecycleItem(TItem item);
	}
}
