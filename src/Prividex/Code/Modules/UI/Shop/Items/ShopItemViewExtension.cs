/*
 * Drives the price, availability and badge display of one pooled shop item. Run binds the shop and
 * item models, subscribes UpdatePrice to discount, filter and amount changes, and draws the first
 * state. UpdatePrice picks the was and now cost for the shop mode's single currency, then applies
 * the shop's applied discount. An absolute discount is a budget spent across currencies and then
 * badges, while a percent discount scales each price. It then chooses the nominal or was/now money
 * views and rebuilds badge items from the pool. ResetByPool unsubscribes and clears the running
 * flag, so each reuse needs a fresh Run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Prividex.Code.Common.Abstractions.UI.ItemWorks;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using Prividex.Code.Common.Abstractions.UI.Shop;
using Prividex.Code.Common.Utils;
using Prividex.Code.Modules.Localization.LocalizationService.Abstractions;
using Prividex.Code.Modules.UI.Shop.Instance;
using Prividex.Code.Modules.UI.Shop.ShopDiscountChoice;
using com.rensavik.Unity.Convergence.Abstractions;
using com.rensavik.Unity.Pool.Abstractions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Prividex.Code.Modules.UI.Shop.Items {
    /// <summary>
    /// Guarantees the bindings component that Awake fetches.
    /// </summary>
    [RequireComponent(typeof(ShopItemExtensionBindings))]
    public class ShopItemViewExtension : MonoBehaviour, IPoolResettable {
        [SerializeField] private AbstractConvergence convergence;
        private ShopItemExtensionBindings bindings;
        private IItemModel itemModel;
        private IShopItemsFactory shopItemsFactory;
        private IItemsFactory regularItemsFactory;
        private ShopModes shopMode;
        private readonly List<IItem> badges = new List<IItem>();
        private ShopInstanceModel shopModel;
        internal event Action<IItemModel> OnClick;
        /// <summary>
        /// Localized once in Awake, because UpdateYouHaveText later overwrites the field's text
        /// that served as the localization key.
        /// </summary>
        private string originalYouHaveText;

        private void Awake() {
            bindings = GetComponent<ShopItemExtensionBindings>();
            // The listener is added only once and reads itemModel at click time, so it serves
            // every reuse from the pool.
            bindings.HitZone.onClick.AddListener(() => {
                OnClick?.Invoke(itemModel);
            });
            originalYouHaveText = convergence.Ask<ILocalizationService>().LocalizeText(bindings.YouHaveTextField.text);
        }

        /// <summary>
        /// True between Run and ResetByPool; UpdatePrice returns at once otherwise, so events
        /// arriving after a reset draw nothing.
        /// </summary>
        private bool isRunning;

        /// <summary>
        /// Expects a pooled instance that has been reset. It adds three UpdatePrice subscriptions,
        /// which ResetByPool removes.
        /// </summary>
        internal void Run(IShopItemsFactory itemsFactory, ShopModes shopMode, ShopInstanceModel shopModel, IItemModel itemModel) {
            isRunning = true;
            this.shopMode = shopMode;
            this.shopItemsFactory = itemsFactory;
            this.shopModel = shopModel;
            shopModel.OnAppliedDiscountChange += UpdatePrice;
            shopModel.OnFiltersChange += UpdatePrice;
            this.itemModel = itemModel;
            this.itemModel.OnAmountChange += UpdatePrice;
            bindings.ItemItself.Model = itemModel;
            // A limit of 0 means no limit. With a limit of 3 and 3 purchased, the item is
            // unavailable, and so is any forbidden item.
            bool isAvailable = !itemModel.IsForbidden && (itemModel.AllPurchasesAmountLimit == 0 || itemModel.PurchasedAmountTowardsLimit < itemModel.AllPurchasesAmountLimit);
            bindings.AvailableElements.ForEach(element => element.SetActive(isAvailable));
            bindings.UnavailableElements.ForEach((element => element.SetActive(!isAvailable)));
            // The title is written into whichever title field belongs to the group made visible
            // above.
            var titleField = isAvailable ? bindings.AvailableTitleField : bindings.UnavailableTitleField;
            titleField.text = HtmlToTextMeshProTagsConverter.Convert(itemModel.Title);
            UpdateYouHaveText();
            UpdatePrice();
        }

        private void UpdateYouHaveText() {
            // A null text when nothing is owned leaves the field empty; otherwise %1 becomes the
            // count, such as 2.
            bindings.YouHaveTextField.text = itemModel.AlreadyHaveThisNumber == 0 ? null : originalYouHaveText.Replace("%1", itemModel.AlreadyHaveThisNumber.ToString());
        }

        private void UpdatePrice() {
            if (!isRunning)
                return;
            // Badges are rebuilt on every refresh, so the previous ones go back to the pool first.
            ClearBadges();
            long coinsWas;
            long coinsNow;
            long gemsWas;
            long gemsNow;
            decimal premiumsWas;
            decimal premiumsNow;
            // With no applied discount the type is null and the value 0, which skips all discount
            // logic below.
            ShopDiscountModel.ShopDiscountTypes? discountType = shopModel.AppliedDiscount?.Type;
            decimal discountValue = shopModel.AppliedDiscount?.Value ?? decimal.Zero;
            // Decides whether a fully discounted currency price is floored to 1, since badges can
            // still carry a cost.
            bool badgeCostsExist = itemModel.BadgePrices?.Any() == true;
            switch (shopMode) {
                case ShopModes.Regular:
                    // A zero Was falls back to the current cost, so was equals now and the nominal
                    // view is used.
                    coinsWas = itemModel.CostCoinsWas == 0 ? itemModel.CostCoins : itemModel.CostCoinsWas;
                    // With the clan money filter on, the Was cost is shown as the current price.
                    coinsNow = shopModel.UseClanMoneyFilterValue ? itemModel.CostCoinsWas : itemModel.CostCoins;
                    // Each mode prices in one currency; the others are zeroed so they count as
                    // absent below.
                    gemsWas = gemsNow = 0;
                    premiumsNow = premiumsWas = decimal.Zero;
                    break;
                case ShopModes.Teeth:
                    coinsWas = coinsNow = 0;
                    premiumsNow = premiumsWas = decimal.Zero;
                    gemsWas = itemModel.CostTeethWas == 0 ? itemModel.CostTeeth : itemModel.CostTeethWas;
                    gemsNow = shopModel.UseClanMoneyFilterValue ? itemModel.CostTeethWas : itemModel.CostTeeth;
                    break;
                case ShopModes.Premium:
                    coinsNow = gemsNow = gemsWas = coinsWas = 0;
                    premiumsWas = itemModel.CostPremiumsWas == decimal.Zero ? itemModel.CostPremiums : itemModel.CostPremiumsWas;
                    premiumsNow = shopModel.UseClanMoneyFilterValue ? itemModel.CostPremiumsWas : itemModel.CostPremiums;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            switch (discountType) {
                case null:
                    break;
                // discountValue acts as a budget spent in order on coins, premiums and gems, and
                // what remains flows on to the badges. For example, coins 50 with a discount of 80
                // leaves coins 0 and a budget of 30.
                case ShopDiscountModel.ShopDiscountTypes.Absolute:
                    if (coinsNow != 0) {
                        // The cast truncates any fractional discount when the budget is smaller
                        // than the price.
                        long amountAllowedToDiscount1 = coinsNow > discountValue ? (long)discountValue : coinsNow;
                        coinsNow -= amountAllowedToDiscount1;
                        discountValue -= amountAllowedToDiscount1;
                        // Without badge prices a free item is shown as costing 1; with badges the
                        // currency price may drop to 0.
                        if (coinsNow == 0 && !badgeCostsExist)
                            coinsNow = 1;
                    }
                    if (premiumsNow != decimal.Zero) {
                        decimal amountAllowedToDiscount = premiumsNow > discountValue ? discountValue : premiumsNow;
                        premiumsNow -= amountAllowedToDiscount;
                        discountValue -= amountAllowedToDiscount;
                        if (premiumsNow == decimal.Zero && !badgeCostsExist)
                            premiumsNow = decimal.One;
                    }
                    if (gemsNow != 0) {
                        long amountAllowedToDiscount2 = gemsNow > discountValue ? (long)discountValue : gemsNow;
                        gemsNow -= amountAllowedToDiscount2;
                        discountValue -= amountAllowedToDiscount2;
                        if (gemsNow == 0 && !badgeCostsExist)
                            gemsNow = 1;
                    }
                    break;
                case ShopDiscountModel.ShopDiscountTypes.Percent:
                    // Value is a percent, so 25 gives a multiplier of 0.75; coins 99 become 74.25,
                    // and the ceiling makes that 75.
                    decimal multiplier = decimal.One - discountValue / 100;
                    coinsNow = (long) Math.Ceiling(coinsNow * multiplier);
                    // The cast through long rounds premiums to a whole number after the ceiling.
                    premiumsNow = (long) Math.Ceiling(premiumsNow * multiplier);
                    gemsNow = (long) Math.Ceiling(gemsNow * multiplier);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            bool anyUpdated = false;
            // When all six values are zero, for example on a badge-only item, the whole money
            // block is hidden.
            if (coinsWas != 0 || coinsNow != 0 || gemsWas != 0 || gemsNow != 0 || premiumsWas != decimal.Zero || premiumsNow != decimal.Zero) {
                bindings.SimpleMoneyRoot.SetActive(true);
                // Any difference in one currency switches to the was/now pair; otherwise only the
                // nominal view is filled.
                if (coinsWas != coinsNow || gemsNow != gemsWas || premiumsWas != premiumsNow) {
                    anyUpdated = true;
                    bindings.SimpleMoneyNominalRoot.SetActive(false);
                    bindings.SimpleMoneyWasRoot.SetActive(true);
                    bindings.SimpleMoneyNowRoot.SetActive(true);
                    bindings.SimpleMoneyWasView.UpdateFromValues(coinsWas, premiumsWas, gemsWas, 0);
                    bindings.SimpleMoneyNowView.UpdateFromValues(coinsNow, premiumsNow, gemsNow, 0);
                } else {
                    bindings.SimpleMoneyNominalRoot.SetActive(true);
                    bindings.SimpleMoneyWasRoot.SetActive(false);
                    bindings.SimpleMoneyNowRoot.SetActive(false);
                    bindings.SimpleMoneyNominalView.UpdateFromValues(coinsNow, premiumsNow, gemsNow, 0);
                }
            } else {
                bindings.SimpleMoneyRoot.SetActive(false);
            }
            bool anyBadgeUpdated = false;
            if (itemModel.BadgePrices != null && itemModel.BadgePrices.Any()) {
                // Premium values are not passed to IsLarge; only the badge count and the coin and
                // gem values decide the container.
                GameObject parentContainer = ShopUtils.IsLarge(itemModel.BadgePrices.Count, new []{coinsWas, coinsNow, gemsWas, gemsNow})
                    ? bindings.LargeBadgesContainer : bindings.SmallBadgesContainer;
                for (int i = 0, len = itemModel.BadgePrices.Count; i < len; i++) {
                    IBadgeData badgeData = itemModel.BadgePrices[i];
                    IItem item = shopItemsFactory.ProduceBadgeItemFromPool(badgeData, parentContainer.transform);
                    int coste = badgeData.BadgePrice;
                    // A null list, meaning no discount or a discount without badge ids, lets the
                    // discount reach every badge; otherwise only badges whose articule is listed
                    // get it.
                    List<long> ids = shopModel.AppliedDiscount != null ? shopModel.AppliedDiscount.ApplicableBadgesArticuleIds : null;
                    if (ids == null || ids.Contains(badgeData.Articule))
                        switch (discountType) {
                            case null:
                                break;
                            case ShopDiscountModel.ShopDiscountTypes.Absolute:
                                if (coste != 0) {
                                    // This keeps spending whatever absolute budget the currencies
                                    // left, badge by badge. A budget of 30 over badges of 20 and
                                    // 40 gives 0 and then 30.
                                    decimal amountAllowedToDiscount = coste > discountValue ? discountValue : coste;
                                    coste -= (int)amountAllowedToDiscount;
                                    discountValue -= amountAllowedToDiscount;
                                    // Only the last badge is floored to 1, so an earlier badge can
                                    // end up free.
                                    if (coste == 0 && i == len - 1)
                                        coste = 1;
                                }
                                
                                break;
                            case ShopDiscountModel.ShopDiscountTypes.Percent:
                                decimal multiplier = decimal.One - discountValue / 100;
                                // The same percent multiplier applies per badge and is rounded up
                                // to a whole cost.
                                coste = (int) Math.Ceiling(coste * multiplier);
                                break;
                            default:
                                throw new ArgumentOutOfRangeException();
                        }
                    item.Model.BadgeCost = coste;
                    // The earlier cost comes from BadgePriceOrg, not from the pre-discount coste,
                    // so the badge view compares against that original price.
                    item.Model.BadgeCostWas = badgeData.BadgePriceOrg;
                    // SetModel subscribes the badge view to this model and draws it straight away.
                    item.GameObject.GetComponent<ShopBadgeItemViewExtension>().SetModel(item.Model);
                    badges.Add(item);
                    
                    if (item.Model.BadgeCostWas != 0 && item.Model.BadgeCost != item.Model.BadgeCostWas)
                        anyBadgeUpdated = true;
                }
            }
            // The sale marker lights when either the currency price or any badge price differs
            // from its earlier value.
            if (bindings.SaleIndicator != null)
                bindings.SaleIndicator.SetActive(anyUpdated || anyBadgeUpdated);
        }

        private void ClearBadges() {
            // Every spawned badge is returned to the pool before the list is emptied.
            badges.ForEach((item) => item.ReleaseToPool());
            badges.Clear();
        }

        /// <summary>
        /// Called by the pool. It detaches all event handlers and stops UpdatePrice, so a later Run
        /// starts from a clean state.
        /// </summary>
        public void ResetByPool() {
            ClearBadges();
            OnClick = null;

            if (shopModel != null) {
                shopModel.OnFiltersChange -= UpdatePrice;
                shopModel.OnAppliedDiscountChange -= UpdatePrice;
                shopModel = null;
            }

            if (itemModel != null) {
                itemModel.OnAmountChange -= UpdatePrice;
                itemModel = null;
            }
            isRunning = false;
        }

        internal void SetHeight(float gridSizeY) {
            bindings.LayoutElement.minHeight = gridSizeY;
        }
    }
}
