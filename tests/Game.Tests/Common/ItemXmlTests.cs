/*
 * Checks two parts of the item-loading path. First, that an XmlDataProvider added after an
 * IXmlLoader is registered in a Convergence registry forwards the FetchAsync overloads it is
 * given, and RemoveSuccessHandler, to that loader. Second, that an item XML document deserializes
 * into FullItemData models. The private loader records each request as a string and answers two of
 * its overloads synchronously, one with its stored document and one with an error, so the
 * provider's callbacks can be checked without waiting. The deserialization test starts two
 * asynchronous calls and pumps the engine until both have reported.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using com.rensavik.Unity.Convergence;
using Prividex.Code.Abstractions.XmlLoader;
using Prividex.Code.Common.Data.Item;
using Prividex.Code.Common.Utils;
using Prividex.Code.Common.Xml;
using Start;
using Xunit;

namespace Game.Tests.Common
{
    public class ItemXmlTests : EngineTest
    {
        /// <summary>Stands in for the XmlLoader (220) until it comes in: records each request and answers with its document.</summary>
        private class XmlLoaderDouble : IXmlLoader
        {
            /// <summary>
            /// Each entry joins the url with the form data. string.Join over a dictionary prints
            /// each pair as [key, value], which is why the expected text reads "[id, 5]". An empty
            /// dictionary leaves two spaces before "multiple=".
            /// </summary>
            public readonly List<string> Requests = new List<string>();
            /// <summary>
            /// Handed to ok by the plain form-data overload, so it has to be set before any fetch.
            /// </summary>
            public XDocument Answer;

            public void FetchAsync(string url, Dictionary<string, string> formData, Action<XDocument> ok, Action<string> error)
            { Requests.Add($"{url} {string.Join(",", formData)}"); ok(Answer); }
            /// <summary>
            /// Reports the error "down" and never calls ok, so one test run can see both callbacks
            /// fire.
            /// </summary>
            public void FetchAsync(string url, Dictionary<string, string> formData, Action<XDocument> ok, Action<string> error, bool allowMultipleAttempts)
            { Requests.Add($"{url} {string.Join(",", formData)} multiple={allowMultipleAttempts}"); error("down"); }
            /// <summary>
            /// These overloads only record the request and call neither callback, so got and error
            /// keep the values set by the form-data overloads.
            /// </summary>
            public void FetchAsync(string url, Action<XDocument> ok, Action<string> error, bool cache) => Requests.Add($"{url} cache={cache}");
            public void FetchAsync(string url, Action<XDocument> ok, Action<string> error, bool cache, bool allowMultipleAttempts)
                => Requests.Add($"{url} cache={cache} multiple={allowMultipleAttempts}");
            public void FetchAsync(string url, Action<XDocument> ok, Action<string> error, bool cache, bool allowMultipleAttempts, string cacheBreaker)
                => Requests.Add($"{url} breaker={cacheBreaker}");
            public void RemoveSuccessHandler(Action<XDocument> ok) => Requests.Add("remove");
        }

        /// <summary>
        /// The first item fills every attribute and child the models read, with type_id and aslot
        /// left empty to check that they come out as zero. The second item has only an id, to check
        /// that absent parts come out null or empty.
        /// </summary>
        private const string ItemsXml = @"<root>
  <item id='5' kind='2' art_id='77' type_id='' cost='150' cost_org='200' amount='3' slot_num='4' aslot='' level='10' level_max='20' is_item='true'>
    <title>Sword</title>
    <kit kit_id='k1'>Kit text</kit>
    <stats><stat val='+5' ability_id='3' impr_pics='3,5,12'><title>Strength</title></stat><stat val='1'/></stats>
    <badge_prices><badge_art badge_art_id='9' badge_price='5' badge_price_org='8'>Badge<desc>Rare</desc></badge_art></badge_prices>
    <incrustation><inc slot='1' inc_art_id='44'>Ruby</inc></incrustation>
    <actions add_actions='sell,drop'><action acode='enchant' show_form='true'><title>Enchant</title></action></actions>
    <forbidden_list><element><title>t</title><text>Not here</text></element></forbidden_list>
    <recipes><recipe art_id='3' art_color='red'>Recipe</recipe></recipes>
    <disassemblers><disassembler art_id='4'>Hammer</disassembler></disassemblers>
    <gift from_nick='Ann'><message>Hi</message></gift>
    <cooldown id='2'><title>Cooldown</title></cooldown>
    <rune art_id='8'>Rune</rune>
    <inshop>In shop</inshop>
  </item>
  <item id='6'/>
</root>";

        [Fact]
        public void XmlDataProviderHandsEachRequestToTheRegisteredLoader()
        {
            // The provider finds its loader through the registry, so the loader is registered
            // before the provider is added to the scene and asked for.
            var registry = SceneBuilder.Asset<Convergence>();
            var loader = new XmlLoaderDouble { Answer = XDocument.Parse(ItemsXml) };
            registry.Register(loader);
            SceneBuilder.Add<XmlDataProvider>("XmlDataProvider", ("convergence", registry));
            var provider = registry.Ask<XmlDataProvider>();

            XDocument got = null;
            string error = null;
            // One ok delegate is used for every call and then passed to RemoveSuccessHandler.
            Action<XDocument> ok = doc => got = doc;
            provider.FetchAsync("http://127.0.0.1/items.php", new Dictionary<string, string> { ["id"] = "5" }, ok, e => error = e);
            provider.FetchAsync("http://127.0.0.1/items.php", new Dictionary<string, string>(), ok, e => error = e, false);
            provider.FetchAsync("http://127.0.0.1/a.xml", ok, e => error = e, true);
            provider.FetchAsync("http://127.0.0.1/b.xml", ok, e => error = e, false, true);
            provider.RemoveSuccessHandler(ok);

            // Assert.Same shows that the provider passes the loader's document through as the same
            // object.
            Assert.Same(loader.Answer, got);
            Assert.Equal("down", error);
            // The order matches the call order, so each call is forwarded once and at once; the
            // false given to the second call shows up as multiple=False.
            Assert.Equal(new[] { "http://127.0.0.1/items.php [id, 5]", "http://127.0.0.1/items.php  multiple=False", "http://127.0.0.1/a.xml cache=True",
                "http://127.0.0.1/b.xml cache=False multiple=True", "remove" }, loader.Requests);
        }

        [Fact]
        public void ItemXmlDeserializesIntoTheItemModels()
        {
            ItemsDatasWithRootRootTag items = null;
            Exception failure = null;
            // The id 'x' cannot be read as a number, so this call fails. The failure reaches the
            // error callback as an AggregateException wrapping an InvalidOperationException.
            XmlSerialization.DeserializeAsync<ItemsDatasWithRootRootTag>(XElement.Parse("<root><item id='x'/></root>"), data => items = data, e => failure = e);
            // Any error from this call is rethrown rather than stored, so failure can only come
            // from the first call.
            XmlSerialization.DeserializeAsync<ItemsDatasWithRootRootTag>(XDocument.Parse(ItemsXml).Root, data => items = data, e => throw e);
            // Both results arrive asynchronously; RunUntil keeps the engine running until each
            // callback has fired.
            RunUntil(() => items != null && failure != null);
            Assert.IsType<InvalidOperationException>(((AggregateException)failure).InnerException);

            // Each entry is cast to FullItemData to reach the detail fields asserted below.
            var all = items.GetItemDatas().Cast<FullItemData>().ToList();
            var item = all[0];
            // Empty type_id and aslot come out as 0. level stays the string "10" while level_max
            // becomes the number 20. cost_org maps to CostWas and is_item='true' to
            // IsItemInstance.
            Assert.Equal((5L, 2, 77L, 0, 150L, 200L, 3, 4, 0, "10", 20, true), (item.Id, item.KindId, item.ArticuleId, item.TypeId, item.Cost, item.CostWas,
                item.Amount, item.SlotNumber, item.AdditionalSlotNumber, item.LevelMinimum, item.LevelMaximum, item.IsItemInstance));
            Assert.Equal(("Sword", "Kit text", "k1", "In shop"), (item.Title, item.KitText, item.KitId, item.InshopText));
            var stats = item.GetStatsList();
            // The stat value keeps its sign as text ("+5"), and impr_pics is split on commas into
            // 3, 5 and 12.
            Assert.Equal(("Strength", "+5", 3L), (stats[0].Title, stats[0].Value, stats[0].AbilityId));
            Assert.Equal(new[] { 3, 5, 12 }, stats[0].ImprovementPicturesListing);
            // The second stat has only val and still counts, giving two stats.
            Assert.Equal(2, stats.Count);
            var badge = Assert.Single(item.GetBadgePricesList());
            // The badge title is the element's own text, and its description comes from the desc
            // child.
            Assert.Equal(("Badge", "Rare", 9L, 5, 8), (badge.Title, badge.Description, badge.ArticuleId, badge.BadgePrice, badge.BadgePriceOrg));
            var inc = Assert.Single(item.GetEncrustationDatas());
            Assert.Equal((1, 44L, "Ruby"), (inc.Slot, inc.IncArtId, inc.Text));
            // add_actions is split on commas into the main actions, while each action element
            // becomes a custom action.
            Assert.Equal(new[] { "sell", "drop" }, item.GetMainActionsList());
            var action = Assert.Single(item.GetCustomActionsList());
            Assert.Equal(("enchant", true, "Enchant"), (action.Acode, action.ShowForm, action.Title));
            Assert.Equal(new[] { "Not here" }, item.GetForbiddenMessages());
            Assert.Equal(("Recipe", "red", "Hammer"), (item.Recipes.RecipesList[0].Text, item.Recipes.RecipesList[0].ArticuleColor, item.Disassemblers.DisassemblersList[0].Text));
            Assert.Equal(("Ann", "Hi", 2, "Cooldown", 8L, "Rune"), (item.GiftData.FromNick, item.GiftData.Message, item.CooldownData.Id, item.CooldownData.Title,
                item.RuneData.ArticuleId, item.RuneData.Text));

            // An item with only an id leaves optional texts and child objects null, and its list
            // getters return empty lists rather than null.
            var bare = all[1];
            Assert.Equal((6L, null, null), (bare.Id, bare.KitText, bare.GiftData));
            Assert.Empty(bare.GetStatsList());
            Assert.Empty(bare.GetMainActionsList());
            Assert.Empty(bare.GetEncrustationDatas());
        }
    }
}
