/*
 * Immutable model built from a deserialized Payments root. Each optional XML section becomes an
 * array or object, or null when the section is missing, and every field is assigned on both
 * branches as a struct constructor requires. BonusArts is sorted by Value, while the currency
 * items and buttons keep their XML order. Description and TypeWindow are copied as they are.
 */
using System.Linq;
using VelroLix.XmlModels.PayBonuses;

namespace VelroLix.PayBonuses {
    public struct PayBonusesModel {
        public readonly BonusArts[] BonusArts;
        public readonly BonusCurrency[] BonusCurrency;
        public readonly Button[] Buttons;
        public readonly Timeout Timeout;
        public readonly Money MoneyReal;
        public readonly Money LastPayment;
        public readonly string Description;
        public readonly string TypeWindow;

        public PayBonusesModel(Payments root) {
            if (root.Bonuses != null) {
                BonusArts = new BonusArts[root.Bonuses.Bonus.Count];
                for (int i = 0; i < root.Bonuses.Bonus.Count; i++) {
                    BonusArts[i] = new BonusArts(root.Bonuses.Bonus[i]);
                }

                // OrderBy sorts ascending and keeps ties in XML order, so bonus values 500, 100
                // and 300 end up as 100, 300, 500.
                BonusArts = BonusArts.OrderBy(b => b.Value).ToArray();
            }
            else {
                // A missing section gives null, not an empty array, and the same holds for the
                // other arrays below.
                BonusArts = null;
            }

            if (root.Bonusesone != null) {
                BonusCurrency = new BonusCurrency[root.Bonusesone.Item.Count];
                for (int i = 0; i < root.Bonusesone.Item.Count; i++) {
                    BonusCurrency[i] = new BonusCurrency(root.Bonusesone.Item[i]);
                }
            }
            else {
                BonusCurrency = null;
            }
            if (root.Buttons != null) {
                Buttons = new Button[root.Buttons.Button.Count];
                for (var i = 0; i < root.Buttons.Button.Count; i++) {
                    Buttons[i] = new Button(root.Buttons.Button[i]);
                }
            }
            else {
                Buttons = null;
            }
            // Timeout, MoneyReal and LastPayment are likewise null when their XML element is
            // absent.
            Timeout = root.Timeout != null ? new Timeout(root.Timeout) : null;
            MoneyReal = root.Money_real != null ? new Money(root.Money_real) : null;
            LastPayment = root.Last_payment != null ? new Money(root.Last_payment) : null;
            Description = root.Description;
            TypeWindow = root.Type_window;
        }
    }
}
