/*
 * Drives one auction lot list panel: Start builds an AuctionUnifiedContentModel from the
 * serialized settings and the auction model's categories, subscribes to the view's events, clears
 * the filters and loads the first page. Each page load turns the model's filters, the selected
 * category and, for the all-lots type, the sort toggles into query parameters, then blocks the UI
 * through every IUIBlocker and fetches XML. HandleList rebuilds the model's lots from the reply,
 * starts a countdown tween for each lot and schedules a reload for when the soonest lot expires.
 * Favorite and remove actions send their own requests and reload on success, and
 * RespondOnAfterAuctionBid reloads after a bid. SetAuctionInstanceModel must be called before
 * Start, because Start and HandleList read auctionModel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Prividex.Code.Abstractions.XmlLoader;
using Prividex.Code.Common.Data.Item;
using Prividex.Code.Common.EnumsAndConstants.Item;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.UI;
using Prividex.Code.Common.Interfaces.UI.CharacterInfo;
using Prividex.Code.Common.Interfaces.UI.ItemWorks;
using Prividex.Code.Common.Interfaces.UI.ItemWorks.Item;
using Prividex.Code.Common.Interfaces.UI.MessageDisplay;
using Prividex.Code.Common.Interfaces.UI.YesNoWindow;
using Prividex.Code.Common.Utils;
using Prividex.Code.Modules.BugReporter.Abstractions;
using Prividex.Code.Modules.Localization.LocalizationService.Abstractions;
using Prividex.Code.Modules.Tweener.Abstractions;
using Prividex.Code.Modules.UI.Auction.Instance.MakeBid;
using Prividex.Code.Modules.UI.Auction.Instance.UnifiedContent.Lot;
using Prividex.Code.Modules.UI.Management.Abstractions;
using UnityEngine;
using Uis = Prividex.Code.Modules.UI.Management.Abstractions.Uis;

namespace Prividex.Code.Modules.UI.Auction.Instance.UnifiedContent
{
    /// <summary>
    /// One instance serves one content type, chosen by the serialized type field. It is registered
    /// with the convergence in Awake and unregistered in OnDestroy.
    /// </summary>
    internal class AuctionUnifiedContentController : MonoBehaviour, IAfterAuctionBidResponder
    {
        /// <summary>
        /// Source of every collaborator: Ask returns one service and AskAll returns every
        /// IUIBlocker. Awake calls it without a null check, so it must be assigned.
        /// </summary>
        [SerializeField] private com.rensavik.Unity.Convergence.Abstractions.AbstractConvergence convergence;
        [SerializeField] private AuctionUnifiedContentTypes type;
        [SerializeField] private AuctionUnifiedContentView contentView;
        /// <summary>
        /// Upper bound of the level filter: ClearFilters resets LevelTo to it, and
        /// UpdateClearFiltersAvailability treats LevelTo equal to it as unfiltered.
        /// </summary>
        [SerializeField] private int maximumLevel;
        [SerializeField] private AuctionUnifiedContentBindinds bindings;

        /// <summary>
        /// Gives the "ownership" request value for each content type. LoadPage indexes it directly,
        /// so a type missing from it would throw KeyNotFoundException.
        /// </summary>
        private Dictionary<AuctionUnifiedContentTypes, string> TypeToId;

        private AuctionUnifiedContentModel contentModel;
        private AuctionInstanceModel auctionModel;
        /// <summary>
        /// On first activation Unity calls OnEnable before Start, while contentModel is still null.
        /// This flag skips that first call, so only later re-enables trigger a refresh.
        /// </summary>
        private bool isStarted;
        private AuctionUnifiedContentCategoryModel currentlySelectedCategory;
        private ITweener tweener;
        private IRawLocalizationDataProvider localization;
        private IXmlLoader xmlLoader;
        private IItemModelsFactory itemModelsFactory;
        private AuctionInstancePathsProvider paths;
        /// <summary>
        /// Every countdown tween created in HandleList is kept here so OnDestroy can kill it.
        /// </summary>
        private List<ITween> tweens;
        private bool isDestroyed;
        /// <summary>
        /// At most one pending delayed reload: HandleList kills the old one before it schedules a
        /// new one.
        /// </summary>
        private ITween refreshTween;

        protected void Awake()
        {
            convergence.Register(this);
            TypeToId = new Dictionary<AuctionUnifiedContentTypes, string>
            {
                { AuctionUnifiedContentTypes.FavoriteLots, "4" },
                { AuctionUnifiedContentTypes.AllLots, "3" },
                { AuctionUnifiedContentTypes.MyBets, "2" },
                { AuctionUnifiedContentTypes.MyLots, "1" },
            };
            // These services are resolved once; the tweener is resolved later, in Start, so it
            // stays null until Start has run.
            localization = convergence.Ask<IRawLocalizationDataProvider>();
            xmlLoader = convergence.Ask<IXmlLoader>();
            itemModelsFactory = convergence.Ask<IItemModelsFactory>();
            paths = convergence.Ask<AuctionInstancePathsProvider>();
            tweens = new List<ITween>();
        }

        /// <summary>
        /// Must run before Start, which reads Categories; HandleList later reads IsCrystal from the
        /// same model.
        /// </summary>
        internal void SetAuctionInstanceModel(AuctionInstanceModel model)
        {
            auctionModel = model;
        }

        private void OnEnable()
        {
            if (isStarted)
            {
                RefreshPage();
            }
        }

        private void Start()
        {
            isStarted = true;
            tweener = convergence.Ask<ITweener>();
            // contentModel is created here rather than in Awake, so any handler that fires before
            // Start would find it null.
            contentModel = new AuctionUnifiedContentModel
            {
                Type = type,
                MaximumLevel = maximumLevel,
                Categories = auctionModel.Categories,
            };
            contentView.OnGoPage += LoadPage;
            // Reloads the current page number as stored, even 0; LoadPage clamps 0 to page 1.
            contentView.OnRefreshButtonClick += () => LoadPage(contentModel.CurrentPageNumber);
            contentView.Setup(contentModel, convergence.Ask<ILocalizationService>());
            contentView.OnLotRemoveButtonClick += HandleLotRemoveButtonClick;
            contentView.OnLotBidButtonClick += HandleLotBidButtonClick;
            contentView.OnLotBuyoutButtonClick += HandleLotBuyoutButtonClick;
            contentView.OnLotFavoriteToggleValueChange += HandleLotFavoriteValueChange;
            contentView.OnLotBuyerInfoButtonClick += (AuctionLotModel lotModel) => { convergence.Ask<ICharacterInfoLauncher>().LaunchCharacterInfo(lotModel.BidderId); };
            contentView.OnLotSellerInfoButtonClick += (AuctionLotModel lotModel) => { convergence.Ask<ICharacterInfoLauncher>().LaunchCharacterInfo(lotModel.OwnerId); };
            contentView.OnLotSellerPrivateMessageButtonClick += (AuctionLotModel lotModel) => { convergence.Ask<ICharacterPrivateMessageInvokeResponder>().RespondToCharacterPrivateMessageInvocation(lotModel.OwnerNickname); };
            contentView.OnClearFiltersButtonClick += ClearFilters;
            // These handlers run in subscription order: the filters reset first, then the page
            // reloads with cleared parameters, and finally availability is recomputed, which turns
            // the clear button off.
            contentView.OnClearFiltersButtonClick += RefreshPage;
            contentView.OnClearFiltersButtonClick += UpdateClearFiltersAvailability;
            // Filter edits only update the model and the clear button; the new filters go out on
            // the next page change, refresh, category click or sort toggle.
            contentView.OnRarityFilterChange += (ItemTags filterTag, bool value) => { contentModel.SetRarityFilterValue(filterTag, value); UpdateClearFiltersAvailability(); };
            contentView.OnLevelFromChange += (int value) => { contentModel.LevelFrom = value; UpdateClearFiltersAvailability(); };
            contentView.OnLevelToChange += (int value) => { contentModel.LevelTo = value; UpdateClearFiltersAvailability(); };
            contentView.OnSearchInputValueChange += (string value) => { contentModel.ItemNameFilterText = value; UpdateClearFiltersAvailability(); };
            contentView.OnCategoryClick += HandleCategoryClick;
            // A toggle turning off does nothing; only the toggle turning on reloads the page.
            bindings.SortOnTimeToggle.onValueChanged.AddListener((boolValue) => { if (boolValue) RefreshPage(); });
            bindings.SortOnPriceToggle.onValueChanged.AddListener((boolValue) => { if (boolValue) RefreshPage(); });
            // ClearFilters also resets the category and the filter visuals, so the first request
            // carries level 0 to maximumLevel and no title, rarity or category.
            ClearFilters();
            RefreshPage();
        }

        private void HandleLotFavoriteValueChange(AuctionLotModel lotModel, bool isNowFavorite)
        {
            NotifyAsyncStart();
            // The query is built by concatenation; for example, favoriting lot "17" appends
            // "?lot_id=17&is_favorite=1".
            var url = convergence.Ask<AuctionInstancePathsProvider>().FavoriteLotUrl + "?lot_id=" + lotModel.LotId + "&is_favorite=" + (isNowFavorite ? "1" : "0");
            xmlLoader.FetchAsync(url, xDocument =>
            {
                // The UI is unblocked before RefreshPage, which blocks it again for the list
                // request, so the block and unblock calls stay paired.
                NotifyAsyncEnd();
                RefreshPage();
            }, HandleError);
        }

        private void HandleCategoryClick(AuctionUnifiedContentCategoryModel targetCategoryModel)
        {
            SetCategoryTo(targetCategoryModel);
            UpdateClearFiltersAvailability();
            RefreshPage();
        }

        /// <summary>
        /// The Selected flags are updated before the field. Passing null clears every flag, because
        /// no category equals null.
        /// </summary>
        private void SetCategoryTo(AuctionUnifiedContentCategoryModel targetCategoryModel)
        {
            UpdateCategorySelectionIndication(contentModel.Categories, targetCategoryModel);
            currentlySelectedCategory = targetCategoryModel;
        }

        /// <summary>
        /// Walks the category tree depth-first and marks only the node that is the same reference
        /// as the target.
        /// </summary>
        private static void UpdateCategorySelectionIndication(List<AuctionUnifiedContentCategoryModel> categoriesList, AuctionUnifiedContentCategoryModel targetCategoryModel)
        {
            foreach (var category in categoriesList)
            {
                category.Selected = category == targetCategoryModel;
                UpdateCategorySelectionIndication(category.GetChildren(), targetCategoryModel);
            }
        }

        private void RefreshPage()
        {
            // CurrentPageNumber is 0 until the first reply arrives, so the first load asks for
            // page 1.
            LoadPage(contentModel.CurrentPageNumber > 0 ? contentModel.CurrentPageNumber : 1);
        }

        private void ClearFilters()
        {
            // Null and empty both count as no name filter, both here and in LoadPage.
            contentModel.ItemNameFilterText = null;
            contentModel.ClearRarityFilters();
            contentModel.LevelFrom = 0;
            contentModel.LevelTo = maximumLevel;
            contentView.UpdateFilterVisuals();
            SetCategoryTo(null);
        }

        private void UpdateClearFiltersAvailability()
        {
            // The clear button is offered when any filter differs from its cleared value. For
            // example, LevelFrom 10 with everything else at default makes isItClearNow false, so
            // IsClearFilterAvailable becomes true.
            var isItClearNow = true;
            isItClearNow = isItClearNow && string.IsNullOrEmpty(contentModel.ItemNameFilterText);
            isItClearNow = isItClearNow && !contentModel.GetActiveRarityFilters().Any();
            isItClearNow = isItClearNow && contentModel.LevelFrom == 0;
            isItClearNow = isItClearNow && contentModel.LevelTo == maximumLevel;
            isItClearNow = isItClearNow && currentlySelectedCategory == null;
            contentModel.IsClearFilterAvailable = !isItClearNow;
        }

        private void HandleLotBidButtonClick(AuctionLotModel lotModel)
        {
            var auctionMakeBidUi = convergence.Ask<IUiManager>().OpenArbitraryUi(Uis.AuctionMakeBid);
            var auctionMakeBid = auctionMakeBidUi.GetComponent<AuctionMakeBid>();
            // Bid and buyout open the same window; only the last argument differs, false for a bid
            // and true for a buyout.
            auctionMakeBid.Setup(auctionModel, lotModel, false);
        }

        private void HandleLotBuyoutButtonClick(AuctionLotModel lotModel)
        {
            var auctionMakeBidUi = convergence.Ask<IUiManager>().OpenArbitraryUi(Uis.AuctionMakeBid);
            var auctionMakeBid = auctionMakeBidUi.GetComponent<AuctionMakeBid>();
            auctionMakeBid.Setup(auctionModel, lotModel, true);
        }

        private void HandleLotRemoveButtonClick(AuctionLotModel lotModel)
        {
            var message = localization.GetLocalizedString("Auction.LotRendererStatics_removeLotConfirm");
            var yes = localization.GetLocalizedString("buttons.follow");
            var no = localization.GetLocalizedString("buttons.close");
            // The request is sent only from the yes callback; choosing no sends nothing.
            convergence.Ask<IYesNoWindow>().Show(message, yes, no, () =>
            {
                NotifyAsyncStart();
                var url = convergence.Ask<AuctionInstancePathsProvider>().RemoveLotUrl;
                url += "?lot_id=" + lotModel.LotId;
                xmlLoader.FetchAsync(url, xDocument =>
                {
                    NotifyAsyncEnd();
                    RefreshPage();
                }, HandleError);
            });
        }

        public void RespondOnAfterAuctionBid()
        {
            // An inactive panel skips the reload here, because OnEnable refreshes it when it is
            // shown again.
            if (gameObject.activeInHierarchy)
            {
                RefreshPage();
            }
        }

        private void LoadPage(int pageNumber)
        {
            var url = paths.ListUrl;
            var requestPageNumber = pageNumber > 0 ? pageNumber : 1;
            var parametersDictionary = new Dictionary<string, string>
            {
                { "ownership", TypeToId[type] },
                { "page_number", requestPageNumber.ToString() },
                { "page_size", "5" },
            };
            // When both toggles or neither is on, a silent report is sent but a sort is still
            // sent: time ("1") wins when both are on, and "2" is sent when neither is.
            if (type == AuctionUnifiedContentTypes.AllLots)
            {
                if (bindings.SortOnTimeToggle.isOn && bindings.SortOnPriceToggle.isOn)
                {
                    convergence.Ask<IBugReporter>().SendSilentBugReport("Double sorting", "Double sorting. Not fatal, but shouldn't have happened.");
                }
                if (!bindings.SortOnTimeToggle.isOn && !bindings.SortOnPriceToggle.isOn)
                {
                    convergence.Ask<IBugReporter>().SendSilentBugReport("No sorting", "No sorting. Not fatal, but shouldn't have happened.");
                }
                parametersDictionary.Add("sort_field", bindings.SortOnTimeToggle.isOn ? "1" : "2");
            }
            parametersDictionary.Add("level_from", contentModel.LevelFrom.ToString());
            parametersDictionary.Add("level_to", contentModel.LevelTo.ToString());
            // A category with an empty Id adds no filter. A top-level category (NestingLevel 0)
            // goes out as item_kind_grp, and a deeper one as item_kind.
            if (currentlySelectedCategory != null && !string.IsNullOrEmpty(currentlySelectedCategory.Id))
            {
                parametersDictionary.Add(currentlySelectedCategory.NestingLevel == 0 ? "item_kind_grp" : "item_kind", currentlySelectedCategory.Id);
            }
            if (!string.IsNullOrEmpty(contentModel.ItemNameFilterText))
            {
                parametersDictionary.Add("title", contentModel.ItemNameFilterText);
            }
            var rarityTagList = new List<string>();
            foreach (var itemTag in contentModel.GetActiveRarityFilters())
            {
                // ToHtmlStringRGB gives uppercase RRGGBB without a hash, so colors of pure red and
                // pure green become "#ff0000,#00ff00" in item_color_id.
                rarityTagList.Add("#" + ColorUtility.ToHtmlStringRGB(ItemTagsConverter.RarityTagToColor(itemTag)).ToLowerInvariant());
            }
            if (rarityTagList.Any())
            {
                parametersDictionary.Add("item_color_id", string.Join(",", rarityTagList));
            }

            // Each block is matched by one unblock in HandleList or HandleError.
            NotifyAsyncStart();
            xmlLoader.FetchAsync(url, parametersDictionary, HandleList, HandleError);
        }

        /// <summary>
        /// A reply can arrive after the object is destroyed; it then only unblocks the UI and is
        /// dropped without touching the scene.
        /// </summary>
        private void HandleList(global::System.Xml.Linq.XDocument xDocument)
        {
            NotifyAsyncEnd();
            if (isDestroyed)
            {
                return;
            }
            // Convert.ToInt32 on a null string returns 0, so a missing num_pages or page attribute
            // stores 0 pages and page 0.
            contentModel.RemoveAllLots();
            var numberOfPages = Convert.ToInt32(xDocument.Root?.Attribute("num_pages")?.Value);
            var currentPageNumber = Convert.ToInt32(xDocument.Root?.Attribute("page")?.Value);
            contentModel.SetPageData(numberOfPages, currentPageNumber);
            // A reply with no lot_list yields an empty page and schedules no auto-refresh.
            var lotList = xDocument.Root?.Element("lot_list")?.Elements("lot") ?? new List<global::System.Xml.Linq.XElement>();
            if (refreshTween != null)
            {
                refreshTween.Kill();
                refreshTween = null;
            }
            // int.MaxValue marks that no lot was read; it survives the loop only when the page is
            // empty.
            var minimumSleepTime = int.MaxValue;
            foreach (var lotElement in lotList)
            {
                var lotModel = ScriptableObject.CreateInstance<AuctionLotModel>();
                lotModel.IsCrystalMode = auctionModel.IsCrystal;
                lotModel.IsFavorite = Convert.ToBoolean(Convert.ToInt32(lotElement.Attribute("is_favorite")?.Value));
                lotModel.LotId = lotElement.Attribute("id")?.Value;
                lotModel.OwnerId = Convert.ToInt64(lotElement.Attribute("owner_uid")?.Value);
                lotModel.OwnerNickname = lotElement.Attribute("owner_nick")?.Value;
                lotModel.OwnerLevel = Convert.ToInt32(lotElement.Attribute("owner_level")?.Value);
                lotModel.BidderId = Convert.ToInt64(lotElement.Attribute("bidder_uid")?.Value);
                lotModel.BidderNickname = lotElement.Attribute("bidder_nick")?.Value;
                lotModel.BidderLevel = Convert.ToInt32(lotElement.Attribute("bidder_level")?.Value);
                lotModel.CurrentUserId = Convert.ToInt64(lotElement.Attribute("user_id")?.Value);
                lotModel.BidPrice = Convert.ToInt64(lotElement.Attribute("bid_price")?.Value);
                lotModel.MinimumBidStep = Convert.ToInt32(lotElement.Attribute("min_bid_step")?.Value);
                lotModel.BuyoutPrice = Convert.ToInt64(lotElement.Attribute("buyout_price")?.Value);
                lotModel.ExpiresInSeconds = Convert.ToInt32(lotElement.Attribute("expire_lot")?.Value);
                minimumSleepTime = Math.Min(minimumSleepTime, lotModel.ExpiresInSeconds);
                tweener.KillTweensOf(lotModel);
                // Drives the lot's ExpiresInSeconds toward 0, with its starting seconds as the
                // final argument; the tween is tracked so OnDestroy can kill it.
                var tween = tweener.TweenAnythingTo(() => lotModel.ExpiresInSeconds, value => lotModel.ExpiresInSeconds = value, 0, lotModel.ExpiresInSeconds);
                tweens.Add(tween);
                var itemElement = lotElement.Element("items")?.Element("item");
                if (itemElement != null)
                {
                    // Only the first items/item element is deserialized with XmlSerializer; a lot
                    // without one keeps Item unset.
                    var itemFull = (FullItemData)new global::System.Xml.Serialization.XmlSerializer(typeof(FullItemData)).Deserialize(itemElement.CreateReader());
                    IItemModel itemModel = itemModelsFactory.ProduceEmptyModel();
                    itemModel.PopulateFromFullData(itemFull);
                    itemModel.UserId = lotModel.OwnerId;
                    lotModel.Item = itemModel;
                }
                contentModel.AddLot(lotModel);
            }

            if (minimumSleepTime < int.MaxValue)
            {
                // The reload waits at least one second, so a lot that has expired or has no
                // expire_lot does not cause an immediate loop. For expiries of 40, 12 and 300
                // seconds, the reload comes after 12.
                minimumSleepTime = Math.Max(minimumSleepTime, 1);
                refreshTween = tweener.DelayedCall(minimumSleepTime, () =>
                {
                    // The field is cleared first, so the HandleList that follows does not kill a
                    // call that has already finished.
                    refreshTween = null;
                    RefreshPage();
                });
            }
        }

        private void HandleError(string error)
        {
            // The UI is unblocked before the error text is shown, so the message is reachable.
            NotifyAsyncEnd();
            convergence.Ask<IMessageDisplay>().ShowMessage(error);
        }

        private void NotifyAsyncStart()
        {
            convergence.AskAll<IUIBlocker>().ForEach((IUIBlocker responder) => responder.BlockUI());
        }

        private void NotifyAsyncEnd()
        {
            convergence.AskAll<IUIBlocker>().ForEach((IUIBlocker responder) => responder.UnblockUI());
        }

        private void OnDestroy()
        {
            // The null-conditional lets teardown proceed when convergence was never assigned.
            convergence?.Unregister(this);
            foreach (var tween in tweens)
            {
                tween.Kill();
            }
            tweens.Clear();
            refreshTween?.Kill();
            // Set last so replies still in flight see it in HandleList and only unblock the UI.
            isDestroyed = true;
        }
    }
}
