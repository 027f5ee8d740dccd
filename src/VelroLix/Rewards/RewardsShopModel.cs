/*
 * Converts one deserialized shop root into typed lists of time limits, tabs and medals, plus the
 * money and user entries. Each section is converted only when it is present in the XML; a missing
 * section leaves its property null rather than empty. The medals receive the icon path, the buy
 * path and the permanent flag, so every medal in one shop shares them.
 */
using System.Collections.Generic;
using VelroLix.XmlModels.Rewards.Shop;

namespace VelroLix.Rewards
{
    public class RewardsShopModel
    {
        public Money Money { get; private set; }

        public User User { get; private set; }

        public IReadOnlyList<Tab> Tabs { get; private set; }

        public IReadOnlyList<Medal> Medals { get; private set; }

        public string Type { get; private set; }

        /// <summary>
        /// Unlike the other properties, this one has a public setter, so code outside this class
        /// can replace the list.
        /// </summary>
        public IReadOnlyList<TimeLimit> TimeLimits { get; set; }

        public RewardsShopModel(XmlModels.Rewards.Shop.Root root, string iconsPath, string buyPath, bool isPermanent)
        {
            if(root.Money != null)
                this.Money = new Money(root.Money);

            if (root.User != null)
                this.User = new User(root.User);

            if (root.Time_limits != null)
            {
                // Filled as a List and exposed as IReadOnlyList; the cast below reaches the
                // mutable list while it is being built.
                this.TimeLimits = new List<TimeLimit>();
                for (int tlc = 0; tlc < root.Time_limits.Time.Count; tlc++)
                {
                    var time = root.Time_limits.Time[tlc];
                    (this.TimeLimits as List<TimeLimit>).Add(new TimeLimit(time));
                }
            }

            if (root.Tabs != null)
            {
                this.Tabs = new List<Tab>();
                for (int tc = 0; tc < root.Tabs.Tab.Count; tc++)
                {
                    var tab = root.Tabs.Tab[tc];
                    (this.Tabs as List<Tab>).Add(new Tab(tab));
                }
            }

            if (root.Item != null)
            {
                this.Medals = new List<Medal>();
                // Medals keep the order of the XML items.
                for (int ic = 0; ic < root.Item.Count; ic++)
                {
                    var item = root.Item[ic];
                    (this.Medals as List<Medal>).Add(new Medal(item, iconsPath, buyPath, isPermanent));
                }
            }

            Type = root.Type;

        }
    }
}
