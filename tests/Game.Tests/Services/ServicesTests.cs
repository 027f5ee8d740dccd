/*
 * Each test checks one registered service through the ServicesTest base. Ask fetches the service
 * and Register swaps in a fake that records its calls. RunUntil or Frames then drives the engine
 * loop, and the test checks what a local server received, what the fakes recorded, or what now
 * sits in the scene. The loader, localization, quit and inactivity tests depend on that loop to
 * finish their asynchronous work. Only the settings test restarts the services, by resetting the
 * engine and calling LoadServices.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Prividex.Code.Abstractions.XmlLoader;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.GameModel;
using Prividex.Code.Common.Interfaces.Settings;
using Prividex.Code.Common.Utils;
using Prividex.Code.Modules.Localization.LocalizationProvider;
using Prividex.Code.Modules.Localization.LocalizationProvider.LocalizationProviderAbstractions;
using Prividex.Code.Modules.Restart.RestartAbstractions;
using Start;
using TMPro;
using UnityEngine;
using UnityEngine.Engine;
using UnityEngine.Events;
using Xunit;

namespace Game.Tests.Services
{
    public class ServicesTests : ServicesTest
    {
        /// <summary>
        /// Pairs a scene label with an event whose listener writes into it. A setter under test can
        /// be given the event, and its result read back from label.text.
        /// </summary>
        private static TextMeshProUGUI Label(string name, out UnityEvent<string> setText)
        {
            var label = SceneBuilder.Add<TextMeshProUGUI>(name);
            setText = new UnityEvent<string>();
            setText.AddListener(text => label.text = text);
            return label;
        }

        [Fact]
        public void XmlLoaderSharesOneGetPerUrlCachesAndPostsItsForm()
        {
            using var server = new LocalServer(request => "<data/>");
            var loader = Ask<IXmlLoader>();
            var got = new List<string>();
            // The two fetches of "top" overlap. The request log at the end holds a single "GET
            // /top", so the second caller shares the first request instead of sending its own.
            loader.FetchAsync(server.Url + "top", d => got.Add("first " + d.Root.Name), null, true);
            loader.FetchAsync(server.Url + "top", d => got.Add("second"), null, true);
            RunUntil(() => got.Count == 2);
            // This fetch is issued only after both earlier callbacks ran. It is answered from the
            // cache, since no further GET /top reaches the server.
            loader.FetchAsync(server.Url + "top", d => got.Add("cached"), null, true);
            // The last argument is a cache breaker, and it shows up in the query as cb=v7.
            loader.FetchAsync(server.Url + "pic", d => got.Add("broken cache"), null, false, false, "v7");
            loader.FetchAsync(server.Url + "login", new Dictionary<string, string> { ["act"] = "login" }, d => got.Add("posted"), null);
            RunUntil(() => got.Count == 5);

            Assert.Equal(new[] { "first data", "second", "cached" }, got.Take(3));
            Assert.Equal(new[] { "GET /pic?cb=v7", "GET /top", "POST /login act=login" }, server.Requests.Select(r => r.ToString()).OrderBy(r => r));
        }

        [Fact]
        public void XmlLoaderLogsOutOnAnExpiredSessionAndReportsWhatItCannotParse()
        {
            // "/expired" gets an error attribute. Every other path gets XML whose <open> element
            // is never closed, so it cannot be parsed.
            using var server = new LocalServer(request => request.PathAndQuery == "/expired" ? "<r error=\"session_expired\"/>" : "<r><open></r>");
            Register<ILogoutPerformer>(out var logout);
            var reports = new List<global::VelroLix.BugReports.SilentBugReport>();
            // Collects the silent bug reports, so the test can see the one filed for the
            // unparsable reply.
            UnityEngine.Object.FindObjectOfType<global::VelroLix.BugReports.SilentBugReportReactiveStatelessValue>().OnNext += reports.Add;
            var loader = Ask<IXmlLoader>();
            var heard = new List<string>();
            // The error callback is heard.Add itself, so the error text "session_expired" is
            // recorded word for word.
            loader.FetchAsync(server.Url + "expired", d => heard.Add("success"), heard.Add, false);
            loader.FetchAsync(server.Url + "broken", d => heard.Add("success"), error => heard.Add("unparsed"), false);
            RunUntil(() => heard.Count == 2 && reports.Count == 1);

            Assert.Equal(new[] { "session_expired", "unparsed" }, heard.OrderBy(h => h));
            Assert.Equal(new[] { "LogoutBySessionExpire" }, logout.Calls);
            // Besides calling the error callbacks, the loader also puts an error display into the
            // overlay.
            Assert.True(EngineLoop.FindPath("UI/overlayContainer/ErrorMessageDisplay(Clone)"));
            Assert.Equal("XmlLoader could not parse data as XML.", reports[0].MailSubject);
        }

        [Fact]
        public void LabelsComeFromTheLocalizationFileAndALanguageSwitchRelabels()
        {
            using var server = new LocalServer(request => "<loc><menu><s id=\"start\">Play</s></menu></loc>");
            // The host, the game model and its provider are fakes. The localization address is
            // server.Url plus "xml/loc.php", which matches the one GET the server records.
            Register<IMainHostNameProvider>(out _, ("IsReady", _ => true), ("GetMainHostUrl", _ => server.Url));
            var model = Register<IGameModel>(out _, ("LocalizationLink", _ => "xml/loc.php"));
            Register<IGameModelProvider>(out _, ("IsReady", _ => true), ("GetGameModel", _ => model));
            Register<IInternalLanguageChangeResponder>(out var relabel);
            // Readying every start-up module is what starts the localization download.
            foreach (var module in Boot.Registry.AskAll<IMustReadyOnApplicationStart>()) module.ReadyUp();

            var play = Label("Play", out var setPlay);
            // The key "menu.start" is resolved against the file's menu element and the s element
            // whose id is "start".
            var fromFile = SceneBuilder.Add<LocalizedStringSetter>("PlaySetter", ("localizationKey", "menu.start"), ("onLocalizedString", setPlay));
            RunUntil(() => Ask<IRawLocalizationDataProvider>().IsReady);
            // Runs only once the raw data reports ready, because the setter depends on the
            // downloaded file.
            fromFile.RunOrThrow();
            Assert.Equal("Play", play.text);
            Assert.Equal(new[] { "GET /xml/loc.php" }, server.Requests.Select(r => r.ToString()));

            var yes = Label("Yes", out var setYes);
            // Built-in strings do not come from the server. "Yes" resolves with no further
            // request.
            var builtIn = SceneBuilder.Add<InternalLocalizedStringSetter>("YesSetter", ("mainConvergence", Boot.Registry), ("localizationKey", "Yes"), ("onLocalizedString", setYes));
            builtIn.Run();
            Assert.Equal("Yes", yes.text);
            // Switching to Russian notifies the language-change responder. The next Run then reads
            // the Russian built-in text.
            SceneBuilder.Add<InternalLocalizationServiceConnector>("Russian", ("convergence", Boot.Registry), ("setLanguageTo", Languages.Ru)).SetLanguage();
            Assert.Equal(new[] { "RespondToInternalLanguageChange" }, relabel.Calls);
            builtIn.Run();
            Assert.Equal("Да", yes.text);
        }

        [Fact]
        public void SettingsPersistThroughPlayerPrefsAndDeleteAllRestoresTheDefaults()
        {
            var settings = Ask<ISettings>();
            var heard = new List<bool>();
            // The handler receives the new Music value on each change, including the change made
            // by DeleteAll later.
            settings.AddSettingChangeHandler(BoolSettings.Music, heard.Add);
            settings.SetSetting(BoolSettings.Music, true);
            settings.SetSetting(BoolSettings.VSync, false);
            settings.SetSetting(FloatSettings.MapScale, 1.5f);
            settings.SetSetting(IntSettings.Language, 2);
            // Values are stored one per line as the key, a tab and the value. True is written as
            // 1.
            Assert.Contains("Settings.Music\t1", System.IO.File.ReadAllLines(PlayerPrefs.FilePath));

            EngineLoop.Reset();
            PlayerPrefs.FilePath = PlayerPrefs.FilePath;
            // The engine is reset and the services are loaded anew, so the assertions below read
            // only what was saved to the PlayerPrefs file.
            LoadServices();
            settings = Ask<ISettings>();
            Assert.True(settings.GetSetting(BoolSettings.Music));
            Assert.False(settings.GetSetting(BoolSettings.VSync));
            Assert.Equal(1.5f, settings.GetSetting(FloatSettings.MapScale));
            Assert.Equal(2, settings.GetSetting(IntSettings.Language));

            // The handler is added again, because the handler on the old instance was lost with
            // the reset.
            settings.AddSettingChangeHandler(BoolSettings.Music, heard.Add);
            settings.DeleteAll();
            Assert.True(settings.GetSetting(BoolSettings.VSync));
            // True comes from the first SetSetting and false from DeleteAll, which restores
            // Music's default. VSync's default is true.
            Assert.Equal(new[] { true, false }, heard);
        }

        [Fact]
        public void QuitSendsTheLogoutFirstBehindThePreloader()
        {
            using var server = new LocalServer(request => "");
            // The fake is registered under the Common.Abstractions interface, which is where the
            // quit path looks up the host.
            Register<Prividex.Code.Common.Abstractions.IMainHostNameProvider>(out _, ("IsReady", _ => true), ("GetMainHostUrl", _ => server.Url));
            Application.Quit();
            // Quit is deferred. The blocker shows first, and the application quits only after the
            // logout request.
            Assert.False(Application.IsQuitting);
            Assert.True(EngineLoop.FindPath("UiBlocker/blockerCanvasGroup").activeSelf);
            RunUntil(() => Application.IsQuitting);
            Assert.Equal(new[] { "GET /logout.php" }, server.Requests.Select(r => r.ToString()));
        }

        [Fact]
        public void RestartIsSoftWithoutCtrl()
        {
            Register<ISoftRestartInstructionResponder>(out var soft);
            Register<IRestartImminentResponder>(out var hard);
            // No Ctrl key is held, so only the soft-restart responder is told.
            Ask<IRestart>().Restart();
            Assert.Equal(new[] { "RespondToSoftRestartInstruction" }, soft.Calls);
            Assert.Empty(hard.Calls);
        }

        [Fact]
        public void InactivityLogsOutAfterItsTimeAwayUnlessFocusComesBack()
        {
            Register<ILogoutPerformer>(out var logout);
            var inactivity = Ask<ILogInResponder>();
            // The same instance is also reachable through the locations registry.
            Assert.Same(inactivity, Boot.LocationsRegistry.Ask<ILogInResponder>());
            SceneBuilder.Set(inactivity, "inactivityTimeInSeconds", 1);
            inactivity.RespondAfterLogIn();
            // Losing focus and getting it back at once cancels the countdown. A wait that outlasts
            // the one-second limit by half a second leaves the logout fake untouched.
            Application.isFocused = false;
            Application.isFocused = true;
            var end = System.DateTime.UtcNow.AddSeconds(1.5);
            RunUntil(() => System.DateTime.UtcNow > end);
            Assert.Empty(logout.Calls);

            Application.isFocused = false;
            // Focus now stays lost, so the one-second timeout ends in a logout by inactivity.
            RunUntil(() => logout.Calls.Count > 0, 3);
            Assert.Equal(new[] { "LogoutByInactivity" }, logout.Calls);
        }
    }
}
