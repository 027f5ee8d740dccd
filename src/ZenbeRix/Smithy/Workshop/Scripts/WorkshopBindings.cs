/*
 * Groups the workshop screen's UI references (tabs, content panels, item lists, checkboxes, NPC
 * and money displays, action buttons) in one component and exposes each through a read-only
 * property. It contains no logic: every reference is assigned in the Unity Inspector, and other
 * components can read these properties to fill in and wire up the screen without holding their own
 * references.
 */
using Prividex.Code.Common.UI.Tabs;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ZenbeRix.Smithy.Workshop.Scripts
{
    /// <summary>
    /// As a MonoBehaviour it must be attached to a GameObject, and its fields are filled when Unity
    /// loads that object from the scene or prefab.
    /// </summary>
    public class WorkshopBindings : MonoBehaviour
    {
        /// <summary>
        /// SerializeField lets Unity save and show these private fields in the Inspector; any slot
        /// left empty there reads as null at runtime, so each one used by other code must be
        /// assigned.
        /// </summary>
        [SerializeField] TabGroup tabGroup;
        [SerializeField] Tab rulesTab;
        [SerializeField] Tab regularTab;
        [SerializeField] Tab professionalTab;
        [SerializeField] TextMeshProUGUI rulesTabLabel;
        [SerializeField] TextMeshProUGUI regularTabLabel;
        [SerializeField] TextMeshProUGUI professionalTabLabel;
        /// <summary>
        /// Two separate panels, rules and repair, sit beside the three tabs; nothing here links a
        /// tab to a panel, so switching which panel is visible is left to whatever code uses these
        /// references.
        /// </summary>
        [SerializeField] GameObject rulesContent;
        [SerializeField] GameObject repairContent;

        [SerializeField] TextMeshProUGUI rulesText;
        [SerializeField] TextMeshProUGUI brokenItemsLabel;
        [SerializeField] TextMeshProUGUI repairItemsLabel;
        [SerializeField] GameObject brokenItemsContent;
        [SerializeField] GameObject repairItemsContent;
        /// <summary>
        /// A single GameObject reference, kept apart from the two item content containers that
        /// precede it.
        /// </summary>
        [SerializeField] GameObject item;
        [SerializeField] GameObject repairItemsScrollView;
        [SerializeField] GameObject repairItemsViewport;
        [SerializeField] GameObject checkboxesGroup;
        /// <summary>
        /// Two Toggle components with their own label fields, grouped under the checkboxesGroup
        /// object above, so the whole group can be handled through one reference.
        /// </summary>
        [SerializeField] Toggle checkbox1;
        [SerializeField] Toggle checkbox2;
        [SerializeField] TextMeshProUGUI checkbox1Label;
        [SerializeField] TextMeshProUGUI checkbox2Label;

        [SerializeField] TextMeshProUGUI npcNameLabel;
        [SerializeField] TextMeshProUGUI playerWalletLabel;
        [SerializeField] TextMeshProUGUI repairPriceLabel;
        [SerializeField] Image npcImage;

        /// <summary>
        /// Wallet and repair price each have a matching set of four display objects, coins, a Prof
        /// group, premium and Aticle, so the two sets line up one for one.
        /// </summary>
        [SerializeField] GameObject playerWalletCoinsMoneyBar;
        [SerializeField] GameObject playerWalletProfMoneyBarGroup;
        [SerializeField] GameObject playerWalletPremiumMoneyBar;
        [SerializeField] GameObject playerWalletAticleMoneyBar;
        [SerializeField] GameObject repairPriceMoneyBar;
        [SerializeField] GameObject repairPriceProfMoneyBarGroup;
        [SerializeField] GameObject repairPricePremiumMoneyBar;
        [SerializeField] GameObject repairPriceAticleMoneyBar;
        /// <summary>
        /// The buttons are exposed as Button components, so callers can attach click listeners
        /// directly, while their texts are separate TextMeshProUGUI fields.
        /// </summary>
        [SerializeField] Button selectAllButton;
        [SerializeField] Button clearAllButton;
        [SerializeField] Button repairButton;
        [SerializeField] TextMeshProUGUI selectAllButtonLabel;
        [SerializeField] TextMeshProUGUI clearAllButtonLabel;
        [SerializeField] TextMeshProUGUI repairButtonLabel;

        /// <summary>
        /// Expression-bodied getters with no setters: callers can read and change the referenced
        /// objects but cannot swap which object a field points to.
        /// </summary>
        public TabGroup TabGroup => tabGroup;
        public Tab RulesTab => rulesTab;
        public Tab RegularTab => regularTab;
        public Tab ProfessionalTab => professionalTab;
        public TextMeshProUGUI RulesTabLabel => rulesTabLabel;
        public TextMeshProUGUI RegularTabLabel => regularTabLabel;
        public TextMeshProUGUI ProfessionalTabLabel => professionalTabLabel;
        public GameObject RulesContent => rulesContent;
        public GameObject RepairContent => repairContent;

        public TextMeshProUGUI RulesText => rulesText;
        public TextMeshProUGUI BrokenItemsLabel => brokenItemsLabel;
        public TextMeshProUGUI RepairItemsLabel => repairItemsLabel;
        public GameObject BrokenItemsContent => brokenItemsContent;
        public GameObject RepairItemsContent => repairItemsContent;
        public GameObject Item => item;
        public GameObject RepairItemsScrollView => repairItemsScrollView;
        public GameObject RepairItemsViewport => repairItemsViewport;
        public GameObject CheckboxesGroup => checkboxesGroup;
        public Toggle Checkbox1 => checkbox1;
        public Toggle Checkbox2 => checkbox2;
        public TextMeshProUGUI Checkbox1Label => checkbox1Label;
        public TextMeshProUGUI Checkbox2Label => checkbox2Label;

        public TextMeshProUGUI NpcNameLabel => npcNameLabel;
        public TextMeshProUGUI PlayerWalletLabel => playerWalletLabel;
        public TextMeshProUGUI RepairPriceLabel => repairPriceLabel;
        public Image NpcImage => npcImage;

        public GameObject PlayerWalletCoinsMoneyBar => playerWalletCoinsMoneyBar;
        public GameObject PlayerWalletProfMoneyBarGroup => playerWalletProfMoneyBarGroup;
        public GameObject PlayerWalletPremiumMoneyBar => playerWalletPremiumMoneyBar;
        public GameObject PlayerWalletAticleMoneyBar => playerWalletAticleMoneyBar;
        public GameObject RepairPriceMoneyBar => repairPriceMoneyBar;
        public GameObject RepairPriceProfMoneyBarGroup => repairPriceProfMoneyBarGroup;
        public GameObject RepairPricePremiumMoneyBar => repairPricePremiumMoneyBar;
        public GameObject RepairPriceAticleMoneyBar => repairPriceAticleMoneyBar;
        public Button SelectAllButton => selectAllButton;
        public Button ClearAllButton => clearAllButton;
        public Button RepairButton => repairButton;
        public TextMeshProUGUI SelectAllButtonLabel => selectAllButtonLabel;
        public TextMeshProUGUI ClearAllButtonLabel => clearAllButtonLabel;
        public TextMeshProUGUI RepairButtonLabel => repairButtonLabel;
    }
}
