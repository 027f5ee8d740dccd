/*
 * Serialized references to the unpack form's scene objects, exposed read-only for
 * UnpackItemCompound to fill and wire at runtime.
 */
using Prividex.Code.Common.UI;
using Prividex.Code.Common.UI.MyUnityUI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Prividex.Code.Modules.UI.ItemCustomActionForms
{
	internal class UnpackItemBindings : MonoBehaviour
	{
		[SerializeField] private GameObject uiRoot;
		[SerializeField] private TextMeshProUGUI title;
		/// <summary>
		/// Parents for the pooled item views built from the invoking and target lists.
		/// </summary>
		[SerializeField] private GameObject invokingItemsContainer;
		[SerializeField] private GameObject targetItemsContainer;
		/// <summary>
		/// Hidden as a whole when the form runs in self-unpacking mode.
		/// </summary>
		[SerializeField] private GameObject targetItemsGroupRoot;
		/// <summary>
		/// The active toggle in each group marks the selected item that the commit URL is built
		/// from.
		/// </summary>
		[SerializeField] private ToggleGroup invokingToggleGroup;
		[SerializeField] private ToggleGroup targetToggleGroup;
		[SerializeField] private NumericStepper numericStepper;
		/// <summary>
		/// Disabled after its first layout pass, once a LayoutElement has fixed its measured size.
		/// </summary>
		[SerializeField] private MyLayoutGroup controlsLayout;
		[SerializeField] private Button commitButton;

		internal GameObject UiRoot => uiRoot;
		internal TextMeshProUGUI Title => title;
		internal GameObject InvokingItemsContainer => invokingItemsContainer;
		internal GameObject TargetItemsContainer => targetItemsContainer;
		internal GameObject TargetItemsGroupRoot => targetItemsGroupRoot;
		internal ToggleGroup InvokingToggleGroup => invokingToggleGroup;
		internal ToggleGroup TargetToggleGroup => targetToggleGroup;
		internal NumericStepper NumericStepper => numericStepper;
		internal MyLayoutGroup ControlsLayout => controlsLayout;
		internal Button CommitButton => commitButton;
	}
}
