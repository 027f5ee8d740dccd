/*
 * Runs the static helpers and converters on fixed inputs and compares the results with expected
 * outputs. The cases cover money split into three coin sizes and back, number abbreviation,
 * colon-delimited time spans, HTML to TextMeshPro tags, input sanitization, the SubstringsReplacer
 * component, item tab and rarity tags, MD5, and bot race comparison. Each test stands alone. Only
 * the replacer test builds a scene object, and the abbreviation test sets the current culture
 * first.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.EnumsAndConstants.Item;
using Prividex.Code.Common.Utils;
using Start;
using UnityEngine;
using UnityEngine.Events;
using Xunit;
using static Prividex.Code.Common.Utils.TimeSpanToHumanReadable;

namespace Game.Tests.Common
{
    public class UtilsTests : EngineTest
    {
        /// <summary>
        /// Each coin step is a factor of 100: 123456 splits into 12, 34 and 56, and 10000 is
        /// exactly one big coin. Negative money gives all-negative parts, and 30000000000 gives
        /// 3000000 big coins, which still fits an int.
        /// </summary>
        [Theory]
        [InlineData(123456L, 12, 34, 56)]
        [InlineData(99L, 0, 0, 99)]
        [InlineData(10000L, 1, 0, 0)]
        [InlineData(-123456L, -12, -34, -56)]
        [InlineData(30000000000L, 3000000, 0, 0)]
        public void MoneyAndCoinsConvertBothWays(long money, int big, int medium, int small)
        {
            MoneyAndCoinsInterconverter.ConvertMoneyToCoins(money, out var b, out var m, out var s);
            Assert.Equal((big, medium, small), (b, m, s));
            Assert.Equal(money, MoneyAndCoinsInterconverter.ConvertCoinsToMoney(big, medium, small));
        }

        [Fact]
        public void NumbersAbbreviateFlooredToTenths()
        {
            // Forces '.' as the decimal separator so the expected strings hold under any machine
            // culture.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            // Values are floored to tenths with no trailing ".0": 1250 gives 1.2k, and -1250 gives
            // -1.3k, so the floor goes toward minus infinity. With true the tenths are dropped, so
            // 1999 gives 1k.
            Assert.Equal(new[] { "999", "1k", "1.2k", "1k", "-1.3k", "1.2M", "2.5G", "3T" }, new[] {
                NumbersAbbreviator.Abbreviate(999, false), NumbersAbbreviator.Abbreviate(1000, false), NumbersAbbreviator.Abbreviate(1250, false),
                NumbersAbbreviator.Abbreviate(1999, true), NumbersAbbreviator.Abbreviate(-1250L, false), NumbersAbbreviator.Abbreviate(1234567L, false),
                NumbersAbbreviator.Abbreviate(2500000000L, false), NumbersAbbreviator.Abbreviate(3000000000000L, true) });
            // Values below 1000 keep their fraction (999.5), 1299.9 floors to 1.2k, and with true
            // 1999999 gives 1M.
            Assert.Equal(new[] { "999.5", "1.2k", "1M", "12.3M" }, new[] {
                NumbersAbbreviator.Abbreviate(999.5, false), NumbersAbbreviator.Abbreviate(1299.9, false),
                NumbersAbbreviator.Abbreviate(1999999m, true), NumbersAbbreviator.Abbreviate(12345678m, false) });
        }

        [Fact]
        public void TimeSpansPrintFromTheFirstNonZeroOrForcedUnit()
        {
            // Without shortening, output starts at the first non-zero unit: 0 gives "", 5 gives 05
            // and 65 gives 01:05. Days print unpadded, as in 90061 = 1 day, 1 hour, 1 minute and 1
            // second. A shortening mode forces output to start at least at its unit, so 65 with
            // ToHours gives 00:01:05.
            Assert.Equal(new[] { "", "05", "01:05", "01:00:00", "1:01:01:01", "00:01:05", "00:00", "0:00:00:00" }, new[] {
                ToColonDelimited(0, ColonDelimitedShortening.NoShortening), ToColonDelimited(5, ColonDelimitedShortening.NoShortening),
                ToColonDelimited(65, ColonDelimitedShortening.NoShortening), ToColonDelimited(3600, ColonDelimitedShortening.NoShortening),
                ToColonDelimited(90061, ColonDelimitedShortening.NoShortening), ToColonDelimited(65, ColonDelimitedShortening.ToHours),
                ToColonDelimited(0, ColonDelimitedShortening.ToMinutes), ToColonDelimited(0, ColonDelimitedShortening.ToDays) });
            // Only hours and minutes are printed; the day and the 59 seconds are dropped, not
            // rounded.
            Assert.Equal("02:05", ToColonDelimitedHoursMinutes(new TimeSpan(1, 2, 5, 59)));
        }

        [Fact]
        public void HtmlBecomesTextMeshProTags()
        {
            // A font color becomes a color tag and its size is dropped, and &nbsp; becomes a space
            // inside nobr. div and p end in br, named entities become their characters, and a link
            // keeps only its text.
            Assert.Equal("<color=#ff0000>Hot</color><nobr> </nobr>a<br>b<br>x<br>\"q\" — – «r» link, <color=red>c</color>",
                HtmlToTextMeshProTagsConverter.Convert("<font color=\"#ff0000\" size=\"2\">Hot</font>&nbsp;<div>a</div><p>b</p>x<br />&quot;q&quot; &mdash; &ndash; &laquo;r&raquo; <a href='http://127.0.0.1/'>link</a>, <font color='red'>c</font>"));
            // Null comes back as null, and whitespace alone is returned unchanged.
            Assert.Null(HtmlToTextMeshProTagsConverter.Convert(null));
            Assert.Equal(" ", HtmlToTextMeshProTagsConverter.Convert(" "));
        }

        [Fact]
        public void SanitizationKeepsTextLineBreaksAndEmojiAndDropsControlChars()
        {
            Assert.Equal("a\nb\tcd\r\n ё 😀", InputSanitization.Sanitize("a\u000bb\tc\u0001\u0008d\r\n\uFFFE ё 😀"));
        }

        [Fact]
        public void SubstringsAreReplacedPairwiseOnlyWhenTheCountsMatch()
        {
            string done = null;
            var onDone = new UnityEvent<string>();
            onDone.AddListener(s => done = s);
            // Each placeholder in substringsToReplace is replaced by the value at the same index,
            // and the result is raised through onDone.
            var replacer = SceneBuilder.Add<SubstringsReplacer>("Replacer", ("mainString", "%a% and %b%"), ("substringsToReplace", new[] { "%a%", "%b%" }), ("onDone", onDone));

            // A single string, an empty array and a null array all throw because their count
            // differs from the two placeholders, and onDone is not raised.
            Assert.Throws<Exception>(() => replacer.Run("one"));
            Assert.Throws<Exception>(() => replacer.Run(new string[0]));
            Assert.Throws<Exception>(() => replacer.Run((string[])null));
            Assert.Null(done);
            replacer.Run(new[] { "1", "2" });
            Assert.Equal("1 and 2", done);
        }

        [Fact]
        public void ItemTagsConvertToAndFromTabsAndRarityColors()
        {
            // Parsed here so that the color returned for Rarity4 can be compared with it.
            ColorUtility.TryParseHtmlString("#f26303", out var orange);
            // An unknown tab string maps to ItemTagsMax instead of throwing.
            Assert.Equal(new[] { ItemTags.TabMiscItems, ItemTags.TabGiftedItems, ItemTags.ItemTagsMax },
                new[] { ItemTagsConverter.TabStringToTabTag("recepts"), ItemTagsConverter.TabStringToTabTag("my_gifts"), ItemTagsConverter.TabStringToTabTag("nope") });
            Assert.Equal("backpack", ItemTagsConverter.TabTagToTabString(ItemTags.TabYourItems));
            // The reverse lookup throws for a tag that is not a tab.
            Assert.Throws<KeyNotFoundException>(() => ItemTagsConverter.TabTagToTabString(ItemTags.Rarity1));
            // The parsed color maps to Rarity4, and white maps to Rarity1.
            Assert.Equal((ItemTags.Rarity4, ItemTags.Rarity1), (ItemTagsConverter.ColorToRarityTag(orange), ItemTagsConverter.ColorToRarityTag(Color.white)));
            Assert.Equal(orange, ItemTagsConverter.RarityTagToColor(ItemTags.Rarity4));
            // A tag with no color gives default(Color) rather than throwing.
            Assert.Equal(default(Color), ItemTagsConverter.RarityTagToColor(ItemTags.Expires));
        }

        [Fact]
        public void Md5IsLowercaseHexOfUtf8()
        {
            // Expected lowercase hex digests for the empty string, "abc" and a non-ASCII string;
            // the last checks how text is encoded before hashing.
            Assert.Equal(new[] { "d41d8cd98f00b204e9800998ecf8427e", "900150983cd24fb0d6963f7d28e17f72", "608333adc72f545078ede3aad71bfe74" },
                new[] { MD5.FromString(""), MD5.FromString("abc"), MD5.FromString("привет") });
        }

        /// <summary>
        /// A bot race equals its player race in either order, and identical races are equal;
        /// different player races stay different even when one is a bot.
        /// </summary>
        [Theory]
        [InlineData(Races.BotDwarf, Races.Dwarf, true)]
        [InlineData(Races.Human, Races.BotHuman, true)]
        [InlineData(Races.BotUnset, Races.Unset, true)]
        [InlineData(Races.Human, Races.Human, true)]
        [InlineData(Races.BotHuman, Races.Dwarf, false)]
        [InlineData(Races.Human, Races.Dwarf, false)]
        public void BotRacesCompareAsTheirPlayerRaces(Races one, Races two, bool same)
        {
            Assert.Equal(same, RaceUtils.CompareRacesBotwise(one, two));
        }
    }
}
