/*
 * Collects every UI reference the inner item info panel needs (text fields, group roots with their
 * backgrounds, buttons, containers and prefabs for item, gift and recipe content) and exposes each
 * through an internal read-only property. The class has no logic and no runtime state of its own.
 * Every reference is assigned in the Unity Inspector and stays null until it is wired there. Most
 * properties return the serialized reference itself, so anything done through them acts on the
 * live objects. ItemContents and GiftContents instead return fresh list copies, and the two money
 * view properties look up an IGeneralMoneyView component each time they are read.
 */
using System.Collections.Generic;
using ZenbeRix.Common.Scripts.HTMLGameObjectBuilder;
using Prividex.Code.Common.Abstractions.UI;
using Prividex.Code.Modules.UI.ItemWorks.Common;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Prividex.Code.Modules.UI.ItemWorks.ItemInfo
{
    /// <summary>
    /// Only a reference holder: it defines no Unity callbacks, so nothing here runs on awake,
    /// enable or destroy. Being internal, its accessors are reachable only from the same assembly.
    /// </summary>
    internal class ItemInfoInnerBindings : MonoBehaviour
    {
        /// <summary>
        /// Separate object sets for item content and gift content. Their properties hand out
        /// copies, so adding or removing entries in a returned list leaves these serialized lists
        /// unchanged.
        /// </summary>
        [SerializeField] private List<GameObject> itemContents;
        [SerializeField] private List<GameObject> giftContents;
        [SerializeField] private TextMeshProUGUI titleTextField;

        [SerializeField] private GameObject itemGameObject;
        
        [SerializeField] private GameObject relevantsGroup;
        
        /// <summary>
        /// The recipes and dismantlers sections each pair a group object with a distinct items
        /// container. The group and its container can therefore be addressed independently.
        /// </summary>
        [SerializeField] private GameObject recipesGroup;
        [SerializeField] private GameObject recipesItemsContainer;
		
        [SerializeField] private GameObject dismantlersGroup;
        [SerializeField] private GameObject dismantlersItemsContainer;
        
        /// <summary>
        /// Typed as the ClickableItemName component rather than a GameObject, so code holding this
        /// reference gets the component directly.
        /// </summary>
        [SerializeField] private ClickableItemName clickableItemPrefab;

        [SerializeField] private GameObject backButtonRoot;
        [SerializeField] private Button backButton;

        /// <summary>
        /// Like most rows below, the gift money and gift expiry entries are split into a root or
        /// group object, a separate background object and the content itself, each exposed on its
        /// own.
        /// </summary>
        [SerializeField] private GameObject giftMoneyViewRoot;
        [SerializeField] private GameObject giftMoneyView;
        [SerializeField] private GameObject giftMoneyViewBackground;

        [SerializeField] private GameObject giftExpiryTextGroup;
        [SerializeField] private GameObject giftExpiryTextBackground;
        [SerializeField] private TextMeshProUGUI giftExpiryTextField;

        /// <summary>
        /// Two HTML builders are kept: this one for gift body content and bodyHtmlBuilder for the
        /// item body. Both are typed as AbstractHtmlBuilder, so any subclass assigned in the
        /// Inspector fits.
        /// </summary>
        [SerializeField] private AbstractHtmlBuilder giftBodyHtmlBuilder;

        [SerializeField] private GameObject giftInShopTextGroup;
        [SerializeField] private TextMeshProUGUI giftInShopTextField;
        
        /// <summary>
        /// Unity's serializer cannot store an interface-typed reference to a component, so the
        /// money view is kept as a GameObject. The MoneyView property resolves IGeneralMoneyView
        /// from it.
        /// </summary>
        [SerializeField] private GameObject moneyViewRoot;
        [SerializeField] private GameObject moneyViewGameObject;
        [SerializeField] private GameObject moneyViewBackground;
        
        /// <summary>
        /// The passing and no-passing indicators are two separate objects rather than one toggled
        /// object. raceIndicators is a plain array whose element order is whatever the Inspector
        /// holds.
        /// </summary>
        [SerializeField] private GameObject passingIndicator;
        [SerializeField] private GameObject noPassingIndicator;
        [SerializeField] private GameObject[] raceIndicators;

        [SerializeField] private GameObject durabilityGroup;
        [SerializeField] private TextMeshProUGUI durabilityTextField;

        [SerializeField] private TextMeshProUGUI itemLevelTextField;
        [SerializeField] private TextMeshProUGUI itemLevelMinMaxTextField;

        /// <summary>
        /// Two lists of entries grouped by alternating backgrounds, one for gift content and one
        /// for item content. Unlike ItemContents, these are exposed as the live lists.
        /// </summary>
        [SerializeField] private List<GameObject> giftEntriesWithAlternatingBackgrounds;
        [SerializeField] private List<GameObject> itemEntriesWithAlternatingBackgrounds;

        [SerializeField] private GameObject quantityGroup;
        [SerializeField] private GameObject quantityGroupBackground;
        [SerializeField] private TextMeshProUGUI quantityTextField;

        [SerializeField] private GameObject itemTypeGroup;
        [SerializeField] private GameObject itemTypeBackground;
        [SerializeField] private TextMeshProUGUI itemTypeTextField; 
        
        /// <summary>
        /// The cooldown row carries three text fields (title, value and description) plus its own
        /// button, beside the usual group and background pair.
        /// </summary>
        [SerializeField] private GameObject cooldownGroup;
        [SerializeField] private GameObject cooldownBackground;
        [SerializeField] private TextMeshProUGUI cooldownTitleTextField;
        [SerializeField] private TextMeshProUGUI cooldownValueTextField;
        [SerializeField] private TextMeshProUGUI cooldownDescriptionTextField;
        [SerializeField] private Button cooldownButton;

        [SerializeField] private GameObject slotTypeLineRoot;
        [SerializeField] private GameObject slotTypeLineBackground;
        [SerializeField] private TextMeshProUGUI slotTypeTextField;

        [SerializeField] private GameObject kitTextGroup;
        [SerializeField] private GameObject kitTextBackground;
        [SerializeField] private TextMeshProUGUI kitTextField;
        /// <summary>
        /// The kit and Bnschrs rows each add a Button to the group, background and text trio. The
        /// armbnschrs row below has no button.
        /// </summary>
        [SerializeField] private Button kitButton;

        [SerializeField] private GameObject bnschrsTextGroup;
        [SerializeField] private GameObject bnschrsTextBackground;
        [SerializeField] private TextMeshProUGUI bnschrsTextField;
        [SerializeField] private Button bnschrsButton;

        [SerializeField] private GameObject armbnschrsTextGroup;
        [SerializeField] private GameObject armbnschrsTextBackground;
        [SerializeField] private TextMeshProUGUI armbnschrsTextField;

        [SerializeField] private GameObject expiryTextGroup;
        [SerializeField] private GameObject expiryTextBackground;
        [SerializeField] private TextMeshProUGUI expiryTextField;

        [SerializeField] private GameObject propertiesGroupRoot;
        [SerializeField] private TextMeshProUGUI propertiesTextField;

        /// <summary>
        /// Requirement stats and stats each have a root object and a separate container.
        /// statBarPrefab is a plain GameObject reference, so any component on it must be fetched
        /// with GetComponent.
        /// </summary>
        [SerializeField] private GameObject requirementStatsRoot;
        [SerializeField] private GameObject requirementStatsContainer;
        [SerializeField] private GameObject statBarPrefab;

        [SerializeField] private GameObject statsRoot;
        [SerializeField] private GameObject statsContainer;

        [SerializeField] private GameObject ammunitionHeader;

        /// <summary>
        /// Socket entries come from socketPrefab and belong in socketsContainer. socketsGroup and
        /// its background are held separately from that container.
        /// </summary>
        [SerializeField] private GameObject socketsGroup;
        [SerializeField] private GameObject socketPrefab;
        [SerializeField] private GameObject socketsContainer;
        [SerializeField] private GameObject socketsGroupBackground;

        [SerializeField] private GameObject bodyTextGroupRoot;
        [SerializeField] private AbstractHtmlBuilder bodyHtmlBuilder;

        [SerializeField] private GameObject inShopTextGroup;
        [SerializeField] private TextMeshProUGUI inShopTextField;

        /// <summary>
        /// The rune section holds a root, that root's background, and the rune object itself as
        /// three separate references.
        /// </summary>
        [SerializeField] private GameObject runeRoot;
        [SerializeField] private GameObject runeRootBackground;
        [SerializeField] private GameObject rune;

        [SerializeField] private GameObject forbiddenReasonsGroup;
        /// <summary>
        /// The forbidden reasons group has no separate container field. forbiddenReasonPrefab is
        /// typed as the ItemInfoForbiddenReasonView component.
        /// </summary>
        [SerializeField] private ItemInfoForbiddenReasonView forbiddenReasonPrefab;

        [SerializeField] private TextMeshProUGUI giftFromAllyField;
        [SerializeField] private TextMeshProUGUI giftFromEnemyField;
        [SerializeField] private TextMeshProUGUI giftMessageField;

        /// <summary>
        /// Buy limit and bought-of-limit each pair a group object with its own text field.
        /// </summary>
        [SerializeField] private GameObject buyLimitGroup;
        [SerializeField] private GameObject boughtOfLimitGroup;
        [SerializeField] private TextMeshProUGUI buyLimitText;
        [SerializeField] private TextMeshProUGUI boughtOfLimitText;

        [SerializeField] private GameObject actionsButtonHolder;
        [SerializeField] private Button actionsButton;

        /// <summary>
        /// Recipe info holds the product text and button, plus ingredientPrefab (typed as
        /// ItemInfoIngredientView) and the container for ingredient entries.
        /// </summary>
        [SerializeField] private GameObject recipeInfoRoot;
        [SerializeField] private TextMeshProUGUI productField;
        [SerializeField] private Button productButton;
        [SerializeField] private ItemInfoIngredientView ingredientPrefab;
        [SerializeField] private GameObject ingredientsContainer;

        [SerializeField] private Button copyButton;

        /// <summary>
        /// Gift accessors mirror the item accessors further down but point at the gift-specific
        /// objects. A gift field and its item counterpart must therefore not be swapped.
        /// </summary>
        internal GameObject GiftExpiryTextGroup => giftExpiryTextGroup;
        internal GameObject GiftExpiryTextBackground => giftExpiryTextBackground;
        internal TextMeshProUGUI GiftExpiryTextField => giftExpiryTextField;

        internal GameObject GiftMoneyViewRoot => giftMoneyViewRoot;

        /// <summary>
        /// GetComponent runs on every read, and it returns null if giftMoneyView carries no
        /// component implementing IGeneralMoneyView. A caller that reads it repeatedly can keep the
        /// result.
        /// </summary>
        internal IGeneralMoneyView GiftMoneyView => giftMoneyView.GetComponent<IGeneralMoneyView>();

        internal GameObject GiftMoneyViewBackground => giftMoneyViewBackground;
        
        /// <summary>
        /// A new List is built on every read. Callers get a snapshot: later Inspector changes are
        /// not reflected in it, and its edits do not reach the serialized list.
        /// </summary>
        internal List<GameObject> ItemContents => new(itemContents);

        internal List<GameObject> GiftContents => new(giftContents);

        internal GameObject ItemGameObject => itemGameObject;

        internal TextMeshProUGUI TitleTextField => titleTextField;

        internal GameObject MoneyViewRoot => moneyViewRoot;

        /// <summary>
        /// Same lookup as GiftMoneyView, resolved from moneyViewGameObject on each access.
        /// </summary>
        internal IGeneralMoneyView MoneyView => moneyViewGameObject.GetComponent<IGeneralMoneyView>();

        internal GameObject MoneyViewBackground => moneyViewBackground;

        internal GameObject PassingIndicator => passingIndicator;

        internal GameObject NoPassingIndicator => noPassingIndicator;

        /// <summary>
        /// The serialized array itself is returned, so assigning an element through this property
        /// replaces that element in the component's array.
        /// </summary>
        internal GameObject[] RaceIndicators => raceIndicators;

        internal GameObject DurabilityGroup => durabilityGroup;

        internal TextMeshProUGUI DurabilityTextField => durabilityTextField;

        /// <summary>
        /// Unlike ItemContents and GiftContents, these two return the serialized lists directly, so
        /// mutations through them persist on this component.
        /// </summary>
        internal List<GameObject> GiftEntriesWithAlternatingBackgrounds => giftEntriesWithAlternatingBackgrounds;

        internal List<GameObject> ItemEntriesWithAlternatingBackgrounds => itemEntriesWithAlternatingBackgrounds;

        internal TextMeshProUGUI ItemLevelTextField => itemLevelTextField;

        internal TextMeshProUGUI ItemLevelMinMaxTextField => itemLevelMinMaxTextField;

        internal GameObject ItemTypeGroup => itemTypeGroup;

        internal TextMeshProUGUI ItemTypeTextField => itemTypeTextField;

        internal GameObject ItemTypeBackground => itemTypeBackground;

        internal GameObject CooldownGroup => cooldownGroup;

        internal TextMeshProUGUI CooldownTitleTextField => cooldownTitleTextField; 

        internal TextMeshProUGUI CooldownValueTextField => cooldownValueTextField;

        internal TextMeshProUGUI CooldownDescriptionTextField => cooldownDescriptionTextField;

        internal GameObject CooldownBackground => cooldownBackground;

        internal Button CooldownButton => cooldownButton;

        internal GameObject QuantityGroup => quantityGroup;

        internal TextMeshProUGUI QuantityTextField => quantityTextField;

        internal GameObject QuantityGroupBackground => quantityGroupBackground;

        internal GameObject SlotTypeLineRoot => slotTypeLineRoot;
        internal TextMeshProUGUI SlotTypeTextField => slotTypeTextField;
        internal GameObject SlotTypeLineBackground => slotTypeLineBackground;

        internal TextMeshProUGUI PropertiesTextField => propertiesTextField;
        internal GameObject PropertiesGroupRoot => propertiesGroupRoot;
        internal GameObject BodyTextGroupRoot => bodyTextGroupRoot;
        internal AbstractHtmlBuilder BodyHtmlBuilder => bodyHtmlBuilder;
        internal AbstractHtmlBuilder GiftBodyHtmlBuilder => giftBodyHtmlBuilder;

        internal GameObject InShopTextGroup => inShopTextGroup;

        internal TextMeshProUGUI InShopTextField => inShopTextField;

        internal GameObject GiftInShopTextGroup => giftInShopTextGroup;

        internal TextMeshProUGUI GiftInShopTextField => giftInShopTextField;

        internal GameObject KitTextGroup => kitTextGroup;
        internal TextMeshProUGUI KitTextField => kitTextField;

        internal GameObject KitTextBackground => kitTextBackground;

        internal Button KitButton => kitButton;

        internal GameObject BnschrsTextGroup => bnschrsTextGroup;
        internal TextMeshProUGUI BnschrsTextField => bnschrsTextField;

        internal GameObject BnschrsTextBackground => bnschrsTextBackground;

        internal Button BnschrsButton => bnschrsButton;

        internal GameObject ArmbnschrsTextGroup => armbnschrsTextGroup;

        internal TextMeshProUGUI ArmbnschrsTextField => armbnschrsTextField;

        /// <summary>
        /// The property name lacks the trailing s of its field but returns
        /// armbnschrsTextBackground.
        /// </summary>
        internal GameObject ArmbnschrTextBackground => armbnschrsTextBackground;

        internal GameObject ExpiryTextGroup => expiryTextGroup;
        internal TextMeshProUGUI ExpiryTextField => expiryTextField;

        internal GameObject ExpiryTextBackground => expiryTextBackground;

        internal GameObject RequirementStatsRoot => requirementStatsRoot;

        internal GameObject RequirementStatsContainer => requirementStatsContainer;

        /// <summary>
        /// Returned exactly as assigned. Creating instances from this prefab is left to the caller.
        /// </summary>
        internal GameObject StatBarPrefab => statBarPrefab;

        internal GameObject StatsRoot => statsRoot;

        internal GameObject StatsContainer => statsContainer;

        internal GameObject AmmunitionHeader => ammunitionHeader;

        internal GameObject SocketsGroup => socketsGroup;

        internal GameObject SocketPrefab => socketPrefab;

        internal GameObject SocketsContainer => socketsContainer;

        internal GameObject SocketsGroupBackground => socketsGroupBackground;

        internal GameObject RuneRoot => runeRoot;

        internal GameObject RuneRootBackground => runeRootBackground;

        internal GameObject Rune => rune;

        internal GameObject ForbiddenReasonsGroup => forbiddenReasonsGroup;

        internal ItemInfoForbiddenReasonView ForbiddenReasonPrefab => forbiddenReasonPrefab;

        internal TextMeshProUGUI GiftFromAllyField => giftFromAllyField;

        internal TextMeshProUGUI GiftFromEnemyField => giftFromEnemyField;

        internal TextMeshProUGUI GiftMessageField => giftMessageField;

        internal GameObject BuyLimitGroup => buyLimitGroup;
        internal GameObject BoughtOfLimitGroup => boughtOfLimitGroup;

        internal TextMeshProUGUI BuyLimitText => buyLimitText;

        internal TextMeshProUGUI BoughtOfLimitText => boughtOfLimitText;

        internal GameObject ActionsButtonHolder => actionsButtonHolder;

        internal Button ActionsButton => actionsButton;

        internal GameObject RelevantsGroup => relevantsGroup;

        internal GameObject RecipesGroup => recipesGroup;

        internal GameObject RecipesItemsContainer => recipesItemsContainer;

        internal GameObject DismantlersGroup => dismantlersGroup;

        internal GameObject DismantlersItemsContainer => dismantlersItemsContainer;

        /// <summary>
        /// Shared entry prefab for the recipes and dismantlers containers declared above.
        /// </summary>
        internal ClickableItemName ClickableItemPrefab => clickableItemPrefab;

        internal GameObject BackButtonRoot => backButtonRoot;

        internal Button BackButton => backButton;

        internal GameObject RecipeInfoRoot => recipeInfoRoot;

        internal TextMeshProUGUI ProductField => productField;

        internal Button ProductButton => productButton;

        internal ItemInfoIngredientView IngredientPrefab => ingredientPrefab;

        internal GameObject IngredientsContainer => ingredientsContainer;

        internal Button CopyButton => copyButton;
    }
}
