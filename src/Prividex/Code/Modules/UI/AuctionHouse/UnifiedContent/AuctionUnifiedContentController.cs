/*
 * Drives one auction or exchange listing page in the UI. It turns the view's filter, category,
 * sort and paging input into query arguments, fetches an XML page of lots, and builds lot and item
 * models from it into the content model the view was set up with. Services come from
 * MainConvergence in Awake and Start, and the auction model must be supplied through
 * SetAuctionModel before Start reads its categories. Lot actions either open another window or
 * send a request and then reload the page. Each request starts the global preloader once and ends
 * it once on success or error, and the timers a page creates are killed by Clear.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;
using JetBrains.Annotations;
using Prividex.Code.Abstractions.XmlLoader;
using Prividex.Code.Common.Abstractions;
using Prividex.Code.Common.Abstractions.UI;
using Prividex.Code.Common.Abstractions.UI.CharacterInfo;
using Prividex.Code.Common.Abstractions.UI.ItemWorks;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using Prividex.Code.Common.Abstractions.UI.MessageDisplay;
using Prividex.Code.Common.Abstractions.UI.YesNoWindow;
using Prividex.Code.Common.Data.Item;
using Prividex.Code.Common.EnumsAndConstants.Item;
using Prividex.Code.Common.Utils;
using Prividex.Code.Modules.BugReporter.Abstractions;
using Prividex.Code.Modules.Localization.LocalizationService.Abstractions;
using Prividex.Code.Modules.MainConvergenceShortcut;
using Prividex.Code.Modules.Tweener.Abstractions;
using Prividex.Code.Modules.UI.AuctionHouse.MakeBid;
using Prividex.Code.Modules.UI.AuctionHouse.UnifiedContent.Lot;
using Prividex.Code.Modules.UI.Management.Abstractions;
using UnityEngine;
using UnityEngine.UI;

namespace Prividex.Code.Modules.UI.AuctionHouse.UnifiedContent
{
    /// <summary>
    /// Also answers finished bids and exchange sales by reloading, but only while the page is
    /// visible.
    /// </summary>
    internal class AuctionUnifiedContentController : AuctionModelAbstractReceiver, IAfterAuctionBidResponder,
        IAfterBirjaSellResponder
    {
        /// <summary>
        /// Selects which listing this instance shows. It is copied into contentModel in Start, but
        /// LoadPage and HandleList read this field directly for the ownership id, the URL and the
        /// per-type parsing.
        /// </summary>
        [SerializeField]
        private AuctionUnifiedContentTypes type;

        [SerializeField]
        private AuctionUnifiedContentView contentView;

        /// <summary>
        /// Upper end of the level range. ClearFilters resets LevelTo to it, and
        /// UpdateFiltersActivity treats LevelTo equal to it as no level filter.
        /// </summary>
        [SerializeField]
        private int maximumLevel;

        [SerializeField]
        private AuctionUnifiedContentBindinds bindings;

        /// <summary>
        /// Maps each listing type to the ownership argument of the list request. Values repeat
        /// across types: AllLots and NewBirjaEntry both send "3". The requests still differ because
        /// the exchange types go to BirjaListUrl and the others to AuctionListUrl.
        /// </summary>
        private Dictionary<AuctionUnifiedContentTypes, string> TypeToId;
        private AuctionUnifiedContentModel contentModel;
        private AuctionInstanceModel auctionModel;
        /// <summary>
        /// Set in Start so OnEnable does not reload before contentModel exists; Start does the
        /// first load itself.
        /// </summary>
        private bool isStarted;
        /// <summary>
        /// Null means no category filter. LoadPage adds a category argument only when this is set
        /// and has a non-empty Id.
        /// </summary>
        private AuctionCategoryModel currentlySelectedCategory;
        private ITweener tweener;
        private IRawLocalizationDataProvider localization;
        private IXmlLoader xmlLoader;
        private IItemModelsFactory itemModelsFactory;
        private AuctionInstancePathsProvider paths;
        /// <summary>
        /// Countdown tweens for the lots currently shown. Clear kills them and empties the list
        /// before each new page.
        /// </summary>
        private List<ITween> tweens;
        /// <summary>
        /// Set in OnDestroy so that a list response arriving later is dropped in HandleList.
        /// </summary>
        private bool isDestroyed;
        /// <summary>
        /// Pending delayed reload, timed to the first lot on the page that expires. Clear kills it.
        /// </summary>
        private ITween refreshTween;

        protected void Awake()
        {
            // Registration is undone in OnDestroy.
            MainConvergence.Register(this);

            TypeToId = new Dictionary<AuctionUnifiedContentTypes, string>
            {
                { AuctionUnifiedContentTypes.NewBirjaEntry, "3" },
                { AuctionUnifiedContentTypes.MyBirjaEntries, "2" },
                { AuctionUnifiedContentTypes.AllBirjaEntries, "1" },
                { AuctionUnifiedContentTypes.FavoriteLots, "4" },
                { AuctionUnifiedContentTypes.AllLots, "3" },
                { AuctionUnifiedContentTypes.MyBets, "2" },
                { AuctionUnifiedContentTypes.MyLots, "1" },
            };

            // Services are looked up once here, except the tweener, which Start fetches.
            localization = MainConvergence.Ask<IRawLocalizationDataProvider>();
            xmlLoader = MainConvergence.Ask<IXmlLoader>();
            itemModelsFactory = MainConvergence.Ask<IItemModelsFactory>();
            paths = MainConvergence.Ask<AuctionInstancePathsProvider>();
            tweens = new List<ITween>();
        }

        internal override void SetAuctionModel(AuctionInstanceModel model)
        {
            auctionModel = model;
        }

        private void OnEnable()
        {
            // Before Start runs contentModel is still null, so the first load is left to Start.
            if (isStarted)
            {
                RefreshPage();
            }
        }

        private void OnDisable()
        {
            // Stops the countdowns and any scheduled reload and empties the lots, so a hidden page
            // does no timed reloads.
            Clear();
        }

        private void Start()
        {
            isStarted = true;

            tweener = MainConvergence.Ask<ITweener>();

            // auctionModel must already be set through SetAuctionModel, since its Categories are
            // read here.
            contentModel = new AuctionUnifiedContentModel
            {
                Type = type,
                MaximumLevel = maximumLevel,
                Categories = auctionModel.Categories,
            };

            contentView.Setup(contentModel, MainConvergence.Ask<ILocalizationService>());
            // Page navigation in the view calls LoadPage directly, so it skips the NewBirjaEntry
            // filter check in RefreshPage.
            contentView.OnGoPage += LoadPage;
            contentView.OnBirjaSearchResultsLotClick += lotModel =>
                MainConvergence.Ask<IBirjaSearchResultsLotClickResponder>()
                    ?.RespondToLotItemContextButtonClick(lotModel);
            contentView.OnLotRemoveButtonClick += HandleLotRemoveButtonClick;
            contentView.OnLotBidButtonClick += HandleLotBidButtonClick;
            contentView.OnBirjaSellButtonClick += HandleBirjaSellButtonClick;
            contentView.OnBirjaCancelButtonClick += HandleBirjaCancelButtonClick;
            contentView.OnBirjaInStockFilterChange += HandleBirjaInStockFilterChange;
            contentView.OnLotBuyoutButtonClick += HandleLotBuyoutButtonClick;
            contentView.OnLotFavoriteToggleValueChange += HandleLotFavoriteValueChange;
            contentView.OnLotBuyerInfoButtonClick += lotModel =>
                MainConvergence.Ask<ICharacterInfoLauncher>().LaunchCharacterInfo(lotModel.BidderId);
            contentView.OnLotSellerInfoButtonClick += lotModel =>
                MainConvergence.Ask<ICharacterInfoLauncher>().LaunchCharacterInfo(lotModel.OwnerId);
            contentView.OnLotSellerPrivateMessageButtonClick += lotModel =>
                MainConvergence.Ask<ICharacterPrivateMessageInvokeResponder>()
                    .RespondToCharacterPrivateMessageInvocation(lotModel.OwnerNickname);
            // The three handlers run in the order they are added. Filters are reset first, so
            // RefreshPage sees IsAnyFilterActive false, and a NewBirjaEntry page shows no lots
            // instead of loading.
            contentView.OnClearFiltersButtonClick += ClearFilters;
            contentView.OnClearFiltersButtonClick += RefreshPage;
            contentView.OnClearFiltersButtonClick += UpdateFiltersActivity;
            // Filter edits only update the model and the active flag. No request is sent until the
            // page is refreshed, for example through Submit.
            contentView.OnRarityFilterChange += (filterTag, value) =>
            {
                contentModel.SetRarityFilterValue(filterTag, value);
                UpdateFiltersActivity();
            };
            contentView.OnLevelFromChange += value =>
            {
                contentModel.LevelFrom = value;
                UpdateFiltersActivity();
            };
            contentView.OnLevelToChange += value =>
            {
                contentModel.LevelTo = value;
                UpdateFiltersActivity();
            };
            contentView.OnSearchInputValueChange += value =>
            {
                contentModel.ItemNameFilterText = value;
                UpdateFiltersActivity();
            };
            // Searching by an item replaces every filter with the item's title. It returns to page
            // one, keeping the known page count, and then reloads.
            contentView.OnSeachByItemButtonClick += itemModel =>
            {
                ClearFilters();
                contentModel.ItemNameFilterText = itemModel.Title;
                contentView.UpdateFilterVisuals();
                UpdateFiltersActivity();
                contentModel.SetPageData(contentModel.NumberOfPages, 1);
                RefreshPage();
            };
            contentView.OnCategoryClick += HandleCategoryClick;

            // A toggle reloads only when it turns on; a toggle turning off sends no request.
            bindings.SortOnTimeToggle?.onValueChanged.AddListener(boolValue =>
            {
                if (boolValue)
                {
                    RefreshPage();
                }
            });

            bindings.SortOnPriceToggle?.onValueChanged.AddListener(boolValue =>
            {
                if (boolValue)
                {
                    RefreshPage();
                }
            });

            // The first load runs with default filters, so a NewBirjaEntry page starts empty with
            // its search criteria marked unspecified.
            ClearFilters();
            RefreshPage();
        }

        private void HandleBirjaInStockFilterChange(bool value)
        {
            contentModel.BirjaInStockFilter = value;
            UpdateFiltersActivity();
        }

        private void HandleLotFavoriteValueChange(AuctionLotModel lotModel, bool isNowFavorite)
        {
            NotifyAsyncStart();

            // The favorite flag is sent in the query string as 1 or 0. On success the page reloads
            // to show the server's state.
            var url = MainConvergence.Ask<AuctionInstancePathsProvider>().AuctionFavoriteLotUrl
                      + "?lot_id=" + lotModel.LotId
                      + "&is_favorite=" + (isNowFavorite
                          ? "1"
                          : "0");

            xmlLoader.FetchAsync(url, xDocument =>
            {
                NotifyAsyncEnd();
                RefreshPage();
            }, HandleError);
        }

        private void HandleCategoryClick(AuctionCategoryModel targetCategoryModel)
        {
            SetCategoryTo(targetCategoryModel);
            UpdateFiltersActivity();

            // Choosing a category goes back to page one and keeps the page count until the
            // response replaces it.
            contentModel.SetPageData(contentModel.NumberOfPages, 1);

            RefreshPage();
        }

        private void SetCategoryTo(AuctionCategoryModel targetCategoryModel)
        {
            UpdateCategorySelectionIndication(contentModel.Categories, targetCategoryModel);
            currentlySelectedCategory = targetCategoryModel;
        }

        /// <summary>
        /// Walks the category tree depth first and marks as selected only the node equal to the
        /// target. Passing null clears every flag.
        /// </summary>
        private static void UpdateCategorySelectionIndication(List<AuctionCategoryModel> categoriesList,
            AuctionCategoryModel targetCategoryModel)
        {
            foreach (var categoryModel in categoriesList)
            {
                categoryModel.Selected = categoryModel == targetCategoryModel;
                UpdateCategorySelectionIndication(categoryModel.GetChildren(), targetCategoryModel);
            }
        }

        private void RefreshPage()
        {
            // A new exchange entry page needs at least one active filter. Without one it sends no
            // request, shows no lots and marks the search criteria as unspecified.
            if (contentModel.Type == AuctionUnifiedContentTypes.NewBirjaEntry && !contentModel.IsAnyFilterActive)
            {
                contentModel.BirjaNewEntrySearchCriteriaUnspecified = true;
                Clear();
                return;
            }

            if (contentModel.Type == AuctionUnifiedContentTypes.NewBirjaEntry)
            {
                contentModel.BirjaNewEntrySearchCriteriaUnspecified = false;
            }

            // Reloads the recorded page, falling back to page 1 when that number is zero or
            // negative.
            LoadPage(contentModel.CurrentPageNumber > 0
                ? contentModel.CurrentPageNumber
                : 1);
        }

        /// <summary>
        /// Sets each filter back to the neutral value that UpdateFiltersActivity checks for. That
        /// is why IsAnyFilterActive is set to false directly here.
        /// </summary>
        private void ClearFilters()
        {
            contentModel.ItemNameFilterText = null;
            contentModel.ClearRarityFilters();
            contentModel.LevelFrom = 0;
            contentModel.LevelTo = maximumLevel;
            contentModel.BirjaInStockFilter = false;

            SetCategoryTo(null);

            contentModel.IsAnyFilterActive = false;

            contentView.UpdateFilterVisuals();
        }

        private void UpdateFiltersActivity()
        {
            // The local stays true only if the name is empty, no rarity is active, LevelFrom is 0,
            // LevelTo equals maximumLevel, no category is chosen and in-stock is off.
            // IsAnyFilterActive is its negation, so LevelFrom 5 alone makes the flag true.
            var filteringActive = string.IsNullOrEmpty(contentModel.ItemNameFilterText);
            filteringActive = filteringActive && !contentModel.GetActiveRarityFilters().Any();
            filteringActive = filteringActive && contentModel.LevelFrom == 0;
            filteringActive = filteringActive && contentModel.LevelTo == maximumLevel;
            filteringActive = filteringActive && currentlySelectedCategory == null;
            filteringActive = filteringActive && !contentModel.BirjaInStockFilter;

            contentModel.IsAnyFilterActive = !filteringActive;
        }

        /// <summary>
        /// Bid and buyout open the same window; the last Setup argument is false for a bid and true
        /// for a buyout.
        /// </summary>
        private void HandleLotBidButtonClick(AuctionLotModel lotModel)
        {
            var uiObject = MainConvergence.Ask<IUiManager>().OpenArbitraryUi(Uis.AuctionMakeBid);
            var bidController = uiObject.GetComponent<AuctionMakeBid>();
            bidController.Setup(auctionModel, lotModel, false);
        }

        private void HandleLotBuyoutButtonClick(AuctionLotModel lotModel)
        {
            var uiObject = MainConvergence.Ask<IUiManager>().OpenArbitraryUi(Uis.AuctionMakeBid);
            var bidController = uiObject.GetComponent<AuctionMakeBid>();
            bidController.Setup(auctionModel, lotModel, true);
        }

        private void HandleBirjaSellButtonClick(AuctionLotModel lotModel)
        {
            var uiObject = MainConvergence.Ask<IUiManager>().OpenArbitraryUi(Uis.BirjaSell);
            var bidController = uiObject.GetComponent<BirjaSellInstance.BirjaSell>();
            bidController.Setup(auctionModel, lotModel);
        }

        private void HandleLotRemoveButtonClick(AuctionLotModel lotModel)
        {
            var confirmMessage =
                localization.GetLocalizedString("Auction.LotRendererStatics_removeLotConfirm");

            var yesText = localization.GetLocalizedString("buttons.follow");
            var noText = localization.GetLocalizedString("buttons.close");

            // The request is sent only after the user confirms. On success the page reloads; on
            // failure HandleError ends the preloader and shows the error.
            MainConvergence.Ask<IYesNoWindow>().Show(confirmMessage, yesText, noText, () =>
            {
                NotifyAsyncStart();

                var url = MainConvergence.Ask<AuctionInstancePathsProvider>().AuctionRemoveLotUrl;
                url += "?lot_id=" + lotModel.LotId;

                xmlLoader.FetchAsync(url, xDocument =>
                {
                    NotifyAsyncEnd();
                    RefreshPage();
                }, HandleError);
            });
        }

        private void HandleBirjaCancelButtonClick(AuctionLotModel lotModel)
        {
            var confirmMessage =
                localization.GetLocalizedString("Auction.BurseCancelConfirm");

            var yesText = localization.GetLocalizedString("buttons.follow");
            var noText = localization.GetLocalizedString("buttons.close");

            MainConvergence.Ask<IYesNoWindow>().Show(confirmMessage, yesText, noText, () =>
            {
                NotifyAsyncStart();

                // Unlike lot removal, the lot id is sent in an argument dictionary rather than the
                // query string.
                var url = MainConvergence.Ask<AuctionInstancePathsProvider>().BirjaRemoveEntryUrl;
                var args = new Dictionary<string, string>
                {
                    { "lot_id", lotModel.LotId },
                };

                xmlLoader.FetchAsync(url, args, xDocument =>
                {
                    // The local count of exchange entries is lowered only after the server accepts
                    // the cancel.
                    auctionModel.BirjaEntriesCurrentQuantity--;

                    NotifyAsyncEnd();
                    RefreshPage();
                }, HandleError);
            });
        }

        public void Submit()
        {
            RefreshPage();
        }

        public void RespondAfterAuctionBid()
        {
            // A hidden page does not reload here; OnEnable reloads it when it is shown again.
            if (gameObject.activeInHierarchy)
            {
                RefreshPage();
            }
        }

        public void RespondAfterBirjaSell()
        {
            if (gameObject.activeInHierarchy)
            {
                RefreshPage();
            }
        }

        private void LoadPage([CanBeNull] int pageNumber)
        {
            // page_number falls back to 1 for zero or negative input. page_size is 42 for
            // NewBirjaEntry and 5 for every other type.
            var args = new Dictionary<string, string>
            {
                { "ownership", TypeToId[type] },
                { "page_number", (pageNumber > 0 ? pageNumber : 1).ToString() },
                { "page_size", contentModel.Type == AuctionUnifiedContentTypes.NewBirjaEntry ? "42" : "5" },
            };

            // The in-stock filter is sent only for AllBirjaEntries. For other types the flag
            // changes IsAnyFilterActive but not the request.
            if (type == AuctionUnifiedContentTypes.AllBirjaEntries && contentModel.BirjaInStockFilter)
            {
                args.Add("have", "1");
            }

            if (type == AuctionUnifiedContentTypes.AllLots ||
                type == AuctionUnifiedContentTypes.AllBirjaEntries)
            {
                // Exactly one sort toggle is expected to be on. Either mismatch is reported
                // silently and the request still goes out.
                if (bindings.SortOnTimeToggle.isOn && bindings.SortOnPriceToggle.isOn)
                {
                    MainConvergence.Ask<IBugReporter>()
                        .SendSilentBugReport("Double sorting", "Double sorting. Not fatal, but shouldn't have happened.");
                }

                if (!bindings.SortOnTimeToggle.isOn && !bindings.SortOnPriceToggle.isOn)
                {
                    MainConvergence.Ask<IBugReporter>().SendSilentBugReport("No sorting",
                        "No sorting. Not fatal, but shouldn't have happened.");
                }

                // sort_field is 1 when time sorting is on and 2 otherwise. With both toggles on,
                // time wins; with both off, 2 is sent.
                args.Add("sort_field", (bindings.SortOnTimeToggle.isOn ? 1 : 2).ToString());
            }

            args.Add("level_from", contentModel.LevelFrom.ToString());
            args.Add("level_to", contentModel.LevelTo.ToString());

            // Top-level categories (nesting level 0) filter by item_kind_grp and deeper ones by
            // item_kind, both using the category Id.
            if (currentlySelectedCategory != null && !string.IsNullOrEmpty(currentlySelectedCategory.Id))
            {
                args.Add(currentlySelectedCategory.NestingLevel == 0 ? "item_kind_grp" : "item_kind",
                    currentlySelectedCategory.Id);
            }

            if (!string.IsNullOrEmpty(contentModel.ItemNameFilterText))
            {
                args.Add("title", contentModel.ItemNameFilterText);
            }

            var rarityFilterTags = new List<string>();
            var rarities = contentModel.GetActiveRarityFilters();

            // Each active rarity becomes its color as six lowercase hex digits. The codes are
            // joined with commas, so two active rarities send two codes separated by one comma.
            foreach (var rarity in rarities)
            {
                rarityFilterTags.Add(ColorUtility.ToHtmlStringRGB(ItemTagsConverter.RarityTagToColor(rarity)).ToLowerInvariant());
            }

            if (rarityFilterTags.Any())
            {
                args.Add("item_color_id", string.Join(",", rarityFilterTags));
            }

            // HandleList or HandleError ends this preloader call.
            NotifyAsyncStart();

            var url = type switch
            {
                AuctionUnifiedContentTypes.AllBirjaEntries => paths.BirjaListUrl,
                AuctionUnifiedContentTypes.MyBirjaEntries => paths.BirjaListUrl,
                AuctionUnifiedContentTypes.NewBirjaEntry => paths.BirjaListUrl,
                _ => paths.AuctionListUrl,
            };

            // The fetch gets a copy of args.
            xmlLoader.FetchAsync(url, args.ToDictionary(pair => pair.Key, pair => pair.Value), HandleList,
                HandleError,
                true);
        }

        private void HandleList(XDocument xDocument)
        {
            // The fetch can complete after the object has been destroyed or disabled. Returning here
            // skips the view work on a destroyed or hidden object. NotifyAsyncEnd still runs first.
            NotifyAsyncEnd();

            if (isDestroyed || !isActiveAndEnabled)
            {
                return;
            }

            // Old lots and timers are cleared before the new page is parsed, so repeated reloads
            // never stack countdowns.
            Clear();

            // A missing attribute gives 0, because Convert.ToInt32 of a null string returns 0. The
            // same holds for each numeric lot field below.
            var numPages = Convert.ToInt32(xDocument.Root?.Attribute("num_pages")?.Value);
            var page = Convert.ToInt32(xDocument.Root?.Attribute("page")?.Value);

            contentModel.SetPageData(numPages, page);

            var lots = xDocument.Root?.Element("lot_list")
                ?.Elements("lot") ?? new List<XElement>();

            foreach (var lot in lots)
            {
                // is_favorite is parsed as a number, so any nonzero value counts as true.
                // anonymous and full_sell count as true only when they are exactly "1".
                var lotModel = new AuctionLotModel
                {
                    IsCrystalMode = auctionModel.IsCrystal,
                    IsFavorite = Convert.ToBoolean(Convert.ToInt32(lot.Attribute("is_favorite")?.Value)),
                    LotId = lot.Attribute("id")?.Value,
                    HaveSuchItemsCount = Convert.ToInt32(lot.Attribute("have")?.Value),
                    OwnerId = Convert.ToInt64(lot.Attribute("owner_uid")?.Value),
                    OwnerNickname = lot.Attribute("owner_nick")?.Value,
                    IsAnonymous = lot.Attribute("anonymous")?.Value == "1",
                    IsFillOrKill = lot.Attribute("full_sell")?.Value == "1",
                    OwnerLevel = Convert.ToInt32(lot.Attribute("owner_level")?.Value),
                    BidderId = Convert.ToInt64(lot.Attribute("bidder_uid")?.Value),
                    BidderNickname = lot.Attribute("bidder_nick")?.Value,
                    BidderLevel = Convert.ToInt32(lot.Attribute("bidder_level")?.Value),
                    BidPrice = Convert.ToInt64(lot.Attribute("bid_price")?.Value),
                    MinimumBidStep = Convert.ToInt32(lot.Attribute("min_bid_step")?.Value),
                    BuyoutPrice = Convert.ToInt64(lot.Attribute("buyout_price")?.Value),
                    ExpiresInSeconds = Convert.ToInt32(lot.Attribute("expire_lot")?.Value),
                };

                // Exchange price, demand and stock are parsed only for the two types that list
                // exchange entries. NewBirjaEntry lots leave them at their defaults.
                if (type is AuctionUnifiedContentTypes.AllBirjaEntries or AuctionUnifiedContentTypes.MyBirjaEntries)
                {
                    lotModel.BirjaPricePerPiece = Convert.ToInt64(lot.Attribute("burse_price")?.Value);
                    lotModel.BirjaDemand = Convert.ToInt32(lot.Attribute("burse_demand")?.Value);
                    lotModel.BirjaInStock = Convert.ToInt32(lot.Attribute("burse_in_stock")?.Value);
                }

                var itemElement = lot.Element("items")?.Element("item");

                if (itemElement != null)
                {
                    // Only the first item element under items is deserialized as FullItemData.
                    // Lots without one leave Item unset.
                    var serializer = new XmlSerializer(typeof(FullItemData));
                    var itemFullData = (FullItemData)serializer.Deserialize(itemElement.CreateReader());

                    var itemModel = itemModelsFactory.ProduceEmptyModel();
                    itemModel.PopulateFromFullData(itemFullData);

                    // The item's owner is the lot's seller, taken from owner_uid.
                    itemModel.UserId = lotModel.OwnerId;

                    // Items on a new exchange entry page get an extra tag that other listings do
                    // not add.
                    if (type == AuctionUnifiedContentTypes.NewBirjaEntry)
                    {
                        itemModel.AddTag(ItemTags.DuplicateNameSellItem);
                    }

                    lotModel.Item = itemModel;
                }

                contentModel.AddLot(lotModel);
            }

            // New exchange entry results get no countdowns and no timed reload.
            if (contentModel.Type == AuctionUnifiedContentTypes.NewBirjaEntry)
            {
                return;
            }

            // The smallest remaining lifetime across the lots decides when the page reloads. With
            // lots at 30 and 120 seconds, the reload comes after 30 seconds.
            var overallMinLifetimeSeconds = int.MaxValue;

            foreach (var lotModel in contentModel.ListLots())
            {
                overallMinLifetimeSeconds = Math.Min(overallMinLifetimeSeconds, lotModel.ExpiresInSeconds);

                // Each lot gets a tween that moves its ExpiresInSeconds toward 0, with the lot's
                // current seconds as the last argument.
                var tween = tweener.TweenAnythingTo(() => lotModel.ExpiresInSeconds,
                    value => lotModel.ExpiresInSeconds = value, 0,
                    lotModel.ExpiresInSeconds);
                tweens.Add(tween);
            }

            // The value is still int.MaxValue only when the page had no lots, or every lot
            // reported int.MaxValue, so no reload is scheduled.
            if (overallMinLifetimeSeconds >= int.MaxValue)
            {
                return;
            }

            // A lot already at 0 or below is raised to 1, so the reload waits at least one second.
            overallMinLifetimeSeconds = Math.Max(overallMinLifetimeSeconds, 1);

            refreshTween = tweener.DelayedCall(overallMinLifetimeSeconds, () =>
            {
                // refreshTween is cleared first, so a later Clear does not try to kill a tween
                // that has already fired.
                refreshTween = null;
                RefreshPage();
            });
        }

        /// <summary>
        /// Static, so it touches no instance state: it ends the preloader and shows the error text.
        /// </summary>
        private static void HandleError(string error)
        {
            NotifyAsyncEnd();

            MainConvergence.Ask<IMessageDisplay>().ShowMessage(error);
        }

        private static void NotifyAsyncStart()
        {
            MainConvergence.Ask<IGlobalPreloader>().LoadBegin();
        }

        private static void NotifyAsyncEnd()
        {
            MainConvergence.Ask<IGlobalPreloader>().LoadEnd();
        }

        private void OnDestroy()
        {
            // Unregisters and stops all timers, then sets isDestroyed so that a list response
            // arriving later is ignored.
            MainConvergence.Unregister(this);

            Clear();

            isDestroyed = true;
        }

        /// <summary>
        /// Kills every countdown and the scheduled reload, removes the lots, and resets the page
        /// data to zero pages and page zero. It runs on disable and destroy, before each new page,
        /// and when a NewBirjaEntry page has no filters.
        /// </summary>
        private void Clear()
        {
            foreach (var tween in tweens)
            {
                tween.Kill();
            }

            tweens.Clear();

            refreshTween?.Kill();

            contentModel.RemoveAllLots();
            contentModel.SetPageData(0, 0);
        }
    }
}
