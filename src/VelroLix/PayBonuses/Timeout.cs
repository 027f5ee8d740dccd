/*
 * Holds an XML timeout's Count converted to int via ToInt32.
 */
using VelroLix.XmlModels.PayBonuses;

namespace VelroLix.PayBonuses {
    public class Timeout {
        public readonly int Count;

        public Timeout(XmlModels.PayBonuses.Timeout timeout) {
            Count = timeout.Count.ToInt32();
        }
    }
}
