/*
 * Builds the auction's shared model from the game model's raw XML and handles leaving the auction.
 * Awake registers the controller and reads the left_frame/fv param list and the nested
 * auctionConfig element into an AuctionInstanceModel. It then hands that same model to every
 * unified content controller and to the new-lot content. Start resolves the XML loader and passes
 * the model to the view, so the close call works only after Start has run. RespondToCloseCall
 * fetches the exit URL and, when the error code is 0, asks the game state checker to re-check the
 * state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using com.rensavik.Unity.Convergence.Abstractions;
using Prividex.Code.Abstractions.XmlLoader;
using Prividex.Code.Common.Interfaces.GameModel;
using Prividex.Code.Common.Interfaces.GameState;
using Prividex.Code.Common.Interfaces.PlayerData;
using Prividex.Code.Common.Interfaces.UI;
using Prividex.Code.Modules.UI.Auction.Instance.NewLotContent;
using Prividex.Code.Modules.UI.Auction.Instance.UnifiedContent;
using UnityEngine;

namespace Prividex.Code.Modules.UI.Auction.Instance
{
    internal class AuctionInstanceController : MonoBehaviour, ICloseCallUiResponder
    {
        [SerializeField] private AbstractConvergence convergence;
        [SerializeField] private AuctionInstanceBindings bindings;
        [SerializeField] private AuctionInstanceView view;
        [SerializeField] private List<AuctionUnifiedContentController> unifiedContentControllers;
        [SerializeField] private AuctionNewLotContent newLotContentController;


        private IXmlLoader xmlLoader;
        /// <summary>
        /// Created once in Awake and shared by reference with the view and the content controllers,
        /// so they all read the same values and events.
        /// </summary>
        private AuctionInstanceModel auctionModel;

        private void Awake()
        {
            convergence.Register(this);

            IGameModel gameModel =
                convergence.Ask<IGameModelProvider>().GetGameModel();

            // Each param is later found by its name child. If any link in this chain is missing,
            // the whole list is null and every lookup below yields null.
            List<XElement> configuration = gameModel
                .RawData?
                .Root?
                .Element("left_frame")?
                .Element("fv")?
                .Elements("param")
                .ToList();


            // Convert.ToInt32 turns a missing (null) value into 0, so absent params read as false
            // or 0, while a non-numeric value throws FormatException. Any nonzero integer becomes
            // true, for example "1" gives 1 and then true.
            auctionModel = new AuctionInstanceModel
            {
                ClanMoneyAllowed = Convert.ToBoolean(Convert.ToInt32(configuration?.Find(element =>
                        element?.Element("name")?.Value == "allowBuyByClan")?
                    .Element("value")?
                    .Value)),
                ClanCoins = Convert.ToInt32(configuration?.Find(element => element?.Element("name")?.Value == "clanMoney")?
                    .Element("value")?
                    .Value),
                ClanCrystals = Convert.ToInt32(configuration?.Find(element => element?.Element("name")?.Value == "clanMoneyReal")?
                    .Element("value")?
                    .Value)
            };

            XElement auctionConfigurationRoot = configuration?.Find(element =>
                    element?.Element("name")?.Value == "auctionConfig")?
                .Element("value")?
                .Element("root");

            // Percent attributes are whole numbers turned into fractions: taxdisc="15" gives 15 /
            // 100m = 0.15.
            auctionModel.TaxDiscountPercent =
                (decimal) Convert.ToInt32(auctionConfigurationRoot?.Attribute("taxdisc")?.Value) / 100m;

            XElement auctionConfiguration = auctionConfigurationRoot?.Element("config");

            int minimumCharacterLevelForLotCreation =
                Convert.ToInt32(auctionConfiguration?.Attribute("min_adder_level")?.Value);
            int maximumCharacterLevelForLotCreation =
                Convert.ToInt32(auctionConfiguration?.Attribute("max_adder_level")?.Value);
            IPlayerModel playerModel = convergence.Ask<ICurrentPlayerModelProvider>().GetPlayerModel();

            // Availability depends on the player's level, which may not be loaded yet, so this
            // handler runs now or on OnPopulated and unsubscribes itself so it runs at most once.
            // The range is inclusive: with a minimum of 10 and a maximum of 50, level 50 qualifies
            // and level 51 does not.
            void PopulateIsAddLotAvailableThen()
            {
                playerModel.OnPopulated -= PopulateIsAddLotAvailableThen;
                auctionModel.IsAddLotAvailable =
                    playerModel.Level >= minimumCharacterLevelForLotCreation &&
                    playerModel.Level <= maximumCharacterLevelForLotCreation;
            }

            if (playerModel.IsPopulated)
            {
                PopulateIsAddLotAvailableThen();
            }
            else
            {
                playerModel.OnPopulated += PopulateIsAddLotAvailableThen;
            }


            auctionModel.MinimumPriceBase = Convert.ToInt32(auctionConfiguration?.Attribute("min_price_base")?.Value);
            auctionModel.MinimumPricePercent =
                (decimal) Convert.ToInt32(auctionConfiguration?.Attribute("min_price_percent")?.Value) / 100m;

            auctionModel.BidStepMinimumBase =
                Convert.ToInt32(auctionConfiguration?.Attribute("min_bid_step_min_base")?.Value);
            auctionModel.BidStepMinimumPercent =
                (decimal) Convert.ToInt32(auctionConfiguration?.Attribute("min_bid_step_min_percent")?.Value) / 100m;

            auctionModel.BidStepMaximumBase =
                Convert.ToInt32(auctionConfiguration?.Attribute("min_bid_step_max_base")?.Value);
            auctionModel.BidStepMaximumPercent =
                (decimal) Convert.ToInt32(auctionConfiguration?.Attribute("min_bid_step_max_percent")?.Value) / 100m;

            auctionModel.BuyTaxBase = Convert.ToInt32(auctionConfiguration?.Attribute("buy_tax_base")?.Value);
            auctionModel.BuyTaxPercent =
                (decimal) Convert.ToInt32(auctionConfiguration?.Attribute("buy_tax_percent")?.Value) / 100m;

            IEnumerable<XElement> lifetimes =
                auctionConfiguration?.Element("lot_lifetime_list")?.Elements("lot_lifetime");
            // Lifetimes is always a list, empty when the config has no lot_lifetime_list.
            // Categories, by contrast, stays null when kind_groups is absent.
            auctionModel.Lifetimes = new List<AuctionInstanceModel.LotLifetimeData>();
            if (lifetimes is not null)
            {
                foreach (XElement lifetimeElement in lifetimes)
                {
                    // add_tax_percent uses the same whole-number-to-fraction scaling, and a
                    // missing attribute becomes 0.
                    AuctionInstanceModel.LotLifetimeData lotLifetimeData =
                        new AuctionInstanceModel.LotLifetimeData
                        {
                            Seconds = Convert.ToInt32(lifetimeElement.Attribute("seconds")?.Value),
                            TaxBase = Convert.ToInt32(lifetimeElement.Attribute("add_tax_base")?.Value),
                            TaxPercent = (decimal) Convert.ToInt32(lifetimeElement.Attribute("add_tax_percent")?.Value) /
                                         100m
                        };
                    auctionModel.Lifetimes.Add(lotLifetimeData);
                }
            }

            IEnumerable<XElement> categories = auctionConfiguration?.Element("kind_groups")?.Elements("kind_group");
            if (categories is not null)
            {
                auctionModel.Categories = ProcessCategories(categories, null, 0);
            }


            auctionModel.IsCrystal = Convert.ToBoolean(Convert.ToInt32(configuration?.Find(element =>
                    element?.Element("name")?.Value == "crystal")?
                .Element("value")?
                .Value));
            // The initial value counts the toggle only if its root is active in the hierarchy.
            // After that, the listener copies every toggle change straight into the model,
            // whatever the state of that root.
            auctionModel.UseClanMoney = bindings.ClanMoneyToggleRoot.activeInHierarchy &&
                                        bindings.UseClanMoneyFilter.isOn;
            
            bindings.UseClanMoneyFilter.onValueChanged.AddListener(boolValue => auctionModel.UseClanMoney = boolValue);
            // The content controllers receive the model here in Awake, before Start passes it to
            // the view.
            unifiedContentControllers.ForEach(contentController =>
                contentController.SetAuctionInstanceModel(auctionModel));
            newLotContentController.SetAuctionModel(auctionModel);
        }

        /// <summary>
        /// Turns category elements into models at the given nesting level and returns only that
        /// level's list. Deeper kind elements are built by the recursive call, whose return value
        /// is dropped, so they reach the tree only through AddChild on their parent. For example, a
        /// kind_group holding two kind elements gives one level-0 category with two level-1
        /// children.
        /// </summary>
        private static List<AuctionUnifiedContentCategoryModel> ProcessCategories(
            IEnumerable<XElement> categories,
            AuctionUnifiedContentCategoryModel parentCategory,
            int nestingLevel
        )
        {
            List<AuctionUnifiedContentCategoryModel> result = new List<AuctionUnifiedContentCategoryModel>();
            foreach (XElement categoryElement in categories)
            {
                AuctionUnifiedContentCategoryModel category = new AuctionUnifiedContentCategoryModel
                {
                    Id = categoryElement.Attribute("id")?.Value,
                    Title = categoryElement.Element("title")?.Value,
                    NestingLevel = nestingLevel
                };

                if (category.Id is null)
                {
                    // A category without an id attribute aborts the whole parse, and with it the
                    // rest of Awake.
                    throw new Exception("Category id is null, sorry.");
                }

                parentCategory?.AddChild(category);
                result.Add(category);
                IEnumerable<XElement> children = categoryElement.Elements("kind");
                ProcessCategories(children, category, nestingLevel + 1);
            }

            return result;
        }

        private void OnDestroy() => convergence?.Unregister(this);

        private void Start()
        {
            xmlLoader = convergence.Ask<IXmlLoader>();

            view.SetModels(auctionModel);
        }

        public void RespondToCloseCall()
        {
            // Uses the exit URL built by the paths provider, which must already be registered with
            // the convergence. Success is signalled only by an error attribute equal to "0". A
            // missing attribute or root yields null and is logged like any other code, and a
            // failed fetch is logged the same way.
            xmlLoader.FetchAsync(
                convergence.Ask<AuctionInstancePathsProvider>().ExitUrl,
                xDocument =>
                {
                    string error = xDocument?.Root?.Attribute("error")?.Value;
                    if (error == "0")
                    {
                        convergence.Ask<IGameStateChangeChecker>().CheckGameStateChange();
                    }
                    else
                    {
                        Debug.LogError($"Could not exit Auction, sorry. Error: {error}");
                    }
                },
                error => Debug.LogError($"Could not exit Auction, sorry. Error: {error}"),
                false);
        }
    }
}
