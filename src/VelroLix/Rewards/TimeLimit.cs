/*
 * Wraps one shop time entry as an integer limit and the float discount that goes with it.
 */
using VelroLix.XmlModels.Rewards.Shop;

namespace VelroLix.Rewards
{
    public class TimeLimit
    {
        public TimeLimit(Time time)
        {
            Limit = StringExtensions.ToInt32(time.Time_limit);
            Discount = StringExtensions.ToFloat(time.Limit_discount);
        }

        public int Limit { get; private set; }

        public float Discount { get; private set; }
    }
}
