/*
 * Serialized references for the use-Krine form, exposed as internal read-only properties.
 */
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using Prividex.Code.Common.UI;
using Prividex.Code.Common.UI.MyUnityUI;
using UnityEngine;
using UnityEngine.UI;

namespace Prividex.Code.Modules.UI.ItemCustomActionForms
{
	internal class UseKrineBindings : MonoBehaviour
	{
		[SerializeField] private GameObject uiRoot;
		[SerializeField] private GameObject leftItem;
		/// <summary>
		/// Holds the right-hand item views, whose selection is governed by toggleGroup.
		/// </summary>
		[SerializeField] private GameObject rightItemsContainer;
		[SerializeField] private ToggleGroup toggleGroup;
		[SerializeField] private MyLayoutGroup controlsLayout;
		[SerializeField] private Button commitButton;

		internal GameObject UiRoot => uiRoot;
		/// <summary>
		/// Calls GetComponent on every read instead of caching, so it returns whatever IItem
		/// component leftItem carries at that moment.
		/// </summary>
		internal IItem LeftItem => leftItem.GetComponent<IItem>();

		internal GameObject RightItemsContainer => rightItemsContainer;
		internal ToggleGroup ToggleGroup => toggleGroup;
		internal MyLayoutGroup ControlsLayout => controlsLayout;
		internal Button CommitButton => commitButton;
	}
}
