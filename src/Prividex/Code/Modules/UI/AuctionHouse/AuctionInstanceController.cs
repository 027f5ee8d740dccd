/*
 * Builds the AuctionInstanceModel for one auction screen from the game model's raw XML and hands
 * it to every receiver and to the view. In Awake it finds named param entries under left_frame/fv
 * and reads clan money and flags from them. It then parses the nested auctionConfig root for
 * quantities, discounts, price and tax rules, lot lifetimes and the category tree. Add-lot
 * availability depends on the player's level, so it is computed at once or deferred until the
 * player model is populated. Start passes the finished model to the view after all Awake calls
 * have run.
 */
using Prividex.Code.Common.Interfaces.GameModel;
using Prividex.Code.Abstractions.XmlLoader;
using Prividex.Code.Common.Abstractions.PlayerData;
using Prividex.Code.Common.Utils;
using Prividex.Code.Modules.MainConvergenceShortcut;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Prividex.Code.Modules.UI.AuctionHouse
{
    internal class AuctionInstanceController : MonoBehaviour
    {
        [SerializeField] private AuctionInstanceBindings bindings;
        [SerializeField] private AuctionInstanceView view;
        [SerializeField] List<AuctionModelAbstractReceiver> auctionModelReceivers;
        
        private IXmlLoader xmlLoader;
        private AuctionInstanceModel auctionModel;

        private void Awake()
        {
            var gameModel = MainConvergence.Ask<IGameModelProvider>().GetGameModel();
            // If any element on this path is missing, the list is null and every later lookup
            // yields null. Convert turns a null string into 0 or false instead of throwing, but a
            // non-numeric value throws FormatException.
            var auctionConfigParameters = gameModel.RawData?.Root?.Element("left_frame")?.Element("fv")?.Elements("param").ToList();
            
            // Flags arrive as integers: any non-zero number gives true, while "0" or an absent
            // entry gives false.
            auctionModel = new AuctionInstanceModel
            {
                ClanMoneyAllowed = Convert.ToBoolean(Convert.ToInt32(auctionConfigParameters?.Find(element => element?.Element("name")?.Value == "allowBuyByClan")?.Element("value")?.Value)),
                ClanCoins = Convert.ToInt32(auctionConfigParameters?.Find(element => element?.Element("name")?.Value == "clanMoney")?.Element("value")?.Value)
            };

            // Crystals are parsed as decimal only when present, so an absent entry leaves
            // ClanCrystals at 0 and raises no change event.
            var clanCrystalsString = auctionConfigParameters?.Find(element => element?.Element("name")?.Value == "clanMoneyReal")?.Element("value")?.Value;
            if (! string.IsNullOrEmpty(clanCrystalsString))
            {
                auctionModel.ClanCrystals = clanCrystalsString.ToDecimal();
            }
            
            // The value of auctionConfig holds a nested root element whose attributes and config
            // child carry the remaining settings.
            var auctionParameters = auctionConfigParameters?.Find(element => element?.Element("name")?.Value == "auctionConfig")?.Element("value")?.Element("root");

            auctionModel.BirjaEntriesMaximumQuantity = Convert.ToInt32(auctionParameters?.Attribute("burse_entries_max_qty")?.Value);
            auctionModel.BirjaEntriesCurrentQuantity = Convert.ToInt32(auctionParameters?.Attribute("burse_entries_cur_qty")?.Value);
            
            // Percentages arrive as whole numbers and are divided by 100m to get a decimal
            // fraction: taxdisc="15" gives 0.15. Integer division would have truncated this to 0.
            auctionModel.TaxDiscountPercent = Convert.ToInt32(auctionParameters?.Attribute("taxdisc")?.Value) / 100m;
            auctionModel.BirjaTaxDiscountPercent = Convert.ToInt32(auctionParameters?.Attribute("burse_taxdisc")?.Value) / 100m;
            
            var config = auctionParameters?.Element("config");
            
            var minimumCharacterLevelForLotCreation = Convert.ToInt32(config?.Attribute("min_adder_level")?.Value);
            var maximumCharacterLevelForLotCreation = Convert.ToInt32(config?.Attribute("max_adder_level")?.Value);
            // The cast assumes the registered provider also implements
            // IUncertainPlayerModelProvider; otherwise it throws InvalidCastException.
            var playerModel = ((IUncertainPlayerModelProvider)MainConvergence.Ask<ICurrentPlayerModelProvider>()).GetPlayerModel();
            // When the player's data has not arrived yet, the check waits for OnPopulated. The
            // local function unsubscribes itself, so it applies once.
            if (playerModel.IsPopulated)
            {
                SetupAddLotTabAvailability();
            }
            else
            {
                playerModel.OnPopulated += SetupAddLotTabAvailability;
            }
            
            auctionModel.MinimumPriceBase = Convert.ToInt32(config?.Attribute("min_price_base")?.Value);
            auctionModel.MinimumPricePercent = Convert.ToInt32(config?.Attribute("min_price_percent")?.Value) / 100m;
            auctionModel.BirjaMinimumPriceBase = Convert.ToInt32(config?.Attribute("burse_min_price_base")?.Value);
            auctionModel.BirjaMinimumPricePercent = Convert.ToInt32(config?.Attribute("burse_min_price_percent")?.Value) / 100m;
            auctionModel.BidStepMinimumBase = Convert.ToInt32(config?.Attribute("min_bid_step_min_base")?.Value);
            auctionModel.BidStepMinimumPercent = Convert.ToInt32(config?.Attribute("min_bid_step_min_percent")?.Value) / 100m;
            auctionModel.BidStepMaximumBase = Convert.ToInt32(config?.Attribute("min_bid_step_max_base")?.Value);
            auctionModel.BidStepMaximumPercent = Convert.ToInt32(config?.Attribute("min_bid_step_max_percent")?.Value) / 100m;
            auctionModel.BuyTaxBase = Convert.ToInt32(config?.Attribute("buy_tax_base")?.Value);
            auctionModel.BuyTaxPercent = Convert.ToInt32(config?.Attribute("buy_tax_percent")?.Value) / 100m;
            auctionModel.BirjaSellTaxBase = Convert.ToInt32(config?.Attribute("burse_sell_tax_base")?.Value);
            auctionModel.BirjaSellTaxPercent = Convert.ToInt32(config?.Attribute("burse_sell_tax_percent")?.Value) / 100m;
            
            auctionModel.BirjaNewEntryHightlightPrice = Convert.ToInt32(config?.Attribute("burse_new_entry_highlight_price")?.Value);
            
            var lifetimes = config?.Element("lot_lifetime_list")?.Elements("lot_lifetime");

            // Lifetimes is always a list, empty when lot_lifetime_list is absent. Categories, by
            // contrast, stays null when kind_groups is absent.
            auctionModel.Lifetimes = new List<AuctionLifetimeData>();

            if (lifetimes is not null)
            {
                foreach (var lifetimeElement in lifetimes)
                {
                    var lifetimeData = new AuctionLifetimeData
                    {
                        Seconds = Convert.ToInt32(lifetimeElement.Attribute("seconds")?.Value),
                        TaxBase = Convert.ToInt32(lifetimeElement.Attribute("add_tax_base")?.Value),
                        TaxPercent = Convert.ToInt32(lifetimeElement.Attribute("add_tax_percent")?.Value) / 100m
                    };

                    auctionModel.Lifetimes.Add(lifetimeData);
                }
            }

            var categories = config?.Element("kind_groups")?.Elements("kind_group");
            if (categories is not null)
            {
                // Top-level kind_group elements start at nesting level 0 with no parent; their
                // kind children are added recursively.
                auctionModel.Categories = AuctionCategoriesProcessor.ProcessCategories(categories, parentCategory: null, 0);
            }

            auctionModel.IsCrystal = Convert.ToBoolean(Convert.ToInt32(auctionConfigParameters?.Find(element => element?.Element("name")?.Value == "crystal")?.Element("value")?.Value));
            // Clan money starts in use only when its toggle is both visible in the hierarchy and
            // switched on. Later toggle changes are written straight into the model.
            auctionModel.UseClanMoney = bindings.ClanMoneyToggleRoot.activeInHierarchy && bindings.UseClanMoneyFilter.isOn;
            bindings.UseClanMoneyFilter.onValueChanged.AddListener(boolValue => auctionModel.UseClanMoney = boolValue);
            // Receivers get the model during Awake, so add-lot availability may still be pending
            // and arrive later through OnAddLotAvailabilityChange.
            auctionModelReceivers.ForEach(contentController => contentController.SetAuctionModel(auctionModel));

            void SetupAddLotTabAvailability()
            {
                playerModel.OnPopulated -= SetupAddLotTabAvailability;
                // Both bounds are inclusive. With min 10 and max 50, levels 10 and 50 qualify but
                // 9 and 51 do not. If both attributes are missing, both bounds are 0 and only
                // level 0 qualifies.
                auctionModel.IsAddLotAvailable = (playerModel.Level >= minimumCharacterLevelForLotCreation) && (playerModel.Level <= maximumCharacterLevelForLotCreation);
            }
        }
        
        private void Start()
        {
            view.SetModels(auctionModel);
        }
    }
}
