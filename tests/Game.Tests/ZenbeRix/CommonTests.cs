/*
 * Exercises shared services and UI pieces of the program: the mail and news checkers reporting to
 * responders, a long drop-down list, smiles, sound volumes and the music theme, the silent bug
 * report sender, the drop alert window, the HTML builder, and the start-up device log. Responders
 * are fakes registered through Shortcuts before the program starts, so the running checkers find
 * them. Timed polling is driven by frames with a large time step instead of real waiting. Server
 * data is changed by rewriting files under DataDir, and the server's request log shows which loads
 * happened.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Game.Tests.Login;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Interfaces.GameModel;
using Prividex.Code.Common.Interfaces.GameState;
using Prividex.Code.Common.Interfaces.Settings;
using Prividex.Code.Common.Interfaces.UI.Frame;
using Prividex.Code.Common.Abstractions.UI.ItemWorks;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using Start;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Engine;
using UnityEngine.UI;
using VelroLix.BugReports;
using Xunit;
using ZenbeRix.Common.Scripts;
using ZenbeRix.Common.Smiles.Scripts;
using ZenbeRix.Common.SoundSystem.SoundController;
using ZenbeRix.DropAlert.Scripts;
using ZenbeRix.MoneyItem.Scripts;
using ZenbeRix.Common.Scripts.HTMLGameObjectBuilder;
using ZenbeRix.Common.Universal;
using ZenbeRix.Common.Scripts.DropDown;

namespace Game.Tests.ZenbeRix
{
    public class CommonTests : LoginTest
    {
        /// <summary>
        /// The source that plays one-shot sounds; its PlayedOneShots records each clip in turn.
        /// </summary>
        private static AudioSource Sounds => EngineLoop.FindPath("SoundSource").GetComponent<AudioSource>();

        [Fact]
        public void TheUnreadMailCountIsAskedOnceAllIsReadyAndEveryMinuteARiseRingsTheNewMailSound()
        {
            var counts = new List<short>();
            // Registered through Shortcuts before the program starts: queued until Shortcuts wakes, so the checker finds it.
            Shortcuts.Register(Fake<IUnreadMailCountChangeResponder>.Of(("RespondToMailCountChange", a => { counts.Add((short)a[0]); return null; })));
            StartAndSignIn();
            // The first count is reported once all is ready, and rises from nothing, so NewMails
            // rings.
            RunUntil(() => counts.Count == 1);
            Assert.Equal("NewMails", Sounds.PlayedOneShots.Single().name);

            // The server now reports 1 unread mail.
            File.WriteAllText(Path.Combine(DataDir, "zenberix", "hero.xml"), "<player unread_mails=\"1\"/>");
            // A 30-second step stays within the one-minute period, so no new ask follows even
            // after five more frames.
            Frames(1, 30f);
            Frames(5);
            Assert.Single(counts);
            // Another 31 seconds brings the total to 61, past the minute, so the count is asked
            // again.
            Frames(1, 31f);
            RunUntil(() => counts.Count == 2);
            // The count went from 2 to 1.
            Assert.Equal(new short[] { 2, 1 }, counts);
            // A fall is no rise, so the sound rang only once.
            Assert.Single(Sounds.PlayedOneShots);
        }

        [Fact]
        public void NewsIsReportedNewUntilReadAndTheTemporaryShopFlagIsToldAfterSignIn()
        {
            var news = new List<bool>();
            var shop = new List<bool>();
            Shortcuts.Register(Fake<INewsAvailabilityChangeResponder>.Of(("RespondToNewsAvailabilityChange", a => { news.Add((bool)a[0]); return null; })));
            Shortcuts.Register(Fake<ITempShopAvailabilityChangeResponder>.Of(("RespondToTempShopAvailabilityChange", a => { shop.Add((bool)a[0]); return null; })));
            StartAndSignIn();
            RunUntil(() => news.Count == 1);
            // News on the server is unread at first, so it is reported as new.
            Assert.True(news[0]);
            Assert.Single(shop);
            Assert.True(Requested("xml/other_menus.php"));

            // Marking the news read up to a publication date reports false at once, as the second
            // entry.
            Ask<INewsChecker>().SetLastReadedNewsPubDate("Mon, 14 Dec 2026 10:00:00 GMT");
            Assert.Equal(new[] { true, false }, news);
            // A step past an hour triggers the hourly reload; the read date still holds, so the
            // third report is false.
            Frames(1, 3601f);
            RunUntil(() => news.Count == 3);
            Assert.False(news[2]);
        }

        [Fact]
        public void NewsLeftUnreadIsStillReportedNewAtTheHourlyReload()
        {
            var news = new List<bool>();
            Shortcuts.Register(Fake<INewsAvailabilityChangeResponder>.Of(("RespondToNewsAvailabilityChange", a => { news.Add((bool)a[0]); return null; })));
            StartAndSignIn();
            RunUntil(() => news.Count == 1);
            // Without a read date set, the reload after the hour reports news as new again.
            Frames(1, 3601f);
            RunUntil(() => news.Count == 2);
            Assert.Equal(new[] { true, true }, news);
        }

        [Fact]
        public void TheLongListKeepsItsChoiceWhenOpenedAgainFromItsFieldAndClosedWithoutAnother()
        {
            StartProgram();
            // The long list (005) in its plainest form under a canvas: the input field, the list with its row template.
            var item = ViewBuilder.Prefab<DropDownItemCompound>("item");
            foreach (var type in new[] { typeof(RectTransform), typeof(Image), typeof(Button) }) item.gameObject.AddComponent(type);
            var scroll = SceneBuilder.Add<ScrollRect>("scroll", ("m_VerticalScrollbar", SceneBuilder.Add<Scrollbar>("bar")));
            var canvas = new GameObject("LongList", typeof(RectTransform), typeof(Canvas));
            var list = ViewBuilder.Build<DropDownLongListCompound>("dropdown", canvas.transform,
                ("convergenceScriptableObject", Boot.Registry), ("isInputMode", true), ("item", item.gameObject), ("_scrollRect", scroll));
            // The list's inner objects are turned into UI objects; the items group also gets its
            // own Canvas.
            var group = SceneBuilder.Get<GameObject>(list, "itemsGroup");
            ViewBuilder.Ui(group).gameObject.AddComponent<Canvas>();
            ViewBuilder.Ui(SceneBuilder.Get<GameObject>(list, "itemContent"));
            ViewBuilder.Ui(SceneBuilder.Get<Button>(list, "arrow").gameObject);
            // One frame lets the new components initialise before items are added.
            Frames(1);
            list.AddItem("Alpha", 1);
            list.AddItem("Beta", 2);
            var field = SceneBuilder.Get<TMP_InputField>(list, "inputField");
            // Selecting the input field opens the list; one frame lets it show.
            void Open() { field.OnSelect(null); Frames(1); }

            Open();
            // Typing "Be" filters the rows down to those matching it.
            field.text = "Be";
            Frames(1);
            list.GetComponentsInChildren<DropDownItemCompound>().Single(row => row.Label == "Beta").GetComponent<Button>().onClick.Invoke();
            // GetCurrentValue reports 1 here, not the 2 passed to AddItem for Beta.
            Assert.Equal(("Beta", 1), (field.text, list.GetCurrentValue()));
            Open();
            // Closing through the arrow without picking another row must keep both the text and
            // the value.
            SceneBuilder.Get<Button>(list, "arrow").onClick.Invoke();
            Assert.Equal(("Beta", 1), (field.text, list.GetCurrentValue()));
        }

        [Fact]
        public void TheSmilesAreLoadedOnceAllIsReadyAndASmilePlaysFromTheStaticsHost()
        {
            StartAndSignIn();
            // The smiles list stays null until it has loaded.
            RunUntil(() => SmilesManager.Instance.SmilesList != null);
            Assert.Equal(new[] { "smile", "wink", "admin" }, SmilesManager.Instance.SmilesList.Select(s => s.Code));
            var smile = Object.Instantiate(SmilesManager.Instance.SmileOrigin).GetComponent<SmileItemCompound>();
            // Loads the second entry, wink, into a fresh smile item.
            SmilesManager.Instance.LoadSmile(SmilesManager.Instance.SmilesList[1], smile.PvrImageSequence, smile.Raw);
            // The request for the smile's animation file is polled because it runs asynchronously.
            RunUntil(() => Requested("files/smiles/wink.json"));
        }

        [Fact]
        public void TheVolumesFollowTheSettingsAndTheMusicThemeFollowsTheGameState()
        {
            // Preferences are saved before start so that the sound controller reads them while
            // starting.
            PlayerPrefs.SetInt("Settings.Sounds", 1);
            PlayerPrefs.SetFloat("Settings.SoundsVolume", 0.5f);
            PlayerPrefs.SetInt("Settings.Music", 1);
            PlayerPrefs.SetFloat("Settings.MusicVolume", 1f);
            PlayerPrefs.Save();
            StartAndSignIn();
            // The mixer is a private field and is read through reflection.
            var mixer = (AudioMixer)typeof(SoundController).GetField("_audioMixer", BindingFlags.Instance | BindingFlags.NonPublic)
                .GetValue(Object.FindObjectOfType<SoundController>());
            // NaN marks a mixer parameter that could not be read.
            float Volume(string name) => mixer.GetFloat(name, out var value) ? value : float.NaN;
            // Sounds on at 0.5 read as -30 and music at 1 reads as 20.
            Assert.Equal((-30f, 20f), (Volume("SoundVolume"), Volume("MusicVolume")));
            var settings = Ask<ISettings>();
            settings.SetSetting(BoolSettings.Sounds, false);
            settings.SetSetting(FloatSettings.MusicVolume, 0.2f);
            // Sounds turned off read as -80, and music at 0.2 reads as -60.
            Assert.Equal((-80f, -60f), (Volume("SoundVolume"), Volume("MusicVolume")));

            var music = Object.FindObjectOfType<ThemePlayer>().GetComponent<AudioSource>();
            RunUntil(() => music.clip?.name == "main_square");
            var player = Path.Combine(DataDir, "players", "hero.xml");
            // Switching the state object in the player's data moves the game state to combat at
            // the next check.
            File.WriteAllText(player, File.ReadAllText(player).Replace("MainObject", "CombatObject"));
            Ask<IGameStateChangeChecker>().CheckGameStateChange();
            RunUntil(() => music.clip?.name == "battle", 20);
            // The battle theme is fetched by id from the sound theme endpoint.
            Assert.True(Requested("xml/sound_themes.php?mode=theme&t=theme&id=11"));
        }

        [Fact]
        public void TheSilentLogSenderSendsAReportAfterFiveClicksWithControlHeld()
        {
            StartProgram();
            var reports = new List<SilentBugReport>();
            Object.FindObjectOfType<SilentBugReportReactiveStatelessValue>().OnNext += reports.Add;
            void Click(bool control)
            {
                // The key command holds LeftControl for the click that follows.
                if (control) EngineLoop.Command("key LeftControl");
                Command("click SilentLogSender/_button");
            }
            // Four held clicks and then one without Control break the run.
            for (var i = 0; i < 4; i++) Click(true);
            Click(false);
            for (var i = 0; i < 4; i++) Click(true);
            // Four more held clicks stay below five, so nothing has been sent.
            Assert.Empty(reports);
            Click(true);
            // The fifth held click in a row sends one report.
            Assert.Equal("Manual Silent Bug", reports.Single().MailSubject);
        }

        [Fact]
        public void TheDropAlertShowsItsTitleAndMoneyAndAcceptingAnswersItsCaller()
        {
            StartAndSignIn();
            var accepted = false;
            var window = Shortcuts.UIManager.OpenArbitraryUi(Prividex.Code.Modules.UI.Management.Abstractions.Uis.DropAlertWindow).GetComponent<IDropAlertWindow>();
            window.SetTitles("You won");
            // Gold1 and Prem1 are shown as CoinGold and Crystal rows.
            window.SetMoney(new List<(MoneyType, string)> { (MoneyType.Gold1, "3"), (MoneyType.Prem1, "1.5") });
            window.SetAcceptButton(() => accepted = true, "OK");
            Frames(1);
            const string path = "UI/regularContainer/DropAlertWindow(Clone)/_bindings/";
            Assert.Equal("You won", EngineLoop.FindPath(path + "title").GetComponent<TMP_Text>().text);
            var rows = EngineLoop.FindPath(path + "moneyContent").GetComponentsInChildren<MoneyItemCompound>();
            Assert.Equal(new[] { (MoneyType.CoinGold, "3"), (MoneyType.Crystal, "1.5") }, rows.Select(r => r.Deconstruct()));
            // The row's icon texture is named after its money type.
            Assert.Equal(MoneyType.Crystal.ToString(), rows[1].GetComponentInChildren<Image>().sprite.texture.name);
            // Only an accept button was set, so the cancel group stays hidden.
            Assert.False(EngineLoop.FindPath(path + "canselBtnGroup").activeInHierarchy);
            Command($"click {path}yesButton");
            Assert.True(accepted);
            // Accepting ran the caller's action and then closed the window.
            Assert.Null(EngineLoop.FindPath("UI/regularContainer/DropAlertWindow(Clone)"));
        }
        [Fact]
        public void TheHtmlBuilderTurnsParagraphsImagesItemsAndLinksIntoObjectsAndALinkClickReachesItsHandler()
        {
            StartProgram();
            // Items by articule and the pooled items come from doubles here, in place of the program's own.
            Boot.Registry.Unregister(Boot.Registry.Ask<IItemsInfoProvider>());
            Boot.Registry.Unregister(Boot.Registry.Ask<IItemsFactory>());
            // Answers by calling the callback in a[1] with one fake model per requested id, each
            // giving that id as its ArticuleId.
            Boot.Registry.Register(Fake<IItemsInfoProvider>.Of(("FetchItemModelsForItemArticuleIds", a =>
            {
                ((System.Action<List<IItemModel>>)a[1])(((long[])a[0]).Select(id => Fake<IItemModel>.Of(("ArticuleId", _ => id))).ToList());
                return null;
            })));
            // Each pooled item gets a game object named after its articule, so the test can find
            // item 9.
            Boot.Registry.Register(Fake<IItemsFactory>.Of(("ProduceRegularItemFromPool",
                a => { var go = new GameObject("Item " + ((IItemModel)a[0]).ArticuleId); return Fake<IItem>.Of(("GameObject", _ => go)); })));
            var news = new GameObject("News", typeof(RectTransform)).AddComponent<HTMLBuilder>();
            long clicked = 0;
            news.OnArticuleLinkTrigger += id => clicked = id;
            // The builder shortcut must exist before Render is called.
            RunUntil(() => Shortcuts.HTMLGameObjectBuilder != null);

            news.Render("<p>Hello <b>hero</b>, see <a href=\"artinfo.php?id=7\">the sword</a>.</p>" +
                        $"<p align=\"center\"><img src=\"{Server.Url}img/new_main/desktop/registration_background.jpg\" width=\"20\" height=\"10\"/></p>" +
                        "<p><item art_id=\"9\"/></p>");
            // Each top-level paragraph becomes its own child block, three in all.
            var blocks = Enumerable.Range(0, news.transform.childCount).Select(i => news.transform.GetChild(i)).ToList();
            Assert.Equal(3, blocks.Count);
            var text = blocks[0].GetComponentInChildren<TextMeshProUGUI>();
            Assert.Contains("<b>hero</b>", text.text);
            // An anchor becomes a TextMeshPro link with underlined text, keeping its href as the
            // link id.
            Assert.Contains("<link=\"artinfo.php?id=7\"><u>the sword</u></link>", text.text);
            // A paragraph aligned to center lays out its image at UpperCenter.
            Assert.Equal(TextAnchor.UpperCenter, blocks[1].GetComponent<Prividex.Code.Common.UI.MyUnityUI.MyHorizontalLayoutGroup>().childAlignment);
            Assert.Equal("Item 9", blocks[2].GetChild(0).name);
            // The image's sprite arrives after its download from the server.
            RunUntil(() => blocks[1].GetComponentInChildren<Image>().sprite != null);

            // The click targets the text object at the link whose id is artinfo.php?id=7.
            Command("click News/HtmlBlock(Clone)/HtmlText(Clone) artinfo.php?id=7");
            Frames(1);
            // The articule handler receives 7, the id taken from the link.
            Assert.Equal(7, clicked);
        }

        [Fact]
        public void AParagraphWhoseLinkLeadsUnderImgKeepsItsText()
        {
            StartProgram();
            var news = new GameObject("News", typeof(RectTransform)).AddComponent<HTMLBuilder>();
            RunUntil(() => Shortcuts.HTMLGameObjectBuilder != null);

            news.Render("<p>The new screenshots are in <a href=\"img/screenshots.html\">the gallery</a>.</p>");
            // A link whose target lies under img/ is still rendered as underlined text, not taken
            // for an image.
            Assert.Contains("<u>the gallery</u>", news.GetComponentInChildren<TextMeshProUGUI>()?.text);
        }

        [Fact]
        public void AnImageWithoutAParagraphShowsLeftAligned()
        {
            StartProgram();
            var news = new GameObject("News", typeof(RectTransform)).AddComponent<HTMLBuilder>();
            RunUntil(() => Shortcuts.HTMLGameObjectBuilder != null);

            news.Render($"<img src=\"{Server.Url}img/new_main/desktop/registration_background.jpg\" width=\"20\" height=\"10\"/>");
            // With no paragraph around it, the image's block uses MiddleLeft.
            Assert.Equal(TextAnchor.MiddleLeft, news.transform.GetChild(0).GetComponent<Prividex.Code.Common.UI.MyUnityUI.MyHorizontalLayoutGroup>().childAlignment);
            RunUntil(() => news.GetComponentInChildren<Image>().sprite != null);
        }

        [Fact]
        public void AtTheStartTheDeviceSnapshotIsLoggedAsJson()
        {
            var logs = new List<string>();
            Application.LogCallback log = (text, _, _) => logs.Add(text);
            // Subscribed once the engine is reset (a reset drops the log handlers, as a process exit does), before any scene.
            try { StartProgram(() => Application.logMessageReceived += log); }
            finally { Application.logMessageReceived -= log; }
            // Exactly one log line starts with "JSON: "; it carries the snapshot.
            var snapshot = logs.Single(l => l.StartsWith("JSON: "));
            // The processor count in the snapshot matches the count SystemInfo reports.
            Assert.Contains($"\"system_processor_count\": {SystemInfo.processorCount}", snapshot);
            Assert.Contains("\"screens\": [", snapshot);
        }
    }
}
