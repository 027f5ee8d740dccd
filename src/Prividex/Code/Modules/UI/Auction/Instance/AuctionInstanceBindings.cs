/*
 * Holds Inspector-assigned references for the auction screen: premium and coin roots, the
 * clan-money toggle and layouts, the tab list and its layout, and the clan money displays. It
 * exposes them as read-only properties to other auction components, and the controller reads the
 * clan-money toggle from here. No logic runs here, and every property returns its serialized field
 * directly.
 */
using System.Collections.Generic;
using Prividex.Code.Common.Interfaces.UI;
using Prividex.Code.Common.UI.MyUnityUI;
using Prividex.Code.Common.UI.Tabs;
using UnityEngine;
using UnityEngine.UI;

namespace Prividex.Code.Modules.UI.Auction.Instance
{
    internal class AuctionInstanceBindings : MonoBehaviour
    {
        /// <summary>
        /// The properties return these serialized list instances themselves, so changes made
        /// through them alter this component's lists.
        /// </summary>
        [SerializeField] private List<GameObject> premiumRootObjects;
        [SerializeField] private List<GameObject> coinRootObjects;

        [SerializeField] private GameObject clanMoneyToggleRoot;
        [SerializeField] private GameObject playerMoneyLayout;
        [SerializeField] private GameObject clanMoneyLayout;

        [SerializeField] private GameObject addLotTab;
        [SerializeField] private List<Tab> tabsInOrder;
        [SerializeField] private MyHorizontalOrVerticalLayoutGroup tabsLayout;
        [SerializeField] private RectTransform tabsLayoutRectTransform;
        [SerializeField] private Toggle useClanMoneyFilter;
        [SerializeField] private GameObject clanCoinsMoneyDisplayGameObject;
        [SerializeField] private GameObject clanCrystalsMoneyDisplayGameObject;

        internal List<GameObject> PremiumRootObjects => premiumRootObjects;
        internal List<GameObject> CoinRootObjects => coinRootObjects;

        internal GameObject ClanMoneyToggleRoot => clanMoneyToggleRoot;
        internal Toggle UseClanMoneyFilter => useClanMoneyFilter;

        internal GameObject PlayerMoneyLayout => playerMoneyLayout;
        internal GameObject ClanMoneyLayout => clanMoneyLayout;

        /// <summary>
        /// GetComponent runs on every read and is not cached. Unity returns null when no component
        /// on that object implements IGeneralMoneyView.
        /// </summary>
        internal IGeneralMoneyView ClanCoinsMoneyDisplay =>
            clanCoinsMoneyDisplayGameObject.GetComponent<IGeneralMoneyView>();

        internal IGeneralMoneyView ClanCrystalsMoneyDisplay =>
            clanCrystalsMoneyDisplayGameObject.GetComponent<IGeneralMoneyView>();

        internal GameObject AddLotTab => addLotTab;
        internal List<Tab> TabsInOrder => tabsInOrder;
        internal RectTransform TabsLayoutRectTransform => tabsLayoutRectTransform;
        internal MyHorizontalOrVerticalLayoutGroup TabsLayout => tabsLayout;
    }
}
