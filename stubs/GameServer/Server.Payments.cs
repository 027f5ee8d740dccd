// The game server stand-in's payment bonuses (see Server.cs): the bonuses for the crystals bought and the timed
// promotions from data/payments/payments.xml, the account's payments from data/payments/<login>.xml. No payment
// reaches this stand-in: the web shop and the store answer unpaid, so nothing here is ever bought.
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace GameServer
{
    public sealed partial class Server
    {
        /// <summary>
        /// xml/infoxml.php: mode=payments2 the bonuses, offers and time left, with the crystals the player has bought and
        /// the last payment; mode=timebonus the promotions; mode=lastpayments the player's payments; mode=virt_pay&amp;summ=
        /// what that many crystals would give: the crystals and the items of the highest bonus reached.
        /// </summary>
        [Script("xml/infoxml.php")]
        private bool Payments(Call call)
        {
            var data = XDocument.Load(Path.Combine(DataDir, "payments", "payments.xml")).Root;
            var path = Path.Combine(DataDir, "payments", call.Login + ".xml");
            var history = File.Exists(path) ? XDocument.Load(path).Root : new XElement("lastpayments");
            var pays = history.Elements("pay").ToList();
            switch (call["mode"])
            {
                case "payments2":
                    var payments = new XElement(data.Element("payments"));
                    payments.Add(new XElement("money_real", new XAttribute("count", pays.Sum(p => (int)p.Attribute("sum")))),
                        new XElement("last_payment", new XAttribute("count", (string)pays.LastOrDefault()?.Attribute("sum") ?? "0")));
                    AnswerXml(call.Context, payments);
                    return true;
                case "timebonus":
                    AnswerXml(call.Context, data.Element("timebonuses"));
                    return true;
                case "lastpayments":
                    AnswerXml(call.Context, history);
                    return true;
                case "virt_pay":
                    int.TryParse(call["summ"], out var summ);
                    var reached = data.Element("payments").Element("bonuses").Elements("bonus").Where(b => (int)b.Attribute("value") <= summ)
                        .OrderBy(b => (int)b.Attribute("value")).LastOrDefault();
                    AnswerXml(call.Context, new XElement("virt_payments", new XElement("money_real", summ), reached?.Element("arts")));
                    return true;
            }
            return false;
        }
    }
}
