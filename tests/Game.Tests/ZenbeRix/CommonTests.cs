using System.Collections.Generic;
using System.Linq;
using Game.Tests.Login;
using Prividex.Code.Common.Abstractions.UI.ItemWorks;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using Start;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ZenbeRix.Common.Scripts.HTMLGameObjectBuilder;
using ZenbeRix.Common.Universal;

namespace Game.Tests.ZenbeRix
{
    public class CommonTests : LoginTest
    {
        [Fact]
        public void TheHtmlBuilderTurnsParagraphsImagesItemsAndLinksIntoObjectsAndALinkClickReachesItsHandler()
        {
            StartProgram();
            Boot.Registry.Register(Fake<IItemsInfoProvider>.Of(("FetchItemModelsForItemArticuleIds", a =>
            {
                ((System.Action<List<IItemModel>>)a[1])(((long[])a[0]).Select(id => Fake<IItemModel>.Of(("ArticuleId", _ => id))).ToList());
                return null;
            })));
            Boot.Registry.Register(Fake<IItemsFactory>.Of(("ProduceRegularItemFromPool",
                a => { var go = new GameObject("Item " + ((IItemModel)a[0]).ArticuleId); return Fake<IItem>.Of(("GameObject", _ => go)); })));
            var news = new GameObject("News", typeof(RectTransform)).AddComponent<HTMLBuilder>();
            long clicked = 0;
            news.OnArticuleLinkTrigger += id => clicked = id;
            RunUntil(() => Shortcuts.HTMLGameObjectBuilder != null);

            news.Render("<p>Hello <b>hero</b>, see <a href=\"artinfo.php?id=7\">the sword</a>.</p>" +
                        $"<p align=\"center\"><img src=\"{Server.Url}img/new_main/desktop/registration_background.jpg\" width=\"20\" height=\"10\"/></p>" +
                        "<p><item art_id=\"9\"/></p>");
            var blocks = Enumerable.Range(0, news.transform.childCount).Select(i => news.transform.GetChild(i)).ToList();
            Assert.Equal(3, blocks.Count);
            var text = blocks[0].GetComponentInChildren<TextMeshProUGUI>();
            Assert.Contains("<b>hero</b>", text.text);
            Assert.Contains("<link=\"artinfo.php?id=7\"><u>the sword</u></link>", text.text);
            Assert.Equal(TextAnchor.UpperCenter, blocks[1].GetComponent<Prividex.Code.Common.UI.MyUnityUI.MyHorizontalLayoutGroup>().childAlignment);
            Assert.Equal("Item 9", blocks[2].GetChild(0).name);
            RunUntil(() => blocks[1].GetComponentInChildren<Image>().sprite != null);

            Command("click News/HtmlBlock(Clone)/HtmlText(Clone) artinfo.php?id=7");
            Assert.Equal(7, clicked);
        }

        [Fact]
        public void AtTheStartTheDeviceSnapshotIsLoggedAsJson()
        {
            var logs = new List<string>();
            Application.LogCallback log = (text, _, _) => logs.Add(text);
            Application.logMessageReceived += log;
            try { StartProgram(); }
            finally { Application.logMessageReceived -= log; }
            var snapshot = logs.Single(l => l.StartsWith("JSON: "));
            Assert.Contains($"\"system_processor_count\": {SystemInfo.processorCount}", snapshot);
            Assert.Contains("\"screens\": [", snapshot);
        }
    }
}
