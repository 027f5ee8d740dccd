/*
 * Holds Inspector-assigned references for the seal application form and exposes them read-only:
 * seal toggles with a title and quantity stepper, a self or them target choice with a player name
 * input, gold, silver and copper steppers with a maximum button, a money bar and the commit
 * button.
 */
using Prividex.Code.Common.Interfaces.UI;
using Prividex.Code.Common.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Prividex.Code.Modules.UI.ItemCustomActionForms
{
    internal class ApplySealBindings : MonoBehaviour
    {
        [SerializeField]
        private GameObject uiRoot;
        [SerializeField]
        private GameObject sealsContainer;
        [SerializeField]
        private ToggleGroup sealsToggleGroup;
        [SerializeField]
        private TextMeshProUGUI selectedSealTitle;
        [SerializeField]
        private NumericStepper sealsStepper;
        [SerializeField]
        private Toggle selfToggle;
        [SerializeField]
        private Toggle themToggle;
        /// <summary>
        /// CanvasGroup handles for the self and them toggles, letting a caller change each toggle's
        /// alpha and interactivity as a group.
        /// </summary>
        [SerializeField]
        private CanvasGroup selfToggleCanvasGroup;
        [SerializeField]
        private CanvasGroup themToggleCanvasGroup;
        /// <summary>
        /// Range limits only the Inspector control to 0 to 1; nothing in this class clamps the
        /// value.
        /// </summary>
        [SerializeField, Range(0, 1)]
        private float notInteractableToggleAlpha;
        [SerializeField]
        private GameObject theirRoot;
        [SerializeField]
        private TMP_InputField targetPlayerNameInput;
        [SerializeField]
        private Button maximumMoneyButton;
        [SerializeField]
        private NumericStepper goldStepper;
        [SerializeField]
        private NumericStepper silverStepper;
        [SerializeField]
        private NumericStepper copperStepper;
        [SerializeField]
        private GameObject moneyBar;
        [SerializeField]
        private Button commitButton;
        internal GameObject UiRoot => uiRoot;
        internal GameObject SealsContainer => sealsContainer;
        internal ToggleGroup SealsToggleGroup => sealsToggleGroup;
        internal TextMeshProUGUI SelectedSealTitle => selectedSealTitle;
        internal NumericStepper SealsStepper => sealsStepper;
        internal Toggle SelfToggle => selfToggle;
        internal Toggle ThemToggle => themToggle;
        internal CanvasGroup SelfToggleCanvasGroup => selfToggleCanvasGroup;
        internal CanvasGroup ThemToggleCanvasGroup => themToggleCanvasGroup;
        internal float NotInteractableToggleAlpha => notInteractableToggleAlpha;
        internal GameObject TheirRoot => theirRoot;
        internal TMP_InputField TargetPlayerNameInput => targetPlayerNameInput;
        internal Button MaximumMoneyButton => maximumMoneyButton;
        internal NumericStepper GoldStepper => goldStepper;
        internal NumericStepper SilverStepper => silverStepper;
        internal NumericStepper CopperStepper => copperStepper;
        /// <summary>
        /// Looks up IGeneralMoneyView with GetComponent on every read instead of caching it, and
        /// yields null if moneyBar carries no such component.
        /// </summary>
        internal IGeneralMoneyView MoneyBar => this.moneyBar.GetComponent<IGeneralMoneyView>();
        internal Button CommitButton => commitButton;
    }
}
