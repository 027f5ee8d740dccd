/*
 * Holds the quest log's UI references, which are assigned in the Unity inspector, and hands them
 * out read-only to other code in the same assembly. Each private field is marked SerializeField so
 * that Unity stores and fills it from the scene or prefab. Each internal property is an
 * expression-bodied getter that returns that field on every read. No code here assigns, checks or
 * changes any field, so a reference left empty in the inspector reaches callers unassigned.
 */
using Prividex.Code.Common.UI.Tabs;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ZenbeRix.Questlog.Scripts
{
    /// <summary>
    /// As a MonoBehaviour, it only has its serialized fields filled when it is attached to a
    /// GameObject in a scene or prefab.
    /// </summary>
    internal class QuestlogBindings : MonoBehaviour
    {

        // ======================================================    
        // GROUPS   

        [SerializeField] private GameObject commonContainer;
        /// <summary>
        /// The backing field is private, so this getter is the only way other code reaches the
        /// container.
        /// </summary>
        internal GameObject CommonContainer => commonContainer;


        // ======================================================    
        // TABS

        [SerializeField] private TabGroup mainTabs;
        /// <summary>
        /// This group is kept apart from QuestTypeTabs. Which Tab objects belong to which group is
        /// set up in the scene, not by this class.
        /// </summary>
        internal TabGroup MainTabs => mainTabs;


        [SerializeField] private TabGroup questTypeTabs;
        internal TabGroup QuestTypeTabs => questTypeTabs;


        // ======================================================    
        // TAB MAIN

        [SerializeField] private Tab questTab;
        /// <summary>
        /// The Tab, label and new-content Image references are independent fields. Nothing here
        /// links a Tab to its label or to its Image, so callers have to pair them by name.
        /// </summary>
        internal Tab QuestTab => questTab;


        [SerializeField] private Tab eventTab;
        internal Tab EventTab => eventTab;


        [SerializeField] private Tab questRegularTab;
        internal Tab QuestRegularTab => questRegularTab;


        [SerializeField] private Tab questDailyTab;
        internal Tab QuestDailyTab => questDailyTab;


        [SerializeField] private Tab questWeeklyTab;
        internal Tab QuestWeeklyTab => questWeeklyTab;


        [SerializeField] private Tab questTempTab;
        internal Tab QuestTempTab => questTempTab;


        [SerializeField] private Tab questClanTab;
        internal Tab QuestClanTab => questClanTab;


        /// <summary>
        /// Only the TextMeshProUGUI component is stored. Setting its text is left to callers.
        /// </summary>
        [SerializeField] private TextMeshProUGUI questTabLabel;
        internal TextMeshProUGUI QuestTabLabel => questTabLabel;


        [SerializeField] private TextMeshProUGUI eventTabLabel;
        internal TextMeshProUGUI EventTabLabel => eventTabLabel;


        /// <summary>
        /// There is one Image for each quest-type tab. Showing or hiding each one is left to
        /// callers.
        /// </summary>
        [SerializeField] private Image questRegularTabNewContentImage;
        internal Image QuestRegularTabNewContentImage => questRegularTabNewContentImage;


        [SerializeField] private Image questDailyTabNewContentImage;
        internal Image QuestDailyTabNewContentImage => questDailyTabNewContentImage;


        [SerializeField] private Image questWeeklyTabNewContentImage;
        internal Image QuestWeeklyTabNewContentImage => questWeeklyTabNewContentImage;


        [SerializeField] private Image questTempTabNewContentImage;
        internal Image QuestTempTabNewContentImage => questTempTabNewContentImage;


        [SerializeField] private Image questClanTabNewContentImage;
        internal Image QuestClanTabNewContentImage => questClanTabNewContentImage;


        // ======================================================    
        // TAB INFORMATION SCROLL'S

        [SerializeField] private Button questCurrentListButton;
        /// <summary>
        /// Each of the current, available and completed lists has its own matching button, label,
        /// group, content and scroll field. Code working on one list must use the fields with the
        /// same prefix.
        /// </summary>
        internal Button QuestCurrentListButton => questCurrentListButton;


        [SerializeField] private Button questAvailListButton;
        internal Button QuestAvailListButton => questAvailListButton;


        [SerializeField] private Button questCompletedListButton;
        internal Button QuestCompletedListButton => questCompletedListButton;


        /// <summary>
        /// Only the two sprites are stored here. Swapping a button's sprite between plus and minus
        /// is up to the caller.
        /// </summary>
        [SerializeField] private Sprite questListButtonPlus;
        internal Sprite QuestListButtonPlus => questListButtonPlus;


        [SerializeField] private Sprite questListButtonMinus;
        internal Sprite QuestListButtonMinus => questListButtonMinus;


        [SerializeField] private TextMeshProUGUI questCurrentListLabel;
        internal TextMeshProUGUI QuestCurrentListLabel => questCurrentListLabel;


        [SerializeField] private TextMeshProUGUI questAvailListLabel;
        internal TextMeshProUGUI QuestAvailListLabel => questAvailListLabel;


        [SerializeField] private TextMeshProUGUI questCompletedListLabel;
        internal TextMeshProUGUI QuestCompletedListLabel => questCompletedListLabel;


        [SerializeField] private GameObject questCurrentListGroup;
        internal GameObject QuestCurrentListGroup => questCurrentListGroup;


        [SerializeField] private GameObject questAvailListGroup;
        internal GameObject QuestAvailListGroup => questAvailListGroup;


        [SerializeField] private GameObject questCompletedListGroup;
        internal GameObject QuestCompletedListGroup => questCompletedListGroup;


        /// <summary>
        /// These content objects are separate from the group and scroll objects of the same list,
        /// so code that adds entries must use the Content field.
        /// </summary>
        [SerializeField] private GameObject questCurrentListContent;
        internal GameObject QuestCurrentListContent => questCurrentListContent;


        [SerializeField] private GameObject questAvailListContent;
        internal GameObject QuestAvailListContent => questAvailListContent;


        [SerializeField] private GameObject questCompletedListContent;
        internal GameObject QuestCompletedListContent => questCompletedListContent;


        /// <summary>
        /// This is stored as a GameObject rather than a component. Cloning it with Instantiate
        /// returns a GameObject, and the caller must then fetch any component it needs.
        /// </summary>
        [SerializeField] private GameObject questItem;
        internal GameObject QuestItem => questItem;


        [SerializeField] private GameObject questTempItem;
        internal GameObject QuestTempItem => questTempItem;


        [SerializeField] private GameObject questCurrentScroll;
        internal GameObject QuestCurrentScroll => questCurrentScroll;


        [SerializeField] private GameObject questAvailScroll;
        internal GameObject QuestAvailScroll => questAvailScroll;


        [SerializeField] private GameObject questCompletedScroll;
        internal GameObject QuestCompletedScroll => questCompletedScroll;


        // ======================================================    
        // QUEST INFO DESCRIPTION

        [SerializeField] private TextMeshProUGUI questTitle;
        internal TextMeshProUGUI QuestTitle => questTitle;


        [SerializeField] private TextMeshProUGUI questInfoEmpty;
        internal TextMeshProUGUI QuestInfoEmpty => questInfoEmpty;


        /// <summary>
        /// The group and the empty-text label are separate references, so switching between an
        /// empty and a filled description means updating both.
        /// </summary>
        [SerializeField] private GameObject questInfoGroup;
        internal GameObject QuestInfoGroup => questInfoGroup;


        [SerializeField] private GameObject questInfoContent;
        internal GameObject QuestInfoContent => questInfoContent;


        /// <summary>
        /// The title, text and target items are GameObject references just like QuestItem. Any
        /// component on them has to be looked up by the caller.
        /// </summary>
        [SerializeField] private GameObject questTitleItem;
        internal GameObject QuestTitleItem => questTitleItem;


        [SerializeField] private GameObject questTextItem;
        internal GameObject QuestTextItem => questTextItem;


        [SerializeField] private GameObject questTargerItem;
        internal GameObject QuestTargerItem => questTargerItem;


        [SerializeField] private GameObject questRewardGroup;
        internal GameObject QuestRewardGroup => questRewardGroup;


        [SerializeField] private GameObject questRewardItem;
        internal GameObject QuestRewardItem => questRewardItem;


        /// <summary>
        /// Click handling is not wired up here. Callers add listeners through each Button's
        /// onClick.
        /// </summary>
        [SerializeField] private Button questCanselButton;
        internal Button QuestCanselButton => questCanselButton;


        [SerializeField] private Button questFollowButton;
        internal Button QuestFollowButton => questFollowButton;


        [SerializeField] private Button questBuyButton;
        internal Button QuestBuyButton => questBuyButton;


        [SerializeField] private TextMeshProUGUI questCanselButtonLabel;
        internal TextMeshProUGUI QuestCanselButtonLabel => questCanselButtonLabel;


        [SerializeField] private TextMeshProUGUI questFollowButtonLabel;
        internal TextMeshProUGUI QuestFollowButtonLabel => questFollowButtonLabel;


        [SerializeField] private TextMeshProUGUI questBuyButtonLabel;
        internal TextMeshProUGUI QuestBuyButtonLabel => questBuyButtonLabel;


        /// <summary>
        /// This is the last binding. Adding a new one follows the same pattern: a SerializeField
        /// private field plus an internal getter, assigned in the inspector.
        /// </summary>
        [SerializeField] private GameObject commonTargetGroup;
        internal GameObject CommonTargetGroup => commonTargetGroup;

    }
}
