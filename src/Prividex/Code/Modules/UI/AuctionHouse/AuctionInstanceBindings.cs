/*
 * Inspector-wired references to the auction screen's objects, exposed through read-only properties
 * so other components can reach them without their own serialized fields.
 * AuctionInstanceController reads ClanMoneyToggleRoot and UseClanMoneyFilter from here. It uses
 * them to set the model's clan-money flag and to keep that flag in step with the toggle.
 */
using Prividex.Code.Common.Abstractions.UI;
using Prividex.Code.Common.UI.MyUnityUI;
using Prividex.Code.Common.UI.Tabs;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Prividex.Code.Modules.UI.AuctionHouse
{
    internal class AuctionInstanceBindings : MonoBehaviour
    {
        [SerializeField] private List<GameObject> premiumRootObjects;
        [SerializeField] private List<GameObject> coinRootObjects;
        [SerializeField] private GameObject clanMoneyToggleRoot;
        [SerializeField] private GameObject playerMoneyLayout;
        [SerializeField] private GameObject clanMoneyLayout;
        [SerializeField] private GameObject addLotTab;
        /// <summary>
        /// tabsInOrder, tabsLayouts and tabsLayoutsRectTransforms are separate inspector lists.
        /// Nothing here checks that their lengths or orders match, so any pairing by index depends
        /// on how they are filled in the inspector.
        /// </summary>
        [SerializeField] private List<Tab> tabsInOrder;
        [SerializeField] private List<MyHorizontalOrVerticalLayoutGroup> tabsLayouts;
        [SerializeField] private List<RectTransform> tabsLayoutsRectTransforms;
        /// <summary>
        /// AuctionInstanceController only treats this toggle's state as meaningful while
        /// ClanMoneyToggleRoot is active in the hierarchy. After Awake, each change of the toggle
        /// is copied into the model's UseClanMoney whether or not the root is visible.
        /// </summary>
        [SerializeField] private Toggle useClanMoneyFilter;
        [SerializeField] private AbstractGeneralMoneyView clanCoinsMoneyDisplay;
        [SerializeField] private AbstractGeneralMoneyView clanCrystalsMoneyDisplay;

        internal List<GameObject> PremiumRootObjects => premiumRootObjects;
        internal List<GameObject> CoinRootObjects => coinRootObjects;
        internal GameObject ClanMoneyToggleRoot => clanMoneyToggleRoot;
        internal Toggle UseClanMoneyFilter => useClanMoneyFilter;
        internal GameObject PlayerMoneyLayout => playerMoneyLayout;
        internal GameObject ClanMoneyLayout => clanMoneyLayout;
        internal AbstractGeneralMoneyView ClanCoinsMoneyDisplay => clanCoinsMoneyDisplay;
        internal AbstractGeneralMoneyView ClanCrystalsMoneyDisplay => clanCrystalsMoneyDisplay;
        internal GameObject AddLotTab => addLotTab;
        internal List<Tab> TabsInOrder => tabsInOrder;
        internal List<MyHorizontalOrVerticalLayoutGroup> TabsLayouts => tabsLayouts;
        internal List<RectTransform> TabsLayoutsRectTransforms => tabsLayoutsRectTransforms;
    }
}
