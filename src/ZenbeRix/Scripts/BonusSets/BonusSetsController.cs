/*
 * Runs the bonus sets screen. Start subscribes to the view's events, blocks the UI and requests
 * the set list, and the loaded sets become tabs grouped by TypeName. Picking a tab filters the
 * sets and clears every selection. Clicking a set loads its full info the first time and then
 * opens its list. Picking a sub-set fetches only the article models not yet in _itemsCache, pairs
 * each sub-set item with its model, filters the pairs by the active toggles and shows the items
 * with the stats of the sub-set's own article. The async callbacks read _currentSubSet when they
 * arrive, not when the request was made.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZenbeRix.Common.Universal;
using Prividex.Code.Common.Abstractions.PlayerData;
using Prividex.Code.Common.Abstractions.UI.ItemWorks;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using UnityEngine;
using static ZenbeRix.Common.Universal.Shortcuts;

namespace ZenbeRix.Scripts.BonusSets
{
    public class BonusSetsController : MonoBehaviour
    {
        /// <summary>
        /// Source of every user event handled here and target of every display call.
        /// </summary>
        [SerializeField] private BonusSetsView _view;

        /// <summary>
        /// Full list from the last load; tab filtering always starts from it.
        /// </summary>
        private List<BonusSetsXmlStructures.ShortBonusSetInfo> _allSets;
        private List<BonusSetsXmlStructures.ShortBonusSetInfo> _filteredSets;

        /// <summary>
        /// The current set, sub-level and sub-set; a tab change resets all three to null.
        /// </summary>
        private BonusSetCompound _currentSet;
        private BonusSubLevelCompound _currentSubLevel;
        private BonusSubSetCompound _currentSubSet;

        /// <summary>
        /// The MyClan toggle compares each item's ClanId with this value. It stays "0" until data
        /// arrives, and "0" is also the ClanId that the Clan toggle treats as no clan.
        /// </summary>
        private string _userClanId = "0";

        /// <summary>
        /// Maps each item of the current sub-set to the model found by its ArtId. A value is null
        /// when no model with that article id is cached.
        /// </summary>
        private Dictionary<BonusSetsXmlStructures.BonusSubSetItem, IItemModel> _allItems =
            new Dictionary<BonusSetsXmlStructures.BonusSubSetItem, IItemModel>();

        /// <summary>
        /// The part of _allItems that passes the active toggles; this is what the view shows.
        /// </summary>
        private Dictionary<BonusSetsXmlStructures.BonusSubSetItem, IItemModel> _filteredItems =
            new Dictionary<BonusSetsXmlStructures.BonusSubSetItem, IItemModel>();

        /// <summary>
        /// Models build up across sub-set selections and nothing here clears them, so an article id
        /// already cached is never requested again.
        /// </summary>
        private List<IItemModel> _itemsCache = new List<IItemModel>();

        private void Start()
        {
            _view.OnBonusTypeTabChoosed += OnBonusTypeTabChoosed;
            _view.OnSetClicked += OnSetClicked;
            _view.OnSubLevelClicked += OnSubLevelClicked;
            _view.OnSubSetClicked += OnSubSetClicked;
            _view.OnTogglesSelected += OnTogglesSelected;
            _view.OnItemInfoButtonClicked += OnItemInfoButtonClicked;

            // The UI stays blocked until either the data callback or OnGetError unblocks it.
            _view.BlockUI(true);
            LoadingUtils.Get<BonusSetsXmlStructures.BonusSetsRoot>(
                "xml/bnssetxml.php?mode=list",
                OnBonusSetsDataLoaded,
                OnGetError);
        }

        private void OnGetError(string error)
        {
            _view.BlockUI(false);
            Shortcuts.MessageDisplay.ShowMessage(error);
        }

        /// <summary>
        /// Tabs keep the order in which each type first appears, and repeated types are skipped.
        /// For example, types A, B, A give tabs [A, B].
        /// </summary>
        private void OnBonusSetsDataLoaded(BonusSetsXmlStructures.BonusSetsRoot data)
        {
            _userClanId = data.UserClanId;
            
            _allSets = data.BonusSets;
            List<string> tabs = new List<string>();
            foreach (var set in _allSets)
            {
                if (!tabs.Contains(set.TypeName))
                {
                    tabs.Add(set.TypeName);
                }
            }

            _view.SetTabs(tabs);
            _view.SetMain();
            _view.BlockUI(false);
        }

        private void OnBonusTypeTabChoosed(string title)
        {
            _filteredSets = _allSets.FindAll((s) => s.TypeName == title);
            _view.SetList(_filteredSets);
            _currentSet = null;
            _currentSubLevel = null;
            _currentSubSet = null;
        }

        private void OnSetClicked(BonusSetCompound set)
        {
            _currentSet = set;
            // A null FullModel means the details were never loaded. The set is fetched by id and
            // opened in OnBonusSetDataLoaded; otherwise it opens at once.
            if (_currentSet.FullModel == null)
            {
                _view.BlockUI(true);
                LoadingUtils.Get<BonusSetsXmlStructures.FullBonusSetInfo>(
                    $"xml/bnssetxml.php?mode=get&id={_currentSet.ShortModel.Id}",
                    OnBonusSetDataLoaded,
                    OnGetError);
            }
            else
            {
                _currentSet.OnListOpenerButtonClicked();
            }
        }

        private void OnBonusSetDataLoaded(BonusSetsXmlStructures.FullBonusSetInfo data)
        {
            // Fills the set with the full info, then opens its list exactly as the cached branch
            // does.
            _currentSet.UpdateView(_currentSet.ShortModel, data);
            _view.BlockUI(false);
            _currentSet.OnListOpenerButtonClicked();
        }

        private void OnSubLevelClicked(BonusSubLevelCompound subLevel)
        {
            _currentSubLevel = subLevel;
            _currentSubLevel.OnListOpenerButtonClicked();
        }

        private void OnSubSetClicked(BonusSubSetCompound subSet)
        {
            // Re-clicking the active sub-set returns early, so no reload happens. Otherwise the
            // old sub-set is deactivated before the new one is activated.
            if (subSet == _currentSubSet) return;
            if (_currentSubSet != null)
            {
                _currentSubSet.SetActive(false);
            }

            _currentSubSet = subSet;
            if (_currentSubSet != null)
            {
                _currentSubSet.SetActive(true);
            }

            LoadItems();
        }

        /// <summary>
        /// Clears both item maps, then collects the article ids that are missing from the cache:
        /// the sub-set's own ArtId, which supplies the stats, plus each item's ArtId. For example,
        /// with 10 cached and a sub-set ArtId 5 holding items 10 and 11, it requests [5, 11].
        /// </summary>
        private void LoadItems()
        {
            _allItems.Clear();
            _filteredItems.Clear();
            var itemsArr = new List<long>();
            if (!_itemsCache.Any((fid) => fid.ArticuleId == _currentSubSet.Model.ArtId))
            {
                itemsArr.Add(_currentSubSet.Model.ArtId);
            }

            _currentSubSet.Model.Items.ForEach((item) =>
            {
                if (!_itemsCache.Any((fid) => fid.ArticuleId == item.ArtId))
                {
                    itemsArr.Add(item.ArtId);
                }
            });
            // When nothing is missing, OnItemsDataLoaded is called directly with an empty list, so
            // the same display path runs synchronously.
            if (itemsArr.Count > 0)
            {
                _view.BlockUI(true);
                Shortcuts.ItemsInfoProvider.FetchItemModelsForItemArticuleIds(itemsArr.ToArray(), OnItemsDataLoaded);
            }
            else
            {
                OnItemsDataLoaded(new List<IItemModel>());
            }
        }

        private void OnItemsDataLoaded(List<IItemModel> items)
        {
            _itemsCache.AddRange(items);
            foreach (var model in _currentSubSet.Model.Items)
            {
                // Each item is looked up in the whole cache, so models fetched for earlier
                // sub-sets are reused.
                _allItems.Add(model, _itemsCache.Find((item) => item.ArticuleId == model.ArtId));
            }

            // Uses the toggles already active in the view, so a newly chosen sub-set respects
            // them.
            FilterItems(_view.ActiveToggles);
            _view.SetItems(_filteredItems);
            // The stats come from the model of the sub-set's own ArtId, not from any of its items.
            IItemModel info = _itemsCache.Find((item) => item.ArticuleId == _currentSubSet.Model.ArtId);
            _view.SetStats(info);
            _view.BlockUI(false);
        }

        private void OnItemInfoButtonClicked(IItemModel itemModel)
        {
            _view.ShowItemHint(itemModel);
        }

        private void OnTogglesSelected(List<ToggleType> activeToggles)
        {
            // Toggle changes are ignored until some sub-set has loaded items.
            if (_allItems.Count == 0 || _currentSubSet == null) return;
            FilterItems(activeToggles);
            _view.SetItems(_filteredItems);
            IItemModel info = _itemsCache.Find((item) => item.ArticuleId == _currentSubSet.Model.ArtId);
            _view.SetStats(info);
        }

        /// <summary>
        /// An item is kept only if it meets every active toggle. With no toggles active, all items
        /// pass. For example, with Game and Level on and player level 20, an item with IsGame "1"
        /// and Level 25 is skipped.
        /// </summary>
        private void FilterItems(List<ToggleType> activeToggles)
        {
            if (_allItems.Count == 0) return;
            _filteredItems.Clear();
            foreach (var pair in _allItems)
            {
                if (activeToggles.Contains(ToggleType.Game))
                {
                    if (pair.Key.IsGame == "0") continue;
                }

                if (activeToggles.Contains(ToggleType.MyClan))
                {
                    if (pair.Key.ClanId != _userClanId) continue;
                }

                if (activeToggles.Contains(ToggleType.Clan))
                {
                    if (pair.Key.ClanId == "0") continue;
                }

                if (activeToggles.Contains(ToggleType.Level))
                {
                    // Keeps items whose Level is at most the player's current level.
                    if (Shortcuts.CurrentPlayer.GetPlayerModel().Level < pair.Key.Level) continue;
                }
                
                if (activeToggles.Contains(ToggleType.Artefact))
                {
                    if (pair.Key.IsArtifact == "0") continue;
                }
                
                if (activeToggles.Contains(ToggleType.Individual))
                {
                }
                _filteredItems.Add(pair.Key, pair.Value);
            }
        }
    }
}
