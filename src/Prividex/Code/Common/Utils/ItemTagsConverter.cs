/*
 * Converts item tags to and from two outside forms: tab names as strings and rarities as colors. A
 * static constructor builds four lookup tables once, and builds each reverse table from the same
 * data as its forward table, so each pair stays in step. Unknown input is handled differently by
 * each lookup: an unknown tab string gives ItemTagsMax, an unknown color gives Rarity1, an
 * unlisted rarity tag logs an error and gives a default color, and an unlisted tab tag throws.
 */
using System.Collections.Generic;
using Prividex.Code.Common.EnumsAndConstants.Item;
using UnityEngine;

namespace Prividex.Code.Common.Utils {
    public static class ItemTagsConverter {
        private static readonly Dictionary<string, ItemTags> TabStringToTabTagMap;
        private static readonly Dictionary<ItemTags, string> TabTagToTabStringMap;
        private static readonly Dictionary<Color, ItemTags> ColorToRarityTagMap;
        private static readonly Dictionary<ItemTags, Color> RarityTagToColorMap;

        static ItemTagsConverter() {
            TabStringToTabTagMap = new Dictionary<string, ItemTags>();
            TabStringToTabTagMap.Add("quests", ItemTags.TabQuestItems);
            TabStringToTabTagMap.Add("profession", ItemTags.TabProfessionItems);
            TabStringToTabTagMap.Add("recepts", ItemTags.TabMiscItems);
            TabStringToTabTagMap.Add("backpack", ItemTags.TabYourItems);
            TabStringToTabTagMap.Add("fashion", ItemTags.TabFashionItems);
            TabStringToTabTagMap.Add("gifts", ItemTags.TabGiftables);
            TabStringToTabTagMap.Add("my_gifts", ItemTags.TabGiftedItems);

            TabTagToTabStringMap = new Dictionary<ItemTags, string>();
            // This map is built by inverting the forward map, so a tag used twice there would make
            // Add throw during type initialization.
            foreach (var pair in TabStringToTabTagMap) {
                TabTagToTabStringMap.Add(pair.Value, pair.Key);
            }

            ColorToRarityTagMap = new Dictionary<Color, ItemTags>();
            ColorUtility.TryParseHtmlString("#55625d", out var rarity1Color);
            ColorUtility.TryParseHtmlString("#00a92f", out var rarity2Color);
            ColorUtility.TryParseHtmlString("#0c00c4", out var rarity3Color);
            ColorUtility.TryParseHtmlString("#f26303", out var rarity4Color);
            ColorUtility.TryParseHtmlString("#dc0600", out var rarity5Color);
            ColorUtility.TryParseHtmlString("#730d99", out var rarity6Color);
            // Color keys are matched by Color's Equals, which compares components exactly. Only a
            // color with the very same float values as one of these parsed hex colors will match.
            ColorToRarityTagMap.Add(rarity1Color, ItemTags.Rarity1);
            ColorToRarityTagMap.Add(rarity2Color, ItemTags.Rarity2);
            ColorToRarityTagMap.Add(rarity3Color, ItemTags.Rarity3);
            ColorToRarityTagMap.Add(rarity4Color, ItemTags.Rarity4);
            ColorToRarityTagMap.Add(rarity5Color, ItemTags.Rarity5);
            ColorToRarityTagMap.Add(rarity6Color, ItemTags.Rarity6);

            RarityTagToColorMap = new Dictionary<ItemTags, Color>();
            RarityTagToColorMap.Add(ItemTags.Rarity1, rarity1Color);
            RarityTagToColorMap.Add(ItemTags.Rarity2, rarity2Color);
            RarityTagToColorMap.Add(ItemTags.Rarity3, rarity3Color);
            RarityTagToColorMap.Add(ItemTags.Rarity4, rarity4Color);
            RarityTagToColorMap.Add(ItemTags.Rarity5, rarity5Color);
            RarityTagToColorMap.Add(ItemTags.Rarity6, rarity6Color);
        }

        public static ItemTags TabStringToTabTag (string tabString) {
            // Keys are case-sensitive, so "Quests" gives ItemTagsMax; a null string throws.
            return TabStringToTabTagMap.ContainsKey(tabString) ? TabStringToTabTagMap[tabString] : ItemTags.ItemTagsMax;
        }

        public static string TabTagToTabString (ItemTags tabTag) {
            // Only the seven tab tags are keys here; any other tag throws KeyNotFoundException.
            return TabTagToTabStringMap[tabTag];
        }

        public static ItemTags ColorToRarityTag (Color color) {
            // A color with no match falls back to Rarity1 without any error.
            return ColorToRarityTagMap.ContainsKey(color) ? ColorToRarityTagMap[color] : ItemTags.Rarity1;
        }

        public static Color RarityTagToColor (ItemTags rarityTag) {
            if (!RarityTagToColorMap.ContainsKey(rarityTag)) {
                Debug.LogError($"Rarity tag '{rarityTag}' not supported, sorry.");
                // default(Color) is (0, 0, 0, 0), which is fully transparent black.
                return default(Color);
            }

            return RarityTagToColorMap[rarityTag];
        }
    }
}
