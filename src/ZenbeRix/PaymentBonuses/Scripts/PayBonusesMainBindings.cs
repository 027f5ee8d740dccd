/*
 * Holds the payment window's tab strip references. The main controller rebuilds the horizontal
 * layout group and its RectTransform once and then disables the group, and it sets the captions of
 * the common, bonuses, promos and history tabs.
 */
using Prividex.Code.Common.UI.MyUnityUI;
using Prividex.Code.Common.UI.Tabs;
using UnityEngine;

namespace ZenbeRix.PaymentBonuses.Scripts
{
    public class PayBonusesMainBindings : MonoBehaviour
    {
        [SerializeField] private MyHorizontalLayoutGroup _tabsGroupHorizontalLayout;
        [SerializeField] private RectTransform _tabsGroupRectTransform;
        [SerializeField] private Tab _commonTab;
        [SerializeField] private Tab _bonusesTab;
        [SerializeField] private Tab _promosTab;
        [SerializeField] private Tab _historyTab;
        
        public MyHorizontalLayoutGroup TabsGroupHorizontalLayout => _tabsGroupHorizontalLayout;

        public RectTransform TabsGroupRectTransform => _tabsGroupRectTransform;

        public Tab CommonTab => _commonTab;

        public Tab BonusesTab => _bonusesTab;

        public Tab PromosTab => _promosTab;

        public Tab HistoryTab => _historyTab;
    }
}
