/*
 * Drives the signed-in program through its temporary effects list and its promo icons. It reads
 * what is shown either from the engine's text dump or by path, and checks the requests that the
 * local server records. Texts pulls the quoted text of every dump line for a given path, so
 * several clones under one path come back in shown order; EffectTitles and EffectLoads build on it
 * and on the server's request log. Each test signs in and then polls with RunUntil, because the
 * lists arrive after sign-in. The reload test edits the data file before starting, so the server
 * serves the changed effect from the first request.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Game.Tests.Login;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Interfaces.GameModel;
using Prividex.Code.Common.MyInput;
using Start;
using TMPro;
using UnityEngine;
using UnityEngine.Engine;
using VelroLix.Markup;
using Xunit;
using ZenbeRix.PromoIcons.Scripts;

namespace Game.Tests.Promotions
{
    /// <summary>The temporary effects (206) and the promo icons (188, loaded by 007), as the program shows them once signed in.</summary>
    public class PromotionsTests : LoginTest
    {
        /// <summary>
        /// Prefix of the effects list content; each effect row is an effect(Clone) under it, and
        /// the trailing slash lets row paths be appended directly.
        /// </summary>
        private const string Effects = "TempEffects/bindings/_viewTransform/_listGroupTransform/_listContent/";
        private const string Icons = "PromoIcons/bindings/_viewTransform/";

        /// <summary>
        /// A line matches only if it is indentation, then exactly the escaped path, then spaces and
        /// one quoted text ending the line; group 1 is that text. For example, an indented line
        /// holding the time label path followed by "10m 0s" yields 10m 0s.
        /// </summary>
        private static List<string> Texts(string pathEnd) => EngineLoop.Dump().Split('\n')
            .Select(line => Regex.Match(line, "^ *" + Regex.Escape(pathEnd) + " +\"(.*)\"$")).Where(m => m.Success).Select(m => m.Groups[1].Value).ToList();

        /// <summary>
        /// Empty until the list has loaded, which is why callers poll on its count.
        /// </summary>
        private static List<string> EffectTitles() => Texts(Effects + "effect(Clone)/_item/titleField");

        /// <summary>
        /// Throws if the path is missing, so it is used only after a RunUntil has seen the object.
        /// </summary>
        private static string Text(string path) => EngineLoop.FindPath(path).GetComponent<TMP_Text>().text;

        /// <summary>
        /// A rise in this count after a baseline shows that the list was asked for again.
        /// </summary>
        private int EffectLoads() => Server.Requests.Count(r => r.Path == "srv/user/bpxml" && r.Query.GetValueOrDefault("mode") == "timeitems");

        [Fact]
        public void TheEffectsListShortestFirstAndAClickShowsAnEffectsInfoWithItsTimeLeft()
        {
            StartAndSignIn();
            // Both rows must be present before their order is compared.
            RunUntil(() => EffectTitles().Count == 2);
            Assert.Equal(new[] { "Haste", "Blessing of strength" }, EffectTitles());
            Assert.Equal("2", Text("TempEffects/bindings/_viewTransform/_effectsCounterLabel"));

            // The path is shared by both clones; the info that opens is Haste's, the first row.
            Command($"click {Effects}effect(Clone)/_item/button");
            const string info = "UI/regularContainer/TempEffectItemInfo(Clone)/inner/bindings/";
            RunUntil(() => EngineLoop.FindPath(info + "_titleTextField")?.GetComponent<TMP_Text>().text == "Haste");
            // The timer starts at 10m 0s and may tick before the check, so anything from 9m 50s to
            // 10m 0s passes.
            Assert.Matches("^(9m 5\\ds|10m 0s)$", Text(info + "_expiryTextGroup/_expiryTextField"));
        }

        [Fact]
        public void HoveringASecondEffectWhileTheFirstsHintIsOnShowsTheSecondsHint()
        {
            StartAndSignIn();
            RunUntil(() => EffectTitles().Count == 2);
            // Dispatchers come in row order: index 0 is Haste, index 1 is Blessing of strength.
            var items = EngineLoop.FindPath(Effects.TrimEnd('/')).GetComponentsInChildren<PointerEventsDispatcher>();
            const string hintTitle = "TempEffectItemInfoHint/itemInfoRoot/bindings/_titleTextField";
            items[0].OnPointerEnter(null);
            RunUntil(() => EngineLoop.FindPath(hintTitle)?.GetComponent<TMP_Text>().text == "Haste");
            // No exit is sent for the first row, so the open hint has to switch to the second
            // row's title.
            items[1].OnPointerEnter(null);
            RunUntil(() => EngineLoop.FindPath(hintTitle)?.GetComponent<TMP_Text>().text == "Blessing of strength");
        }

        [Fact]
        public void TheListReloadsWhenAnEffectRunsOutAndOnTheChatCommand()
        {
            var file = Path.Combine(DataDir, "promotions", "hero.xml");
            // Cuts Haste's expire value in the server data from 600 to 4, so it runs out while the
            // test waits.
            File.WriteAllText(file, File.ReadAllText(file).Replace("expire=\"600\"", "expire=\"4\""));
            StartAndSignIn();
            RunUntil(() => EffectTitles().Contains("Haste"));
            // Baseline taken once Haste is shown, so only later reloads count.
            var loads = EffectLoads();
            // Its time runs out on the client, which asks for the list again until the server no longer has it.
            RunUntil(() => !EffectTitles().Contains("Haste"));
            Assert.True(EffectLoads() > loads);
            // Only Haste is gone; the other effect stays listed.
            Assert.Equal(new[] { "Blessing of strength" }, EffectTitles());

            loads = EffectLoads();
            // Publishing the reloadTemporaryEffects markup action must cause a new list request.
            Boot.ChatValues.JsActions.Publish(new JsActionMarkupEvent(new List<string> { "reloadTemporaryEffects" }));
            RunUntil(() => EffectLoads() > loads);
        }

        [Fact]
        public void ThePromoIconsShowAndOpenThePackWindowThePageAndTheirLink()
        {
            var logs = new List<string>();
            // The handler is attached through StartProgram's hook, so messages logged while the
            // program starts are caught.
            StartProgram(() => Application.logMessageReceived += (text, _, _) => logs.Add(text));
            SignIn("hero", "hero123");
            // Two icons in the common row carry a time label; their texts are compared in shown
            // order.
            RunUntil(() => Texts(Icons + "_commonRow/_content/icon(Clone)/_timeLabel").Count == 2);
            Assert.Equal(new[] { "2h 0m 0s", "10m 0s" }, Texts(Icons + "_commonRow/_content/icon(Clone)/_timeLabel"));
            // Only one of them shows a level label.
            Assert.Equal(new[] { "5" }, Texts(Icons + "_commonRow/_content/icon(Clone)/_levelLabel"));
            // Their time counts down once shown: each timer started on its shown icon.
            RunUntil(() => Texts(Icons + "_commonRow/_content/icon(Clone)/_timeLabel").Contains("9m 59s"));
            // Checked after the countdown is seen ticking, so any failure to start a timer would
            // already be logged.
            Assert.DoesNotContain(logs, log => log.StartsWith("Coroutine couldn't be started"));

            // The newbie pack, on top, opens its window; its reload waits while the window is open.
            Command($"click {Icons}_mainContent/icon(Clone)/_button");
            RunUntil(() => EngineLoop.FindPath("UI/regularContainer/NewbiePackWindow(Clone)/_bindings/_titleLabel") != null);
            Assert.Equal("Starter pack", Text("UI/regularContainer/NewbiePackWindow(Clone)/_bindings/_titleLabel"));
            // The controller reports its loop as blocked while the pack window is open.
            Assert.True(Object.FindObjectOfType<PromoIconsWindowController>().IsLoopBlocked);

            // A link with a target opens the page; one without is asked of the server.
            var row = EngineLoop.FindPath(Icons + "_commonRow/_content").transform;
            // Renames the two clones so that each can be clicked by its own path.
            row.GetChild(0).name = "experience";
            row.GetChild(1).name = "gift";
            Command($"click {Icons}_commonRow/_content/experience/_button");
            // The link target is resolved against the server's base URL and recorded as opened.
            Assert.Contains(Server.Url + "news/double_experience.html", Application.OpenedUrls);
            Command($"click {Icons}_commonRow/_content/gift/_button");
            // The server request happens asynchronously, so it is polled.
            RunUntil(() => Requested("xml/promotional.php?mode=gift"));
        }
    }
}
