/*
 * Runs one shop window. On Start it reads name/value params from the game model's raw XML to get
 * the request links, shop mode, title, clan balances and tab list, then fetches pay items and
 * wires the view's events to the model. The first successful pay-items fetch also initializes the
 * view. Activating a tab loads that tab's items and discounts. Clicking an item opens a buy window
 * whose confirmation posts a purchase and then reloads the player model, the tab and the pay
 * items. Async callbacks call LoadEnd before checking the flag set in OnDestroy, so each LoadBegin
 * on the preloader is matched even after destruction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using ZenbeRix.Common.SoundSystem.SoundController;
using com.rensavik.Unity.Convergence.Abstractions;
using Prividex.Code.Abstractions.XmlLoader;
using Prividex.Code.Common;
using Prividex.Code.Common.Data.Item;
using Prividex.Code.Common.Abstractions;
using Prividex.Code.Common.Interfaces.GameModel;
using Prividex.Code.Common.Interfaces.GameState;
using Prividex.Code.Common.Abstractions.PlayerData;
using Prividex.Code.Common.Abstractions.UI;
using Prividex.Code.Common.Abstractions.UI.ItemWorks;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using Prividex.Code.Common.Abstractions.UI.MessageDisplay;
using Prividex.Code.Common.Abstractions.UI.Shop;
using Prividex.Code.Modules.BugReporter.Abstractions;
using Prividex.Code.Modules.UI.Management.Abstractions;
using Prividex.Code.Modules.UI.Shop.AllMoneyDisplay;
using Prividex.Code.Modules.UI.Shop.BuyWindow;
using Prividex.Code.Modules.UI.Shop.ShopDiscountChoice;
using Prividex.Code.Modules.UI.Shop.Tabs;
using UnityEngine;
using UnityEngine.Networking;

namespace Prividex.Code.Modules.UI.Shop.Instance
{
    [RequireComponent(typeof(ShopInstanceView))]
    internal class ShopInstanceController : MonoBehaviour, ICloseCallUiResponder
    {
        /// <summary>
        /// Every service and provider this controller uses is resolved through Ask on this object,
        /// in Start and again inside later handlers.
        /// </summary>
        [SerializeField] private AbstractConvergence convergence;
        
        /// <summary>
        /// Supplies the money display object and its open and close buttons wired in Start.
        /// </summary>
        [SerializeField] private ShopInstanceBindings bindings;
        private ShopInstanceModel shopModel;
        private ShopInstanceView view;
        private IXmlLoader xmlLoader;
        private IShopItemsFactory shopItemsFactory;
        private IItemModelsFactory itemModelsFactory;
        private IUiManager uiManager;
        private string itemsListLink;
        /// <summary>
        /// Filled from the ExitLnk, CfgLnk and ActionLnk params. exitLink and actionLink are
        /// appended to the main host URL; itemsListLink is requested as it is.
        /// </summary>
        private string exitLink;
        private string actionLink;
        private IMessageDisplay messageDisplay;
        private IRawLocalizationDataProvider localization;
        private IMainHostNameProvider hostProvider;
        private ShopPathsProvider pathsProvider;
        /// <summary>
        /// Set only by HandleTabActivated, so it stays null until the view activates a tab.
        /// LoadCurrentTab and HandleDiscountsButtonClick both read it.
        /// </summary>
        private ShopTabModel currentTabModel;
        private XmlSerializer shopDataSerializer;
        private XmlSerializer payItemSerializer;
        /// <summary>
        /// Makes the pay-items callback call view.Initialize and SetModels only on the first
        /// successful fetch. Refetches after purchases only replace the pay items.
        /// </summary>
        private bool isInitialized;
        /// <summary>
        /// Set in OnDestroy and checked by every async callback after LoadEnd, so late responses
        /// release the preloader but touch no UI.
        /// </summary>
        private bool isDestroyed;
        private IGlobalPreloader preloader;

        /// <summary>
        /// Runs as a coroutine. All setup happens synchronously, then it yields one frame before
        /// playing the opening sound.
        /// </summary>
        private IEnumerator Start()
        {
            preloader = convergence.Ask<IGlobalPreloader>();
            
            xmlLoader = convergence.Ask<IXmlLoader>();
            shopItemsFactory = convergence.Ask<IShopItemsFactory>();
            itemModelsFactory = convergence.Ask<IItemModelsFactory>();
            uiManager = convergence.Ask<IUiManager>();
            messageDisplay = convergence.Ask<IMessageDisplay>();
            localization = convergence.Ask<IRawLocalizationDataProvider>();
            hostProvider = convergence.Ask<IMainHostNameProvider>();
            pathsProvider = convergence.Ask<ShopPathsProvider>();
            
            IGameModel gameModel = convergence.Ask<IGameModelProvider>().GetGameModel();
            // Each param is expected to hold name and value child elements. If any element on the
            // path is missing, the list is null and each ?.Find lookup below yields null.
            List<XElement> configParams = gameModel.RawData?.Root?.Element("left_frame")?.Element("fv")?
                .Elements("param").ToList();
            itemsListLink = configParams?.Find(
                element => element?.Element("name")?.Value == "CfgLnk")?.Element("value")?.Value;
            exitLink = configParams?.Find(
                element => element?.Element("name")?.Value == "ExitLnk")?.Element("value")?.Value;
            actionLink = configParams?.Find(
                element => element?.Element("name")?.Value == "ActionLnk")?.Element("value")?.Value;
            
            shopDataSerializer = new XmlSerializer(typeof(ShopData));
            payItemSerializer = new XmlSerializer(typeof(FullItemData));
            
            shopModel = ScriptableObject.CreateInstance<ShopInstanceModel>();
            
            string shopType = configParams?.Find(
                element => element?.Element("name")?.Value == "ShopType")?.Element("value")?.Value;
            // A null or unrecognized ShopType throws here, which ends the coroutine before any
            // view event or button is wired.
            shopModel.ShopMode = shopType switch
            {
                null => throw new Exception("Shop type cannot be null, sorry."),
                "shop" => ShopModes.Regular,
                "realshop" => ShopModes.Premium,
                "teethshop" => ShopModes.Teeth,
                _ => throw new Exception($"Shop type '{shopType}' not supported, sorry.")
            };
            // configParams cannot be null here: a null list would have made shopType null and
            // thrown above.
            shopModel.Title = configParams.Find(element => element?.Element("name")?.Value == "title")
                ?.Element("value")?.Value;
            shopModel.DiscountImagesPath = configParams.Find(element => element?.Element("name")?.Value == "IconsPath")
                ?.Element("value")?.Value;
            // TryParse leaves 0 when the param is missing or not a number, so clan balances
            // default to zero.
            long.TryParse(configParams.Find(element => element?.Element("name")?.Value == "clanMoney")
                ?.Element("value")?.Value, out long moneyInterum);
            shopModel.ClanCoins = moneyInterum;
            int.TryParse(configParams.Find(element => element?.Element("name")?.Value == "clanMoneyReal")
                ?.Element("value")?.Value, out int premiumsInterum);
            shopModel.ClanPremiums = premiumsInterum;
            string useClanMoneyStr = configParams.Find(
                element => element?.Element("name")?.Value == "allowBuyByClan")?.Element("value")?.Value;
            if (!string.IsNullOrWhiteSpace(useClanMoneyStr))
            {
                // The value is read as an integer, so "0" gives false and any other integer gives
                // true. Without the param, AllowClanPurchases keeps whatever value the model
                // already has.
                shopModel.AllowClanPurchases = Convert.ToBoolean(Convert.ToInt32(useClanMoneyStr));
            }
            
            // Tabs are separated by semicolons and each tab is "id,name". For example
            // "1,Weapons;2,Armor;" yields two tabs; the empty entry after the trailing semicolon
            // is skipped below.
            List<string> tabsList = configParams.Find(
                element => element?.Element("name")?.Value == "Tabs")?.Element("value")?.Value
                .Split(';').ToList();
            List<ShopTabModel> shopTabModelsList = new List<ShopTabModel>();

            if (tabsList != null)
            {
                foreach (string tabDescription in tabsList)
                {
                    if (string.IsNullOrWhiteSpace(tabDescription)) continue;
            
                    // Only the first two comma-separated fields are used; any further fields are
                    // ignored.
                    string[] tabParams = tabDescription.Split(',');
                    ShopTabModel tabModel = ScriptableObject.CreateInstance<ShopTabModel>();
                    tabModel.Id = tabParams[0];
                    tabModel.Name = tabParams[1];
                    shopTabModelsList.Add(tabModel);
                }
            }
            
            // Only starts the request; the view is initialized in the response callback, not
            // during Start.
            RetrievePayItems();

            shopModel.SetTabsList(shopTabModelsList);
            view = GetComponent<ShopInstanceView>();
            view.OnTabActivated += HandleTabActivated;
            view.OnBodyItemClick += HandleBodyItemClick;
            view.OnDiscountsButtonClick += HandleDiscountsButtonClick;
            view.OnPriceFilterChange += value => shopModel.PriceFilterValue = value;
            view.OnLevelFilterChange += value => shopModel.LevelFilterValue = value;
            view.OnSearchFilterChange += value => shopModel.SearchFilterValue = value;
            // Turning on clan money also clears any applied discount and closes the discount
            // window, because clan purchases and discounts are kept mutually exclusive.
            view.OnUseClanMoneyFilterChange += value =>
            {
                shopModel.UseClanMoneyFilterValue = value;
                ProcessDiscountAndClanMoneyUsage();
            };
            view.OnRarityFilterChange += (filterTag, value) => shopModel.SetRarityFilterValue(filterTag, value);
            view.OnClearFiltersButtonClick += () =>
                shopModel.ClearFilters(true, true, true, false, true);
            
            bindings.AllMoneyDisplayOpenButton.onClick.AddListener(() => { shopModel.IsPayItemsOpen = true; });
            bindings.AllMoneyDisplayCloseButton.onClick.AddListener(() => { shopModel.IsPayItemsOpen = false; });
            
            bindings.AllMoneyDisplay.GetComponent<ShopAllMoneyDisplay>().SetModel(shopModel);
            
            // Applies the same exclusivity once to the model's initial filter state.
            ProcessDiscountAndClanMoneyUsage();

            yield return null;
            
            // Picks one of the two sounds with even odds.
            convergence.Ask<ISoundController>().PlaySound(UnityEngine.Random.Range(0f, 1f) > 0.5f
                ? SoundFile.FastChangeOne
                : SoundFile.FastChangeTwo);
        }

        /// <summary>
        /// Does nothing when the clan money filter is off.
        /// </summary>
        private void ProcessDiscountAndClanMoneyUsage()
        {
            if (shopModel.UseClanMoneyFilterValue)
            {
                uiManager.CloseUiInstancesByType(Uis.ShopDiscountChoice);
                shopModel.AppliedDiscount = null;
            }
        }

        private void RetrievePayItems()
        {
            // Paired with LoadEnd at the top of both the success and the error callback.
            preloader.LoadBegin();

            xmlLoader.FetchAsync(
                pathsProvider.GetPathToPayItems(),
                (xDocument) =>
                {
                    preloader.LoadEnd();

                    if (isDestroyed) return;
                    
                    List<IItemModel> payItemsInterumList = new List<IItemModel>();
                    // Each item element is deserialized with the FullItemData serializer and
                    // copied into a fresh model from the factory.
                    List<XElement> items = xDocument?.Element("root")?.Elements("item")?.ToList();
                    
                    if (items != null && items.Any())
                    {
                        foreach (XElement itemXElement in items)
                        {
                            IItemModel itemModel = itemModelsFactory.ProduceEmptyModel();
                            XmlReader xmlReader = itemXElement.CreateReader();
                            IFullItemData fullItemData = (IFullItemData)payItemSerializer.Deserialize(xmlReader);
                            itemModel.PopulateFromFullData(fullItemData);
                            payItemsInterumList.Add(itemModel);
                        }
                    }

                    List<IItemModel> processedPayItemsList = new List<IItemModel>();
                    // Merging removes entries from this copy as it goes, leaving
                    // payItemsInterumList untouched.
                    List<IItemModel> copiedPayItemsList = payItemsInterumList.ToList();

                    // Items sharing an ArticuleId but with different Ids collapse into one entry
                    // whose Amount is the sum, with a zero Amount counted as 1. E.g. A(Id 1, art
                    // 5, amount 0), B(Id 2, art 5, amount 3), C(Id 3, art 7, amount 2) yields A
                    // with 4 and C with 2. B is removed so the loop never visits it.
                    for (int i = 0; i < copiedPayItemsList.Count; i++)
                    {
                        // Works on a shallow clone so adding amounts does not change the parsed
                        // model.
                        IItemModel itemModel = copiedPayItemsList[i].CloneCurrentShallow();

                        if (itemModel.Amount == 0)
                        {
                            itemModel.Amount = 1;
                        }
                        
                        List<IItemModel> otherDuplicates = copiedPayItemsList.FindAll(
                                model1 => model1.Id != itemModel.Id
                                          && model1.ArticuleId == itemModel.ArticuleId).ToList();

                        if (otherDuplicates.Any())
                        {
                            foreach (IItemModel model in otherDuplicates)
                            {
                                itemModel.Amount += model.Amount == 0 ? 1 : model.Amount;
                                copiedPayItemsList.Remove(model);
                            }
                        }

                        processedPayItemsList.Add(itemModel);
                    }
                    
                    shopModel.SetPayItems(processedPayItemsList);
                
                    // initing shell
                    if (!isInitialized)
                    {
                        // Needs view, which Start assigns after calling RetrievePayItems, and
                        // builds the shop from the model filled in Start.
                        view.Initialize(shopItemsFactory);
                        view.SetModels(shopModel, convergence.Ask<ICurrentPlayerModelProvider>().GetPlayerModel());
                        
                        isInitialized = true;
                    }
                }, 
                (error) =>
                {
                    preloader.LoadEnd();
                    
                    if (isDestroyed) return;
                    
                    // If the first fetch fails, the view is never initialized; the user only sees
                    // the connection error message.
                    messageDisplay.ShowMessage(localization.GetLocalizedString("common.ConnectionError"));
                },
                false);
        }

        /// <summary>
        /// Opens the discount window with the current tab's discounts and the applied one
        /// preselected. Choosing a discount switches the clan money filter off, the reverse of
        /// ProcessDiscountAndClanMoneyUsage.
        /// </summary>
        private void HandleDiscountsButtonClick()
        {
            GameObject windowObject = uiManager.OpenArbitraryUi(Uis.ShopDiscountChoice);
            ShopDiscountChoiceWindowCompound windowCompound =
                windowObject.GetComponent<ShopDiscountChoiceWindowCompound>();
            
            windowCompound.Setup(
                shopModel,
                currentTabModel.DiscountsListCopy,
                shopModel.AppliedDiscount, 
                discountModel =>
                {
                    shopModel.UseClanMoneyFilterValue = false;
                    shopModel.AppliedDiscount = discountModel;
                });
        }

        private void HandleTabActivated(ShopTabModel tabModel)
        {
            currentTabModel = tabModel;
            LoadCurrentTab();
        }
    
        /// <summary>
        /// Requests itemsListLink with the tab Id as "type" plus unity=1, then replaces the tab's
        /// items and discounts.
        /// </summary>
        private void LoadCurrentTab()
        {
            if (isDestroyed) return;

            preloader.LoadBegin();

            // Captured so a response that arrives after the user has switched tabs is dropped.
            // E.g. activating tab 1 and then tab 2 discards tab 1's late reply instead of writing
            // it into tab 2.
            ShopTabModel requestedTabModel = currentTabModel;

            Dictionary<string, string> shopGetParams = new()
            {
                { "type", currentTabModel.Id },
                { "unity", "1" }
            }; 
            
            xmlLoader.FetchAsync(
                itemsListLink,
                shopGetParams,
                (xDocument) =>
                {
                    preloader.LoadEnd();
                    
                    if (isDestroyed) return;
                    if (requestedTabModel != currentTabModel) return;
                    if (xDocument is null) return;
                    
                    XmlReader xmlReader = xDocument.CreateReader();
                    ShopData shopData;

                    try
                    {
                        // A response that fails to deserialize is dropped silently, and the tab
                        // keeps its previous lists.
                        shopData = (ShopData)shopDataSerializer.Deserialize(xmlReader);
                    }
                    catch (Exception)
                    {
                        return;
                    }

                    if (shopData is null) return;

                    List<IItemModel> itemModels = new List<IItemModel>();
                
                    if (shopData.Items != null)
                    {
                        foreach (FullItemData itemData in shopData.Items)
                        {
                            IItemModel itemModel = itemModelsFactory.ProduceEmptyModel();
                            itemModel.PopulateFromFullData(itemData);
                        
                            itemModels.Add(itemModel);
                        }
                    }

                    currentTabModel.SetItemsList(itemModels);

                    List<ShopDiscountModel> discountsModelsList = new List<ShopDiscountModel>();
                    List<DiscountData> discountsData = shopData.Discounts?.List;

                    if (discountsData != null)
                    {
                        foreach (DiscountData discountData in discountsData)
                        {
                            ShopDiscountModel discountModel = ScriptableObject.CreateInstance<ShopDiscountModel>();
                            
                            discountModel.Populate(discountData);
                            discountsModelsList.Add(discountModel);
                        }
                    }

                    currentTabModel.SetDiscountsList(discountsModelsList);

                    // If the newly loaded discounts no longer include the applied discount's Id,
                    // the applied discount is cleared.
                    if (shopModel.AppliedDiscount != null && 
                        !currentTabModel.DiscountsListCopy.Exists(
                            discountModel => discountModel.Id == shopModel.AppliedDiscount.Id))
                    {
                        shopModel.AppliedDiscount = null;
                    }
                },
                error =>
                {
                    preloader.LoadEnd();
                    
                    if (isDestroyed) return;
                    
                    Debug.LogError("Failed to load Shop Items, sorry. Error: " + error);
                });
        }

        private void HandleBodyItemClick(IItemModel itemModel)
        {
            // An item is buyable only if it is not forbidden and either has no overall limit (0)
            // or has been bought fewer times than the limit. E.g. limit 3 with 3 purchased makes
            // the click do nothing.
            bool isItemBuyable = !itemModel.IsForbidden &&
                                 (itemModel.AllPurchasesAmountLimit == 0 ||
                                  itemModel.PurchasedAmountTowardsLimit < itemModel.AllPurchasesAmountLimit);
            
            if (isItemBuyable)
            {
                // don't edit user data, because it won't update UI
                itemModel = itemModel.CloneCurrentShallow();
            
                // For clan purchases, the ...Was cost fields replace the current costs on the
                // clone only, and the buy window shows those costs.
                if (shopModel.UseClanMoneyFilterValue)
                {
                    itemModel.CostCoins = itemModel.CostCoinsWas;
                    itemModel.CostTeeth = itemModel.CostTeethWas;
                    itemModel.CostPremiums = itemModel.CostPremiumsWas;
                }
            
                GameObject windowObject = uiManager.OpenArbitraryUi(Uis.BuyShopItem);
                BuyShopItemWindowCompound windowCompound = windowObject.GetComponent<BuyShopItemWindowCompound>();
                // The confirmation passes the chosen quantity, and Buy receives the clone rather
                // than the original model.
                windowCompound.Setup(shopItemsFactory, shopModel, itemModel, quantity =>
                {
                    Buy(itemModel, quantity);
                });
            }
        }

        private void Buy(IItemModel itemModel, int quantity)
        {
            // The request format takes comma-joined lists; with one item each list holds a single
            // value.
            List<string> itemIdsStrList = new List<string>();
            List<string> amountsStrList = new List<string>();
            List<string> articuleIdsStrList = new List<string>();

            itemIdsStrList.Add(itemModel.ShopItemId.ToString());
            amountsStrList.Add(quantity.ToString());
            articuleIdsStrList.Add(itemModel.ArticuleId.ToString());

            Dictionary<string, string> shopPostParams = new()
            {
                { "shop_item_ids", string.Join(",", itemIdsStrList) },
                { "action", "buy" },
                { "amount_list", string.Join(",", amountsStrList) },
                { "art_list", string.Join(",", articuleIdsStrList) },
            }; 

            // Captured before the request so the success callback deducts clan balance according
            // to the filter as it was when the request was sent.
            bool buyByClan = shopModel.UseClanMoneyFilterValue;
            
            if (buyByClan)
            {
                shopPostParams.Add("buyByClan", "1");
            }
            
            if (shopModel.AppliedDiscount != null)
            {
                string discountId = shopModel.AppliedDiscount.Id;

                if (!string.IsNullOrWhiteSpace(discountId))
                {
                    shopPostParams.Add("discount", discountId);
                }
            }
            
            preloader.LoadBegin();
            
            xmlLoader.FetchAsync(
                hostProvider.GetMainHostUrl() + actionLink, 
                shopPostParams,
                (XDocument xDocument) =>
                {
                    preloader.LoadEnd();

                    if (isDestroyed) return;
                    
                    // An error attribute of "0" means success. Any other value is shown to the
                    // user as it stands. A missing attribute sends a silent bug report.
                    string shopSystemResponseStr = xDocument?.Element("root")?.Attribute("error")?.Value;

                    if (shopSystemResponseStr == "0")
                    {
                        messageDisplay.ShowMessage(localization.GetLocalizedString("shop.action_success"));
                        
                        if (buyByClan)
                        {
                            // Only Regular and Premium modes adjust the locally shown clan
                            // balance; Teeth purchases leave it unchanged. E.g. Premium with
                            // CostPremiums 2 and quantity 3 subtracts 600.
                            switch (shopModel.ShopMode)
                            {
                                case ShopModes.Regular:
                                    shopModel.ClanCoins -= itemModel.CostCoins * quantity;
                                    break;
                                case ShopModes.Premium:
                                    shopModel.ClanPremiums -= itemModel.CostPremiums * 100 * quantity;
                                    break;
                            }
                        }
                        
                        // After a success the player model, the current tab and the pay items are
                        // reloaded so balances and limits reflect the purchase.
                        convergence.Ask<ICurrentPlayerModelUpdater>().UpdateCurrentPlayerModel();

                        // reloading tab, not shop tabs list
                        LoadCurrentTab();
                        RetrievePayItems();
                    }
                    else if (shopSystemResponseStr is not null)
                    {
                        messageDisplay.ShowMessage(shopSystemResponseStr);
                    }
                    else
                    {
                        convergence.Ask<IBugReporter>().SendSilentBugReport(
                            "Error is null.", "Error is null. Not fatal.", true);
                    }
                },
                (error) =>
                {
                    preloader.LoadEnd();
                    
                    if (isDestroyed) return;
                    
                    messageDisplay.ShowMessage(localization.GetLocalizedString("common.ConnectionError"));
                });
        }

        /// <summary>
        /// Requests the exit link with the main host prefixed. A "0" error attribute triggers a
        /// game state change check. This request uses no preloader and no destroyed check.
        /// </summary>
        public void RespondToCloseCall()
        {
            string exitLinkUnescaped = convergence.Ask<IMainHostNameProvider>().GetMainHostUrl() +
                                       UnityWebRequest.UnEscapeURL(exitLink);
                    
            xmlLoader.FetchAsync(exitLinkUnescaped, 
                xDocument =>
                {
                    string shopSystemResponseStr = xDocument?.Root?.Attribute("error")?.Value;
            
                    if (shopSystemResponseStr == "0")
                    {
                        convergence.Ask<IGameStateChangeChecker>().CheckGameStateChange();
                    }
                    else
                    {
                        Debug.LogError($"Could not exit Shop, sorry. Error: {shopSystemResponseStr}");
                    }
                },
                error =>
                {
                    Debug.LogError($"Could not exit Shop, sorry. Error: {error}");
                }, 
                false);
        }

        private void OnDestroy()
        {
            // Async callbacks that arrive after this point release the preloader and return early.
            isDestroyed = true;
        }
    }
}
