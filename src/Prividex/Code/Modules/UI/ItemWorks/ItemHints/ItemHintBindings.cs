/*
 * Holds the inspector-assigned references for the parts of the item hint panel and exposes each
 * one through a read-only internal property, so code in the same assembly can reach the panel's
 * pieces. Most members come in pairs: a group or root GameObject that can be shown or hidden, and
 * a text field that fills it. The class sets none of these values itself; Unity fills them from
 * the serialized scene or prefab data when the component loads. Apart from MoneyView, each
 * property returns its stored reference unchanged.
 */
using ZenbeRix.Common.Scripts.HTMLGameObjectBuilder;
using Prividex.Code.Common.Interfaces.UI;
using TMPro;
using UnityEngine;

namespace Prividex.Code.Modules.UI.ItemWorks.ItemHints
{
    /// <summary>
    /// A MonoBehaviour used only as a reference holder. It has no Unity lifecycle methods, so every
    /// value it returns is exactly what was assigned in the inspector.
    /// </summary>
    internal class ItemHintBindings : MonoBehaviour
    {
        /// <summary>
        /// Exposed as CanvasGroup. A Unity CanvasGroup sets alpha, interactability and raycast
        /// blocking for everything under it at once, so the whole hint can be faded or made
        /// click-through through this one reference.
        /// </summary>
        [SerializeField] private CanvasGroup canvasGroup;
        [SerializeField] private GameObject hintGameObject;
        [SerializeField] private TextMeshProUGUI titleTextField;
        [SerializeField] private GameObject itemGameObject;
        /// <summary>
        /// The money view uses two references: moneyViewRoot is the object to toggle, while
        /// moneyViewGameObject is read only by MoneyView to look up an IGeneralMoneyView component.
        /// </summary>
        [SerializeField] private GameObject moneyViewRoot;
        [SerializeField] private GameObject moneyViewGameObject;
        /// <summary>
        /// Root of the shared row that holds the passing indicators, race indicators, level and
        /// durability, so the whole row can be hidden in one step.
        /// </summary>
        [SerializeField] private GameObject passingAndRaceAndLevelAndDurabilityGroupRoot;
        /// <summary>
        /// The two passing states are separate objects rather than one image that changes.
        /// </summary>
        [SerializeField] private GameObject passingIndicator;
        [SerializeField] private GameObject noPassingIndicator;
        /// <summary>
        /// The order and length of this array are whatever the inspector holds; nothing in this
        /// class checks them.
        /// </summary>
        [SerializeField] private GameObject[] raceIndicators;
        [SerializeField] private GameObject durabilityGroup;
        [SerializeField] private TextMeshProUGUI durabilityTextField;
        [SerializeField] private TextMeshProUGUI itemLevelTextField;
        [SerializeField] private GameObject quantityGroup;
        [SerializeField] private TextMeshProUGUI quantityTextField;
        [SerializeField] private GameObject itemTypeGroup;
        [SerializeField] private TextMeshProUGUI itemTypeTextField;
        [SerializeField] private TextMeshProUGUI slotTypeTextField;
        [SerializeField] private GameObject slotTypeLineRoot;
        [SerializeField] private GameObject kitTextGroup;
        [SerializeField] private TextMeshProUGUI kitTextField;
        [SerializeField] private GameObject expiryTextGroup;
        [SerializeField] private TextMeshProUGUI expiryTextField;
        [SerializeField] private GameObject propertiesGroupRoot;
        [SerializeField] private TextMeshProUGUI propertiesTextField;
        [SerializeField] private GameObject statsGroup;
        /// <summary>
        /// The prefab fields are returned as plain GameObject references; this class neither
        /// instantiates them nor checks which components they carry.
        /// </summary>
        [SerializeField] private GameObject statBarPrefab;
        [SerializeField] private GameObject socketPrefab;
        [SerializeField] private GameObject statsContainer;
        [SerializeField] private GameObject socketsContainer;
        [SerializeField] private GameObject bodyTextGroupRoot;
        [SerializeField] private TextMeshProUGUI bodyTextField;
        [SerializeField] private HTMLBuilder bodyHtmlBuilder;
        [SerializeField] private GameObject inshopTextGroup;
        [SerializeField] private TextMeshProUGUI inshotTextField;
        [SerializeField] private GameObject rune;
        [SerializeField] private GameObject forbiddenReasonsGroup;
        /// <summary>
        /// Typed as ItemHintForbiddenReasonView rather than GameObject. Instantiating a component
        /// reference in Unity returns the copy's component, so each copy gives direct access to
        /// SetText without a GetComponent lookup.
        /// </summary>
        [SerializeField] private ItemHintForbiddenReasonView forbiddenReasonPrefab;
        /// <summary>
        /// The gift section has one root and three text fields: one for an ally sender, one for an
        /// enemy sender and one for the message.
        /// </summary>
        [SerializeField] private GameObject giftGroupRoot;
        [SerializeField] private TextMeshProUGUI giftFromAllyField;
        [SerializeField] private TextMeshProUGUI giftFromEnemyField;
        [SerializeField] private TextMeshProUGUI giftMessageField;
        /// <summary>
        /// The two limit rows each have their own group to toggle and text field to fill.
        /// </summary>
        [SerializeField] private GameObject buyLimitGroup;
        [SerializeField] private GameObject boughtOfLimitGroup;
        [SerializeField] private TextMeshProUGUI buyLimitText;
        [SerializeField] private TextMeshProUGUI boughtOfLimitText;

