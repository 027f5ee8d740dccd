/*
 * Holds an XML money entry's Count, converted to float through ToFloat.
 */
using VelroLix.XmlModels.PayBonuses;

namespace VelroLix.PayBonuses {
    public class Money {
        public readonly float Count;

        public Money(XmlModels.PayBonuses.Money money) {
            Count = money.Count.ToFloat();
        }
    }
}
