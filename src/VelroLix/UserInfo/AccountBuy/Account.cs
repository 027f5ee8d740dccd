using System.Linq;
using VelroLix.XmlModels.CharacterInfo.UserInfo.AccountBuy;

namespace VelroLix.UserInfo.AccountBuy
{
    /// <summary>
    /// Parsed account on offer: its id, title, icon, description ("&lt;br&gt;"-separated features) and prices.
    /// </summary>
    public class Account
    {
        public readonly int Id;
        public readonly string Title;
        public readonly string Icon;
        public readonly string Description;
        public readonly CostInfo[] Costs;

        public Account(Acc acc)
        {
            Id = acc.Id.ToInt32();
            Title = acc.Title;
            Icon = acc.Icon;
            Description = acc.Description ?? string.Empty;
            Costs = (acc.Cost ?? new System.Collections.Generic.List<Cost>()).Select(cost => new CostInfo(cost)).ToArray();
        }
    }
}
