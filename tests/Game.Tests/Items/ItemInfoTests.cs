/*
 * Checks the item hint and the item info window opened from the inventory, and how the info
 * window's links move between items and back. The first test walks a chain: hover shows the hint,
 * a click opens the info, the set link opens a page, the cooldown link opens the group of items
 * sharing it, a group member opens its own info, and the back buttons undo each step in reverse
 * order. The other tests open one item's info and check its rune row and the avatar links in its
 * description.
 */
using System.Linq;
using System.Net.Http;
using TMPro;
using UnityEngine;
using UnityEngine.Engine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Items
{
    public class ItemInfoTests : ItemsTest
    {
        /// <summary>
        /// Both paths point at cloned windows, so they resolve only while the window is open.
        /// </summary>
        private const string Info = "UI/regularContainer/ItemInfo(Clone)/bindings/";
        private const string Ammunition = "UI/regularContainer/AmmunitionGroupInfo(Clone)/";

        private static string Text(string path) => EngineLoop.FindPath(path)?.GetComponent<TextMeshProUGUI>().text;

        [Fact]
        public void HoverShowsTheHintAClickTheInfoWhoseLinksLeadToOtherItemsAndBack()
        {
            OpenInventory();
            // Hovering, not clicking, is what shows the small hint.
            Command($"hover {ItemPath(Inventory + "itemsContainer", "Iron sword")}");
            RunUntil(() => EngineLoop.FindPath("ItemInfoHint/itemInfoRoot")?.activeSelf == true);
            Assert.Equal("Iron sword", Text("ItemInfoHint/itemInfoRoot/bindings/titleTextField"));

            Command($"click {ItemPath(Inventory + "itemsContainer", "Iron sword")}/button");
            RunUntil(() => Text(Info + "titleTextField") == "Iron sword");
            // The four fields are compared as one tuple, so a failure shows them all together.
            Assert.Equal(("Set: Iron set", "Bonus: Might", "Durability 40/50", "Sword"),
                (Text(Info + "kitTextGroup/kitTextField"), Text(Info + "bnschrsTextGroup/bnschrsTextField"),
                    Text(Info + "durabilityGroup/durabilityTextField"), Text(Info + "itemTypeTextField")));
            // The back button stays hidden while the info is the first in its chain.
            Assert.False(EngineLoop.FindPath(Info + "backButtonRoot").activeSelf);
            Command($"click {Info}kitTextGroup/kitButton");
            Assert.EndsWith("info/bsinfo.php?id=5", Application.OpenedUrls.Last());
            // The opened URL must be reachable over HTTP and must return the set's description.
            Assert.Contains("Iron set: two of its items", new HttpClient().GetStringAsync(Application.OpenedUrls.Last()).Result);

            // The cooldown link opens the group of items sharing it, here "Blades" with the sword
            // and the dagger.
            Command($"click {Info}cooldownButton");
            RunUntil(() => Text(Ammunition + "title") == "Blades");
            var names = EngineLoop.FindPath(Ammunition + "articulesParent").GetComponentsInChildren<TextMeshProUGUI>();
            Assert.Equal(new[] { "Iron sword", "Steel dagger" }, names.Select(name => name.text));
            // The second entry is renamed so its button can be addressed by path.
            names[1].transform.parent.name = "Steel dagger";
            Command($"click {Ammunition}articulesParent/Steel dagger/button");
            RunUntil(() => Text(Info + "titleTextField") == "Steel dagger");
            // Once reached through another window, the info offers a way back.
            Assert.True(EngineLoop.FindPath(Info + "backButtonRoot").activeSelf);

            // Back goes first to the group window, then to the sword's info, where the back button
            // hides again.
            Command($"click {Info}backButton");
            RunUntil(() => Text(Ammunition + "title") == "Blades");
            Command($"click {Ammunition}backButton");
            RunUntil(() => Text(Info + "titleTextField") == "Iron sword");
            Assert.False(EngineLoop.FindPath(Info + "backButtonRoot").activeSelf);
        }

        [Fact]
        public void ARuneOnAnUnshadedRowStaysShown()
        {
            OpenInventory();
            Command($"click {ItemPath(Inventory + "itemsContainer", "Fire axe")}/button");
            RunUntil(() => Text(Info + "titleTextField") == "Fire axe");
            // The rune row shows while its shaded background stays hidden.
            Assert.Equal((true, false), (EngineLoop.FindPath(Info + "runeRoot").activeSelf, EngineLoop.FindPath(Info + "runeRootBackground").activeSelf));
        }

        [Fact]
        public void AnAvatarLinkInTheDescriptionShowsThePictureOrTheVideo()
        {
            OpenInventory();
            Command($"click {ItemPath(Inventory + "itemsContainer", "Iron sword")}/button");
            RunUntil(() => Text(Info + "titleTextField") == "Iron sword");
            // The only description text that holds a link.
            var link = EngineLoop.FindPath(Info + "bodyHtmlBuilderView").GetComponentsInChildren<TextMeshProUGUI>().Single(text => text.text.Contains("link="));
            var path = EngineLoop.PathOf(link.transform);
            // The click carries the link target as an extra argument: a picture opens as a
            // Texture2D, a video as a RenderTexture.
            Command($"click {path} {Server.Url}files/avatars/hero.png");
            const string display = "UI/overlayContainer/ExternalImageDisplay(Clone)/image";
            RunUntil(() => EngineLoop.FindPath(display)?.GetComponent<RawImage>().enabled == true);
            Assert.IsType<Texture2D>(EngineLoop.FindPath(display).GetComponent<RawImage>().texture);

            Command($"click {path} {Server.Url}files/avatars/hero.webm");
            RunUntil(() => EngineLoop.FindPath("UI/overlayContainer").GetComponentsInChildren<RawImage>().Any(image => image.texture is RenderTexture));
        }
    }
}
