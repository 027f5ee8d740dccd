/*
 * Holds the inspector references for the drill selection panel: text fields, item views, the
 * amount stepper and the controls' canvas group. DrillSelectionSubContentCompound reads and drives
 * all of them.
 */
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using Prividex.Code.Common.UI;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Prividex.Code.Modules.UI.Smithy.Instance.DrillContent.SelectionSubContent
{
  internal class DrillSelectionSubContentBindings : MonoBehaviour
  {
    [SerializeField] private GameObject mainPart;
    /// <summary>
    /// These text fields do two jobs. The compound reads their initial text once in Start as
    /// localizable format templates, then overwrites them.
    /// </summary>
    [SerializeField] private TextMeshProUGUI instructionsField;
    [SerializeField] private TextMeshProUGUI itemTitleField;
    [SerializeField] private TextMeshProUGUI colorField;
    [SerializeField] private TextMeshProUGUI slotsField;
    [SerializeField] private TextMeshProUGUI drillTimeField;
    [SerializeField] private TextMeshProUGUI relaxTimeField;
    [SerializeField] private GameObject itemToDrillGameObject;
    [SerializeField] private GameObject drillItemGameObject;
    [SerializeField] private GameObject drillItemGroup;
    [SerializeField] private GameObject noDrillsIndicator;
    [SerializeField] private NumericStepper amountStepper;
    [SerializeField] private CanvasGroup controlsInteractivityCanvasGroup;
    /// <summary>
    /// Clamped in the inspector to the 0–1 range of a CanvasGroup alpha. It is applied when the
    /// controls are resting or no drill matches.
    /// </summary>
    [Range(0,1)]
    [SerializeField] private float controlsNotInteractableAlpha;
    [SerializeField] private Button drillButton;

    internal GameObject MainPart => mainPart;
    internal TextMeshProUGUI InstructionsField => instructionsField;
    internal TextMeshProUGUI ItemTitleField => itemTitleField;
    internal TextMeshProUGUI ColorField => colorField;
    internal TextMeshProUGUI SlotsField => slotsField;
    internal TextMeshProUGUI DrillTimeField => drillTimeField;
    internal TextMeshProUGUI RelaxTimeField => relaxTimeField;
    /// <summary>
    /// GetComponent runs on every access, and it returns null if the object has no IItem component.
    /// </summary>
    internal IItem ItemToDrill => itemToDrillGameObject.GetComponent<IItem>();
    /// <summary>
    /// Like ItemToDrill, this looks up the component again on each access rather than caching it.
    /// </summary>
    internal IItem DrillItem => drillItemGameObject.GetComponent<IItem>();
    internal GameObject DrillItemGroup => drillItemGroup;
    internal GameObject NoDrillsIndicator => noDrillsIndicator;
    internal NumericStepper AmountStepper => amountStepper;
    internal CanvasGroup ControlsInteractivityCanvasGroup => controlsInteractivityCanvasGroup;
    internal float ControlsNotInteractableAlpha => controlsNotInteractableAlpha;
    internal Button DrillButton => drillButton;
  }
}
