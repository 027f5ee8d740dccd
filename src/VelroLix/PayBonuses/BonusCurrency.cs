/*
 * Reads one XML Item into readonly From, To and Value integers via ToInt32.
 */
using VelroLix.XmlModels.PayBonuses;

namespace VelroLix.PayBonuses {
    public class BonusCurrency {
        public readonly int From;
        public readonly int To;
        public readonly int Value;

        public BonusCurrency(Item item) {
            From = item.From.ToInt32();
            To = item.To.ToInt32();
            Value = item.Value.ToInt32();
        }
    }
}
