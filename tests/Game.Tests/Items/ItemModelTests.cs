/*
 * Checks how ItemModel fills itself from the brief, full and badge data, each read from a small
 * XML snippet with XmlSerializer. The brief data set id, title, amount, rarity and the expiry tag;
 * the full data add cost, trade, slots, sockets, rune and actions. CloneUnmodified is tested to
 * give back the values as read, not as later changed.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Prividex.Code.Common.Data.Item;
using Prividex.Code.Common.EnumsAndConstants.Item;
using Prividex.Code.Modules.UI.ItemWorks.Item;
using Xunit;

namespace Game.Tests.Items
{
    public class ItemModelTests
    {
        /// <summary>
        /// Deserializes a snippet into a data class, as the game's XML would.
        /// </summary>
        private static T Read<T>(string xml) => (T)new XmlSerializer(typeof(T)).Deserialize(new StringReader(xml));

        [Fact]
        public void TheBriefDataTagRarityAndExpiryAndTheFullDataTheRest()
        {
            var model = new ItemModel();
            model.PopulateFromPrimaryData(Read<PrimaryItemData>("<item id='5' title='Ring' color='#0c00c4' amount='2' expire='60'/>"));
            Assert.Equal((5L, "Ring", 2, ItemTags.Rarity3), (model.Id, model.Title, model.Amount, model.Rarity));
            Assert.True(model.CheckTag(ItemTags.Rarity3) && model.CheckTag(ItemTags.Expires));
            // Before any full data the model cannot be cloned and throws.
            Assert.Throws<Exception>(() => model.CloneUnmodified());

            model.PopulateFromFullData(Read<FullItemData>(@"<item id='5' tab='profession' color='#0c00c4' amount='2' flags='32' cost_real='250' slots='11,12'>
                <title>Ring</title>
                <incrustation><inc slot='1' inc_art_id='0'>Empty</inc><inc slot='2' inc_art_id='7' img_unity='ruby.png'>Ruby</inc></incrustation>
                <rune art_id='8'>Rune without its image</rune>
                <actions add_actions='dress,drop'><action acode='sharpen' show_form='true' link='action.php?acode=sharpen'><title>Enchant</title></action></actions>
              </item>"));
            // A cost_real of 250 is expected to read as 2.5 premiums, and slots "11,12" are kept
            // in order.
            Assert.Equal((2.5m, false, "11,12"), (model.CostPremiums, model.Tradeable, string.Join(",", model.Slots)));
            Assert.True(model.CanBeEquipped && model.CanBeTrashed && !model.CanBeUnequipped);
            Assert.True(model.CheckTag(ItemTags.TabProfessionItems));
            Assert.Equal(new[] { (0L, "Empty"), (7L, "Ruby") }, model.Sockets.Select(s => (s.IncArtId, s.LabelText)));
            // A rune without its image is not kept.
            Assert.Null(model.Rune);
            Assert.Equal("sharpen", model.CustomActionsList.Single().Acode);

            // Changing the amount after reading does not reach the clone, which keeps the 2 from
            // the data.
            model.Amount = 1;
            Assert.Equal(2, model.CloneUnmodified().Amount);
        }

        [Fact]
        public void TheFullDataEventComesOnceTheModelIsFilled()
        {
            var model = new ItemModel();
            string seen = null;
            // The handler reads the model, so the event must come only after title and slots are
            // filled.
            model.OnFullDataSet += () => seen = model.Title + " " + string.Join(",", model.Slots);
            model.PopulateFromFullData(Read<FullItemData>("<item id='5' color='#0c00c4' slots='11,12'><title>Ring</title></item>"));
            Assert.Equal("Ring 11,12", seen);
        }

        [Fact]
        public void ABadgeModelClonesFromItsBadgeData()
        {
            var model = new ItemModel();
            model.PopulateFromBadgeData(Read<Badge>("<badge_art badge_price='5' badge_amount='3' img='badge.png'>Gold badge</badge_art>"));
            // As with items, the clone keeps the badge data's amount 3, not the later 1.
            model.Amount = 1;
            var clone = model.CloneUnmodified();
            Assert.Equal(("Gold badge", 5, 3, "badge.png"), (clone.Title, clone.BadgeCost, clone.Amount, clone.PathToForegroundFile));
        }
    }
}
