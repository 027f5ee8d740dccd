// The game server stand-in's colosseum, dark vaults and tower of despair scripts (see Server.cs), from the player's
// data/colosseum/<login>.xml (an account without one starts from data/colosseum/default.xml): the colosseum's sign-up
// (with bots or not) and its wait, the dark vaults' entries (bought with money) and sign-up, the tower's status and bids.
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace GameServer
{
    public sealed partial class Server
    {
        private string ColosseumPath(string login) => Path.Combine(DataDir, "colosseum", login + ".xml");

        private XDocument LoadColosseum(string login) =>
            XDocument.Load(File.Exists(ColosseumPath(login)) ? ColosseumPath(login) : Path.Combine(DataDir, "colosseum", "default.xml"));

        private static long Now => DateTimeOffset.UtcNow.ToUnixTimeSeconds();

        private static int Int(XElement element, string attribute) => (int?)element.Attribute(attribute) ?? 0;

        /// <summary>The player's team: 1 the dwarves, 2 the humans (user_info's race).</summary>
        private string Team(string login) => (string)LoadPlayer(login).Root.Element("user_info")?.Element("race") == "1" ? "1" : "2";

        private void AnswerError(Call call, string error) => AnswerXml(call.Context, new XElement("root", new XAttribute("error", error)));

        /// <summary>
        /// xml/coliseum.php: t=request_types (the request type to join), t=status (signed up or not; while signed up the
        /// request, the teams' sizes, the time now and at the start, and the player's team), t=team_info&amp;ids= (their
        /// nicks), t=join&amp;req_type=&amp;bot= (signs the player up, against bots with bot=1).
        /// </summary>
        [Script("xml/coliseum.php")]
        private bool Coliseum(Call call)
        {
            var data = LoadColosseum(call.Login);
            var coliseum = data.Root.Element("coliseum");
            var uid = ReadAccounts().First(a => a.login == call.Login).uid;
            switch (call["t"])
            {
                case "request_types":
                    AnswerXml(call.Context, new XElement("root", new XAttribute("error", "0"), new XElement("request_type", new XAttribute("id", "1"))));
                    return true;
                case "status":
                    var status = new XElement("root", new XAttribute("error", "0"), new XAttribute("in_request", Int(coliseum, "in_request")));
                    if (Int(coliseum, "in_request") == 1)
                    {
                        var team = Team(call.Login);
                        int mine = Int(coliseum, "team_size"), others = Int(coliseum, "bot") == 1 ? mine : Int(coliseum, "opponents");
                        status.Add(new XAttribute("req_id", (string)coliseum.Attribute("req_id")), new XAttribute("team", team),
                            new XAttribute("team1", team == "1" ? mine : others), new XAttribute("team2", team == "2" ? mine : others),
                            new XAttribute("curtime", Now), new XAttribute("etime", (long)coliseum.Attribute("joined") + Int(coliseum, "wait")),
                            new XElement("user", new XAttribute("id", uid)));
                    }
                    AnswerXml(call.Context, status);
                    return true;
                case "team_info":
                    var ids = (call["ids"] ?? "").Split(',');
                    AnswerXml(call.Context, new XElement("root", new XAttribute("error", "0"), ReadAccounts().Where(a => ids.Contains(a.uid))
                        .Select(a => new XElement("user", new XAttribute("id", a.uid), new XElement("nick", a.login)))));
                    return true;
                case "join":
                    if (Int(coliseum, "in_request") == 1)
                    {
                        AnswerError(call, "You have already signed up.");
                        return true;
                    }
                    coliseum.SetAttributeValue("in_request", 1);
                    coliseum.SetAttributeValue("bot", call["bot"] == "1" ? 1 : 0);
                    coliseum.SetAttributeValue("req_id", Int(coliseum, "req_id") + 1);
                    coliseum.SetAttributeValue("joined", Now);
                    data.Save(ColosseumPath(call.Login));
                    AnswerError(call, "0");
                    return true;
            }
            return false;
        }

        /// <summary>
        /// xml/bttlground.php (the dark vaults): t=status (the request: signed up or not, the teams' sizes, the team's
        /// maximum, the player's entries left of the day's, an entry's price, the wait left), t=request (signs up, using an
        /// entry), t=buy_slot&amp;btlg_id= (an entry for its price in money).
        /// </summary>
        [Script("xml/bttlground.php")]
        private bool DarkVaults(Call call)
        {
            var data = LoadColosseum(call.Login);
            var vaults = data.Root.Element("vaults");
            var team = Team(call.Login) == "1" ? "gnome" : "human";
            switch (call["t"])
            {
                case "status":
                    var request = new XElement("request", vaults.Attributes().Where(a => a.Name != "joined" && a.Name != "wait"));
                    if (Int(vaults, "user_in_request") == 1)
                        request.SetAttributeValue("remaining_time", Math.Max(0, (long)vaults.Attribute("joined") + Int(vaults, "wait") - Now));
                    AnswerXml(call.Context, new XElement("root", new XAttribute("error", "0"), request));
                    return true;
                case "request":
                    if (Int(vaults, "user_in_request") == 1)
                        AnswerError(call, "You have already signed up.");
                    else if (Int(vaults, "total_slots") > 0 && Int(vaults, "current_slots") == 0)
                        AnswerError(call, "You have no entries left today.");
                    else if (Int(vaults, team) >= Int(vaults, "max_users"))
                        AnswerError(call, "Your team is full.");
                    else
                    {
                        vaults.SetAttributeValue("user_in_request", 1);
                        vaults.SetAttributeValue("current_slots", Math.Max(0, Int(vaults, "current_slots") - 1));
                        vaults.SetAttributeValue(team, Int(vaults, team) + 1);
                        vaults.SetAttributeValue("joined", Now);
                        data.Save(ColosseumPath(call.Login));
                        AnswerError(call, "0");
                    }
                    return true;
                case "buy_slot":
                    if (call["btlg_id"] != (string)vaults.Attribute("btlg_id"))
                        AnswerError(call, "There is no such dungeon.");
                    else if (!Pay(call.Login, Int(vaults, "slot_price")))
                        AnswerError(call, NotEnoughMoney);
                    else
                    {
                        vaults.SetAttributeValue("current_slots", Int(vaults, "current_slots") + 1);
                        data.Save(ColosseumPath(call.Login));
                        AnswerError(call, "0");
                    }
                    return true;
            }
            return false;
        }

        /// <summary>
        /// xml/despair.php?t=status (the tower of despair): its status (0 cooling down, 1 bidding, 2 preparing, 3 combat,
        /// 4 finished), the seconds to the next one and its time, the jackpot and the bids' sum; while bidding the teams'
        /// sizes, the minimum raise, the player's bid, the maximum and whether the player takes part; in combat the teams.
        /// </summary>
        [Script("xml/despair.php")]
        private bool Despair(Call call)
        {
            if (call["t"] != "status") return false;
            var despair = LoadColosseum(call.Login).Root.Element("despair");
            var status = new XElement("root", new XAttribute("error", "0"), despair.Attributes("status"), despair.Attributes("update_in"),
                new XAttribute("next_update", Now + Int(despair, "update_in")), despair.Attributes("jackpot"), despair.Attributes("bid_sum"));
            status.Add(despair.Element("bidding"), despair.Element("combat"));
            AnswerXml(call.Context, status);
            return true;
        }

        /// <summary>xml/despair_bid.php?bid=: raises the player's bid by that much money (at least the minimum raise, up to the maximum).</summary>
        [Script("xml/despair_bid.php")]
        private bool DespairBid(Call call)
        {
            var data = LoadColosseum(call.Login);
            var despair = data.Root.Element("despair");
            var bidding = despair.Element("bidding");
            long.TryParse(call["bid"], out var raise);
            if (Int(despair, "status") != 1 || bidding == null)
                AnswerError(call, "The bidding is closed.");
            else if (raise < Int(bidding, "min_rise"))
                AnswerError(call, "The bid is below the minimum raise.");
            else if (Int(bidding, "max_bid") > 0 && Int(bidding, "bid") + raise > Int(bidding, "max_bid"))
                AnswerError(call, "The bid is above the maximum.");
            else if (!Pay(call.Login, raise))
                AnswerError(call, NotEnoughMoney);
            else
            {
                bidding.SetAttributeValue("bid", Int(bidding, "bid") + raise);
                bidding.SetAttributeValue("is_accepted", 1);
                despair.SetAttributeValue("bid_sum", Int(despair, "bid_sum") + raise);
                data.Save(ColosseumPath(call.Login));
                AnswerError(call, "0");
            }
            return true;
        }
    }
}
