/*
 * Holds one shop discount as the shop UI uses it, converted by Populate from its raw XML
 * attributes.
 */
using System.Collections.Generic;
using Prividex.Code.Modules.UI.Shop.Instance;
using UnityEngine;

namespace Prividex.Code.Modules.UI.Shop.ShopDiscountChoice {
    internal class ShopDiscountModel : ScriptableObject {
        internal enum ShopDiscountTypes {
        
            Percent = 0,
            Absolute = 1
        }
        
        internal ShopDiscountTypes Type { get; private set; }
        internal string Id { get; private set; }
        internal decimal Value { get; private set; }
        internal string ImageName { get; private set; }
        internal string Title { get; private set; }
        internal List<long> ApplicableBadgesArticuleIds { get; private set; }

        internal void Populate(DiscountData data) {
            Id = data.Id;
            Title = data.Title;
            // The raw integer is divided by 100 in decimal arithmetic, so 1500 becomes 15 and 250
            // becomes 2.5.
            Value = (decimal) data.Value / 100;
            // Raw type 0 maps to Percent and 1 to Absolute.
            Type = (ShopDiscountTypes) data.Type;
            ImageName = data.ImageName;
            string applicableBadgesArticuleIds = data.ApplicableBadgesArticuleIds;
            // A blank attribute leaves the list null, which ShopItemViewExtension treats as
            // applying to every badge.
            if (!string.IsNullOrWhiteSpace(applicableBadgesArticuleIds)) {
                var strings = applicableBadgesArticuleIds.Split(',');
                var articuleIds = new List<long>();
                ApplicableBadgesArticuleIds = articuleIds;
                foreach (var s in strings) {
                    // Convert.ToInt64 throws on any piece that is not a number, including an empty
                    // piece from a doubled comma.
                    articuleIds.Add(System.Convert.ToInt64(s));
                }
            }
        }
    }
}