        /// <summary>
        /// The properties are written in two styles, block getters and expression bodies, but they
        /// behave the same way: each reads its field on every access.
        /// </summary>
        internal GameObject HintGameObject
        {
            get => hintGameObject;
        }

        internal CanvasGroup CanvasGroup => canvasGroup;

        internal GameObject ItemGameObject
        {
            get => itemGameObject;
        }

        internal TextMeshProUGUI TitleTextField
        {
            get => titleTextField;
        }
        internal GameObject MoneyViewRoot
        {
            get => moneyViewRoot;
        }
        /// <summary>
        /// Unlike the other properties, this one is computed. It calls GetComponent on every read,
        /// so a caller that uses it often should keep the result. Unity's GetComponent returns null
        /// when moneyViewGameObject has no component implementing IGeneralMoneyView.
        /// </summary>
        internal IGeneralMoneyView MoneyView
        {
            get => moneyViewGameObject.GetComponent<IGeneralMoneyView>();
        }

        internal GameObject PassingAndRaceAndLevelAndDurabilityGroupRoot
        {
            get => passingAndRaceAndLevelAndDurabilityGroupRoot;
        }
        internal GameObject PassingIndicator
        {
            get => passingIndicator;
        }
        internal GameObject NoPassingIndicator
        {
            get => noPassingIndicator;
        }

        /// <summary>
        /// Returns the serialized array itself, not a copy, so writing to an element changes the
        /// bindings' own array.
        /// </summary>
        internal GameObject[] RaceIndicators
        {
            get => raceIndicators;
        }

        internal GameObject DurabilityGroup
        {
            get => durabilityGroup;
        }
        internal TextMeshProUGUI DurabilityTextField
        {
            get => durabilityTextField;
        }
        internal TextMeshProUGUI ItemLevelTextField
        {
            get => itemLevelTextField;
        }

        internal GameObject ItemTypeGroup
        {
            get => itemTypeGroup;
        }
        internal TextMeshProUGUI ItemTypeTextField
        {
            get => itemTypeTextField;
        }

        internal GameObject QuantityGroup
        {
            get => quantityGroup;
        }
        internal TextMeshProUGUI QuantityTextField
        {
            get => quantityTextField;
        }

        internal TextMeshProUGUI SlotTypeTextField
        {
            get => slotTypeTextField;
        }
        internal GameObject SlotTypeLineRoot
        {
            get => slotTypeLineRoot;
        }

        internal TextMeshProUGUI PropertiesTextField
        {
            get => propertiesTextField;
        }
        internal GameObject PropertiesGroupRoot
        {
            get => propertiesGroupRoot;
        }

        internal GameObject BodyTextGroupRoot
        {
            get => bodyTextGroupRoot;
        }
        internal TextMeshProUGUI BodyTextField
        {
            get => bodyTextField;
        }
        internal HTMLBuilder BodyHtmlBuilder
        {
            get => bodyHtmlBuilder;
        }

        internal GameObject InshopTextGroup
        {
            get => inshopTextGroup;
        }
        internal TextMeshProUGUI InshotTextField
        {
            get => inshotTextField;
        }

        internal GameObject KitTextGroup
        {
            get => kitTextGroup;
        }
        internal TextMeshProUGUI KitTextField
        {
            get => kitTextField;
        }

        internal GameObject ExpiryTextGroup
        {
            get => expiryTextGroup;
        }
        internal TextMeshProUGUI ExpiryTextField
        {
            get => expiryTextField;
        }

        internal GameObject StatsGroup
        {
            get => statsGroup;
        }
        internal GameObject StatBarPrefab
        {
            get => statBarPrefab;
        }
        internal GameObject StatsContainer
        {
            get => statsContainer;
        }
        internal GameObject SocketPrefab
        {
            get => socketPrefab;
        }
        internal GameObject SocketsContainer
        {
            get => socketsContainer;
        }

        internal GameObject Rune
        {
            get => rune;
        }

        internal GameObject ForbiddenReasonsGroup
        {
            get => forbiddenReasonsGroup;
        }
        internal ItemHintForbiddenReasonView ForbiddenReasonPrefab
        {
            get => forbiddenReasonPrefab;
        }

        /// <summary>
        /// None of these properties has a setter, so the bindings change only through Unity
        /// serialization.
        /// </summary>
        internal GameObject GiftGroupRoot => giftGroupRoot;

        internal TextMeshProUGUI GiftFromAllyField => giftFromAllyField;

        internal TextMeshProUGUI GiftFromEnemyField => giftFromEnemyField;

        internal TextMeshProUGUI GiftMessageField => giftMessageField;

        internal GameObject BuyLimitGroup => buyLimitGroup;

        internal GameObject BoughtOfLimitGroup => boughtOfLimitGroup;

        internal TextMeshProUGUI BuyLimitText => buyLimitText;

        internal TextMeshProUGUI BoughtOfLimitText => boughtOfLimitText;
    }
}
