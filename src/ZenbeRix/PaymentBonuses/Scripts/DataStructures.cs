/*
 * Defines two XML root shapes read with XmlSerializer: a virtual payment preview holding arts and
 * a real-money amount, and a list of time bonuses under a timebonuses root.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ZenbeRix.PaymentBonuses.Scripts
{
    [XmlRoot(ElementName = "virt_payments")]
    public class VirtualPaymentsRoot
    {
        [XmlElement(ElementName = "arts")]
        public Arts Arts { get; set; }

        [XmlElement(ElementName = "money_real")]
        public int MoneyReal { get; set; }
    }

    [XmlRoot(ElementName = "timebonuses")]
    public class PromoRoot
    {
        [XmlElement(ElementName = "timebonus")]
        public List<Timebonus> TimeBonuses { get; set; }
    }
}
