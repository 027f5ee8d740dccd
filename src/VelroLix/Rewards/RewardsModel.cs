/*
 * Builds and holds the state of the rewards screen from parsed medal, character and shop XML. The
 * constructor turns the two shop documents into a permanent and a temporary RewardsShopModel and
 * gathers the sorted list of stat names. After that, the screen reads and changes the tab, the
 * currency balances, the filters and the opened/total counters through properties. Each of those
 * setters raises its own event, so views refresh from events rather than by polling. Medal group
 * open states are kept in PlayerPrefs, apart from any instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using com.rensavik.Unity.Convergence.Abstractions;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.UI.MessageDisplay;
using Prividex.Code.Common.Xml;
using VelroLix.XmlModels.Rewards.GamePHPMedals;
using UnityEngine;

namespace VelroLix.Rewards
{
    public class RewardsModel
    {
        /// <summary>
        /// A public delegate field rather than an event, so callers can replace or invoke it
        /// directly; CurrentTab raises it on every assignment.
        /// </summary>
        public Action<RewardTab> OnTabChanged;

        private RewardTab _currentTab;

        public readonly RewardsShopModel PermanentShop;

        public readonly RewardsShopModel TemporaryShop;

        /// <summary>
        /// Backing value for Crystals; the constructor sets it from the user's real-money field.
        /// </summary>
        private float _crystals ;

        /// <summary>
        /// Backing value for Arts, set from the art coin count.
        /// </summary>
        private int _coins;

        /// <summary>
        /// Null means no name filter; ResetFilters returns it to null.
        /// </summary>
        private string _nameFilter = null;

        /// <summary>
        /// -1 means no stat is selected; ResetFilters restores -1.
        /// </summary>
        private int _statFilter = -1;

        private bool _isBuyableOnlyFilter = false;

        private bool _isUnpassedOnlyFilter = false;

        public int _temporaryMedalsAndAchievementsOpenedCount;

        public int _temporaryMedalsAndAchievementsTotalCount;

        public int _permanentAchievementsOpenedCount;

        public int _permanentAchievementsTotalCount;

        public int _permanentMedalsOpenedCount;

        public int _permanentMedalsTotalCount;

        private bool _isLevelFitOblyFilter = false;

        internal event System.Action OnSomeMedalBought;

        public event System.Action OnReloadRequested;

        public event System.Action<float> OnCystalsChanged;

        public event System.Action<int> OnArtsChanged;

        public event System.Action OnFiltersChanged;

        public event System.Action OnMedalsFiltered;

        public bool ReadOnly { get; private set; }

        public RewardTab CurrentTab
        {
            // Raises OnTabChanged even when the same tab is assigned again, unlike the currency
            // and filter setters.
            get => _currentTab; set
            {
                _currentTab = value;
                OnTabChanged?.Invoke(value);
            }
        }

        public Root GamePhpMedals { get; private set; }

        public XmlModels.Rewards.BuyMedalWindow.PersXml.Root PersXmlRoot { get; private set; }

        public int UserLevel { get; private set; }

        public float Crystals
        {
            get => _crystals; set
            {
                var oldValue = _crystals;
                _crystals = value;
                // Compares before notifying, so assigning 5 while the value is already 5 raises
                // nothing.
                if (oldValue != value)
                {
                    OnCystalsChanged?.Invoke(value);
                }
            }
        }

        public int Arts
        {
            get => _coins; set
            {
                var oldValue = _coins;
                _coins = value;
                if (oldValue != value)
                {
                    OnArtsChanged?.Invoke(value);
                }
            }
        }

        public IReadOnlyList<string> StatsList { get; private set; }

        /// <summary>
        /// Each filter setter raises OnFiltersChanged only when the value really changes, so
        /// setting the same value twice triggers one refresh.
        /// </summary>
        public string NameFilter { get => _nameFilter; set { if (_nameFilter != value) { _nameFilter = value; OnFiltersChanged?.Invoke(); } } }

        public int StatFilter { get => _statFilter; set { if (_statFilter != value) { _statFilter = value; OnFiltersChanged?.Invoke(); } } }

        public bool IsBuyableOnlyFilter { get => _isBuyableOnlyFilter; set { if (_isBuyableOnlyFilter != value) { _isBuyableOnlyFilter = value; OnFiltersChanged?.Invoke(); } } }

        public bool IsUnpassedOnlyFilter { get => _isUnpassedOnlyFilter; set { if (_isUnpassedOnlyFilter != value) { _isUnpassedOnlyFilter = value; OnFiltersChanged?.Invoke(); } } }
        /// <summary>
        /// Unlike the filters, these counter setters raise OnMedalsFiltered on every assignment,
        /// even when the value is unchanged, so updating all six counters raises the event six
        /// times.
        /// </summary>
        public int TemporaryMedalsAndAchievementsOpenedCount { get => _temporaryMedalsAndAchievementsOpenedCount; set { _temporaryMedalsAndAchievementsOpenedCount = value; OnMedalsFiltered?.Invoke(); } }        
        public int TemporaryMedalsAndAchievementsTotalCount { get => _temporaryMedalsAndAchievementsTotalCount; set { _temporaryMedalsAndAchievementsTotalCount = value; OnMedalsFiltered?.Invoke(); } }        
        public int PermanentAchievementsOpenedCount { get => _permanentAchievementsOpenedCount; set { _permanentAchievementsOpenedCount = value; OnMedalsFiltered?.Invoke(); } }
        public int PermanentAchievementsTotalCount { get => _permanentAchievementsTotalCount; set { _permanentAchievementsTotalCount = value; OnMedalsFiltered?.Invoke(); } }                
        public int PermanentMedalsOpenedCount { get => _permanentMedalsOpenedCount; set { _permanentMedalsOpenedCount = value; OnMedalsFiltered?.Invoke(); } }       
        public int PermanentMedalsTotalCount { get => _permanentMedalsTotalCount; set { _permanentMedalsTotalCount = value; OnMedalsFiltered?.Invoke(); } }
        public bool IsLevelFitOblyFilter { get => _isLevelFitOblyFilter; set { if (_isLevelFitOblyFilter != value) { _isLevelFitOblyFilter = value; OnFiltersChanged?.Invoke(); } } }

        /// <summary>
        /// A medals group's open state, kept between sessions under its key (its tab and group id);
        /// a group not saved yet is open.
        /// </summary>
        internal static bool GetMedalTabState(string key) => PlayerPrefs.GetInt("medals_group_" + key, 1) == 1;

        /// <summary>
        /// Writes 1 or 0 under the same "medals_group_" prefix that GetMedalTabState reads, so the
        /// two must use identical keys.
        /// </summary>
        internal static void SaveMedalTabState(string key, bool isOpen) => PlayerPrefs.SetInt("medals_group_" + key, isOpen ? 1 : 0);

        internal void FireOnSomeMedalBought()
        {
            // Bought listeners run before the reload request, so they see the model before any
            // reload it starts.
            OnSomeMedalBought?.Invoke();
            OnReloadRequested?.Invoke();
        }

        /// <summary>
        /// Writes the fields directly and raises OnFiltersChanged once at the end, instead of up to
        /// five times through the setters; it raises it even if no filter was set.
        /// </summary>
        public void ResetFilters()
        {
            _nameFilter = null;
            _statFilter = -1;
            _isBuyableOnlyFilter = false;
            _isUnpassedOnlyFilter = false;
            _isLevelFitOblyFilter = false;
            OnFiltersChanged?.Invoke();
        }

        public RewardsModel(XmlModels.Rewards.BuyMedalWindow.PersXml.Root persXmlRoot, Root gamePhpMedalsRoot, XDocument shopRootXDoc, XDocument shopBuyAwardsRootXDoc, bool readOnly, int userLevel)
        {
            ReadOnly = readOnly;
            PersXmlRoot = persXmlRoot;
            GamePhpMedals = gamePhpMedalsRoot;
            // First() throws InvalidOperationException when no "IconsPath" or "BuyLnk" param
            // exists, so the medals document must carry both.
            var iconsPath = gamePhpMedalsRoot.Medals.Fv.Param.Where(p => p.Name == "IconsPath").First().Value;
            var buyPath = gamePhpMedalsRoot.Medals.Fv.Param.Where(p => p.Name == "BuyLnk").First().Value;
            UserLevel = userLevel;

            // The value is parsed as an integer before it is stored in the float Crystals.
            Crystals = XmlModels.Rewards.Shop.StringExtensions.ToInt32(persXmlRoot.User_info.User_money_real);
            Arts = XmlModels.Rewards.Shop.StringExtensions.ToInt32(persXmlRoot.User_info.Art_coin_count);

            var shopRoot = shopRootXDoc.Deserialize<XmlModels.Rewards.Shop.Root>();
            var buyAwardsRoot = shopBuyAwardsRootXDoc.Deserialize<XmlModels.Rewards.Shop.Root>();

            // In read-only mode every temporary item is marked as achieved, joined into shopRoot,
            // and buyAwardsRoot then points at shopRoot, so both shops are built from one root
            // object.
            if (readOnly)
            {
                for (int i = 0; i < buyAwardsRoot.Item.Count; i++)
                {
                    buyAwardsRoot.Item[i].Achieve = "1";
                }
                shopRoot.JoinWith(buyAwardsRoot);
                buyAwardsRoot = shopRoot;
            }

            // The final flag is passed to every medal as IsPermanent: true for this shop, false
            // for the temporary one.
            PermanentShop = new RewardsShopModel(shopRoot, iconsPath, buyPath, true);
            TemporaryShop = new RewardsShopModel(buyAwardsRoot, iconsPath, buyPath, false);

            // Gathers stat texts from permanent medals only, drops duplicates and sorts them; for
            // example, medals with stats [Speed, Armor] and [Armor] give [Armor, Speed].
            StatsList = PermanentShop.Medals.Aggregate(new List<string>(), (list, medal) =>
            {
                if (medal.Stats != null)
                {
                    list.AddRange(medal.Stats.Select(s => s.Text));
                }
                return list;
            }, list => list)
                .Distinct().OrderBy(s => s)
                .ToList();

        }
    }
}
