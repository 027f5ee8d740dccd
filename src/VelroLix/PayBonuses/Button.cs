/*
 * Struct copying the Lable field of an XML button into Label.
 */
using VelroLix.XmlModels.PayBonuses;

namespace VelroLix.PayBonuses {
    public struct Button {
        public readonly string Label;

        public Button(XmlModels.PayBonuses.Button button) {
            Label = button.Lable;
        }
    }
}
