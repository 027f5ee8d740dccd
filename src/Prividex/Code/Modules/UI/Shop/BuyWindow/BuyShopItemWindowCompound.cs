/*
 * Prepares a buy window for one shop item and keeps its price display in step with the chosen
 * quantity. Setup zeroes the costs of the currencies the shop mode does not use, binds the item
 * view, stepper and commit button, and builds a badge view for each badge price. UpdateMoneys runs
 * once at the end of Setup and again on every stepper change. It multiplies costs by the quantity
 * and applies the shop's discount. A percent discount reduces each unit. An absolute discount is
 * one shared amount used up by the currencies first and then by the badges in order.
 */
using Prividex.Code.Common.Abstractions.UI;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using Prividex.Code.Common.Abstractions.UI.Shop;
using Prividex.Code.Common.UI;
using Prividex.Code.Modules.UI.Shop.Instance;
using Prividex.Code.Modules.UI.Shop.Items;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Prividex.Code.Modules.UI.Shop.BuyWindow
{
    class BuyShopItemWindowCompound : MonoBehaviour
    {
        [SerializeField] GameObject itemGameObject = default;
        [SerializeField] GameObject moneyViewGameObject = default;
        [SerializeField] GameObject badgesContainer = default;
        [SerializeField] NumericStepper numericStepper = default;
        [SerializeField] Button commitButton = default;

        IItemModel itemModel;
        IGeneralMoneyView moneyView;
        Dictionary<IBadgeData, IItem> badgeDataToBadge;
        ShopInstanceModel shopModel;

        internal void Setup(IShopItemsFactory itemsFactory, ShopInstanceModel shopModel, IItemModel itemModel, Action<int> commitCallback)
        {
            this.shopModel = shopModel;
            badgeDataToBadge = new Dictionary<IBadgeData, IItem>();
            this.itemModel = itemModel;

            // Writes straight into the given itemModel, so only the active mode's currency keeps a
            // nonzero cost; Unset or any other value throws.
            switch (shopModel.ShopMode)
            {
                case ShopModes.Regular:
                    itemModel.CostTeethWas = 0;
                    itemModel.CostTeeth = 0;
                    itemModel.CostPremiums = decimal.Zero;
                    itemModel.CostPremiumsWas = decimal.Zero;
                    break;
                case ShopModes.Teeth:
                    itemModel.CostCoins = 0;
                    itemModel.CostCoinsWas = 0;
                    itemModel.CostPremiums = decimal.Zero;
                    itemModel.CostPremiumsWas = decimal.Zero;
                    break;
                case ShopModes.Premium:
                    itemModel.CostCoins = 0;
                    itemModel.CostCoinsWas = 0;
                    itemModel.CostTeethWas = 0;
                    itemModel.CostTeeth = 0;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            itemGameObject.GetComponent<IItem>().Model = itemModel;
            numericStepper.SetValues(1, 9999, 1, 1);
            numericStepper.OnValueChange += _ => UpdateMoneys();
            // The callback reads the stepper at click time, so it gets the quantity currently
            // shown.
            commitButton.onClick.AddListener(() => commitCallback(numericStepper.GetCurrentValue()));

            moneyView = moneyViewGameObject.GetComponent<IGeneralMoneyView>();
            // Hides the badge area when the item has no badge prices.
            badgesContainer.SetActive(this.itemModel.BadgePrices.Any());
            foreach (var badgeData in this.itemModel.BadgePrices)
            {
                var badge = itemsFactory.ProduceBadgeItemFromPool(badgeData, badgesContainer.transform);
                badge.Model.BadgeCostWas = 0;
                var view = badge.GameObject.GetComponent<ShopBadgeItemViewExtension>();
                view.SetModel(badge.Model);
                badgeDataToBadge.Add(badgeData, badge);
            }

            UpdateMoneys();
        }

        void UpdateMoneys()
        {
            var value = numericStepper.GetCurrentValue();

            long coins = default;
            long teeth = default;
            decimal premiums = default;

            // A Percent value of 20 becomes 0.2 here; any other discount type leaves it at 0.
            decimal percentDiff =
                shopModel.AppliedDiscount?.Type == ShopDiscountChoice.ShopDiscountModel.ShopDiscountTypes.Percent ?
                    shopModel.AppliedDiscount.Value / 100 :
                0;
            var hasBadges = itemModel.BadgePrices?.Any() ?? false;

            // A null list means every badge counts as discounted.
            List<long> discountedArticles = shopModel.AppliedDiscount != null ? shopModel.AppliedDiscount.ApplicableBadgesArticuleIds : null;
            var badges = badgeDataToBadge.Keys.ToArray();
            var badgeItems = badgeDataToBadge.Values.ToArray();

            // Shared by the currency step and the badge loop in the Absolute case, so badges get
            // only what the currencies left.
            decimal remainingDiscount = shopModel.AppliedDiscount?.Value ?? 0;

            switch (shopModel.AppliedDiscount?.Type)
            {
                case null:
                {
                    coins = itemModel.CostCoins * value;
                    teeth = itemModel.CostTeeth * value;
                    premiums = itemModel.CostPremiums * value;
                    break;
                }
                case ShopDiscountChoice.ShopDiscountModel.ShopDiscountTypes.Percent:
                {
                    var mult = 1 - percentDiff;
                    // Each unit is rounded up on its own: a cost of 15 at 10% gives 14 per unit,
                    // 42 for three, not the 41 that rounding the total would give.
                    for (var i = 0; i < value; i++)
                    {
                        coins += (long)Math.Ceiling((decimal)itemModel.CostCoins * mult);
                        premiums += (long)Math.Ceiling((decimal)itemModel.CostPremiums * mult);
                        teeth += (long)Math.Ceiling((decimal)itemModel.CostTeeth * mult);
                    }
                    break;
                }
                case ShopDiscountChoice.ShopDiscountModel.ShopDiscountTypes.Absolute:
                {
                    coins = itemModel.CostCoins * value;
                    teeth = itemModel.CostTeeth * value;
                    premiums = itemModel.CostPremiums * value;

                    // Takes the smaller of cost and what is left of the discount. Example: coins
                    // 500 with 300 left gives coins 200 and 0 left. Coins 200 with 300 left gives
                    // 0 coins and 100 left; those 0 coins become 1 unless badges exist to carry a
                    // price.
                    void ResolveDiscount(ref long cost)
                    {
                        if (cost == 0) return;
                        var diff = cost > remainingDiscount ? remainingDiscount : cost;
                        cost -= (long)diff;
                        remainingDiscount -= (long)diff;
                        if (cost == 0 && !hasBadges)//ensure if has badges, adds 1 as badgeprices
                            cost = 1;
                    }
                    void ResolveDiscountButPremiums(ref decimal cost)
                    {
                        if (cost == 0) return;
                        var diff = cost > remainingDiscount ? remainingDiscount : cost;
                        cost -= (long)diff;
                        remainingDiscount -= (long)diff;
                        if (cost == 0 && !hasBadges)//ensure if has badges, adds 1 as badgeprices
                            cost = 1;
                    }

                    // Coins get the discount first, then premiums, then teeth; zero costs are
                    // skipped, and after Setup only one currency is usually nonzero.
                    ResolveDiscount(ref coins);
                    ResolveDiscountButPremiums(ref premiums);
                    ResolveDiscount(ref teeth);
                    break;
                }
                default:
                    throw new ArgumentOutOfRangeException();
            }

            moneyView.UpdateFromValues(coins, premiums, teeth, 0);

            for (var i = 0; i < badges.Length; i++)
            {
                var badge = badges[i];
                // Decides whether this badge's article may take a discount at all.
                var isItemDiscounted = discountedArticles == null || discountedArticles.Contains(badge.Articule);
                var badgeCost = 0;
                switch (shopModel.AppliedDiscount?.Type)
                {
                    case null:
                        badgeCost = badge.BadgePrice * value;
                        break;
                    case ShopDiscountChoice.ShopDiscountModel.ShopDiscountTypes.Percent:
                        var mult = isItemDiscounted ? 1 - percentDiff : 1;
                        // Rounds up per unit before multiplying by the quantity, matching the
                        // currency loop.
                        badgeCost += (int)Math.Ceiling(badge.BadgePrice * mult) * value;
                        break;
                    case ShopDiscountChoice.ShopDiscountModel.ShopDiscountTypes.Absolute:
                        badgeCost = badge.BadgePrice * value;
                        if (isItemDiscounted && badgeCost != 0)
                        {
                            var diff = badgeCost > remainingDiscount ? remainingDiscount : badgeCost;
                            badgeCost -= (int)diff;
                            remainingDiscount -= diff;
                            // Only the last badge is raised to 1 when its cost reaches 0. Example:
                            // one badge priced 50 with 80 left gives 0, then 1.
                            if (badgeCost == 0 && i == badges.Length - 1)
                                badgeCost = 1;
                        }
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }

                // Writes the cost into the badge model that was handed to the view in Setup.
                badgeItems[i].Model.BadgeCost = badgeCost;
            }
        }
    }
}
