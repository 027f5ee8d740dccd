// The game server stand-in's rating script (part 004's rating window, see Server.cs), from data/rating/ratings.xml.
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace GameServer
{
    public sealed partial class Server
    {
        /// <summary>
        /// xml/ratingsxml.php?t=ratings&amp;unity: the ratings without their rows; with &amp;id= that rating with its
        /// current period's rows, or with &amp;last its last period's.
        /// </summary>
        [Script("xml/ratingsxml.php")]
        private bool Ratings(Call call)
        {
            var ratings = XDocument.Load(Path.Combine(DataDir, "rating", "ratings.xml")).Root.Elements("rating").ToList();
            if (call["id"] == null)
            {
                AnswerXml(call.Context, new XElement("root", ratings.Select(rating => new XElement("rating", rating.Attributes()))));
                return true;
            }
            var found = ratings.FirstOrDefault(rating => (string)rating.Attribute("id") == call["id"]);
            if (found == null)
            {
                AnswerXml(call.Context, new XElement("root", new XAttribute("error", "No such rating.")));
                return true;
            }
            // "&last" is a name without a value, which the listener's query leaves unnamed.
            var last = call.Context.Request.Url.Query.TrimStart('?').Split('&').Contains("last");
            var items = last ? found.Element("last_items") : found.Element("rating_items");
            AnswerXml(call.Context, new XElement("root", new XElement("rating", found.Attributes(),
                found.Elements().Where(e => e.Name != "rating_items" && e.Name != "last_items"), new XElement("rating_items", items?.Elements()))));
            return true;
        }
    }
}
