/*
 * Holds the inspector links for one inventory tab: its Tab, the object that carries its tag
 * implementation, and its new-item mark.
 */
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using Prividex.Code.Common.UI.Tabs;
using UnityEngine;

namespace Prividex.Code.Modules.UI.Inventory
{
	internal class InventoryTabBindings : MonoBehaviour
	{
		[SerializeField]
		private Tab tab;

		[SerializeField]
		private GameObject tagImplementationGameObject;

		[SerializeField]
		private GameObject newItemMark;

		internal Tab Tab => tab;
		/// <summary>
		/// Looked up with GetComponent on every read rather than cached.
		/// </summary>
		internal IItemTagImplementation TagImplementation => tagImplementationGameObject.GetComponent<IItemTagImplementation>();
		internal GameObject NewItemMark => newItemMark;
	}
}
