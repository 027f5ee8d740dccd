/*
 * Boots the game with fakes from Fake<T> in place of the services a helper needs, then checks
 * frame rate and vsync control, full screen, the seasonal snow effect, prototype loading,
 * time-span text and the designer logic branchers. Fakes made with Ready answer IsReady and raise
 * OnReady, so BootGame's all-ready wait can finish; fakes made with Of answer defaults for every
 * member not named. Tests make changes by editing variables the fakes read or by invoking
 * callbacks they captured, then run frames so the components react. Dispose puts back a 1280x720
 * window because a test changes the screen resolution.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Xml.Linq;
using Prividex.Code.Abstractions.XmlLoader;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.GameModel;
using Prividex.Code.Common.Interfaces.GameState;
using Prividex.Code.Common.Interfaces.PlayerData;
using Prividex.Code.Common.Interfaces.Settings;
using Prividex.Code.Common.Interfaces.UI;
using Prividex.Code.Modules.DesignerModules.DesignerLogicBranchers;
using Prividex.Code.Modules.FrameRate.Abstractions;
using Prividex.Code.Modules.FullScreenController.Abstractions;
using Prividex.Code.Modules.Prototypes;
using Prividex.Code.Modules.Prototypes.Abstractions;
using Prividex.Code.Modules.SeasonalEffects;
using Start;
using UnityEngine;
using UnityEngine.Events;
using Xunit;
using TimespanToHumanReadable = Prividex.Code.Modules.TimespanToHumanReadable.TimespanToHumanReadable;

namespace Game.Tests.Helpers
{
    public class ServicesTests : GameTest
    {
        public override void Dispose()
        {
            base.Dispose();
            Screen.SetResolution(1280, 720, FullScreenMode.Windowed);
        }

        [Fact]
        public void FrameRateAndVSyncAreKeptUnlessOverridden()
        {
            var frameRate = BootGame().Ask<IFrameRateController>();
            Application.targetFrameRate = 30;
            QualitySettings.vSyncCount = 1;
            Frames(1);
            // Values set from outside are put back to 60 and 0 by the next frame.
            Assert.Equal((60, 0), (Application.targetFrameRate, QualitySettings.vSyncCount));
            frameRate.OverrideTargetFrameRate(1);
            frameRate.OverrideVSyncCount(2);
            Frames(2);
            Assert.Equal((1, 2), (Application.targetFrameRate, QualitySettings.vSyncCount));
            frameRate.CancelTargetFrameRateOverride();
            Frames(1);
            // Cancelling only the frame-rate override brings back 60, while the vsync override of
            // 2 stays.
            Assert.Equal((60, 2), (Application.targetFrameRate, QualitySettings.vSyncCount));
        }

        [Fact]
        public void FullScreenTakesTheLargestResolutionAndLeavingItRestoresTheWindow()
        {
            Screen.SetResolution(1920, 1080, FullScreenMode.Windowed);
            var fullScreen = BootGame().Ask<IFullScreenController>();
            // The resolution at boot is 1920x1080 and is then shrunk to 800x600, so the toggles
            // show that full screen uses the larger one and that leaving it returns to 800x600.
            Screen.SetResolution(800, 600, FullScreenMode.Windowed);
            Frames(1);
            fullScreen.ToggleFullScreen();
            Frames(1);
            Assert.Equal((1920, 1080, FullScreenMode.FullScreenWindow), (Screen.width, Screen.height, Screen.fullScreenMode));
            fullScreen.ToggleFullScreen();
            Frames(1);
            Assert.Equal((800, 600, FullScreenMode.Windowed), (Screen.width, Screen.height, Screen.fullScreenMode));
        }

        [Fact]
        public void SeasonalEffectShowsWhileTheSettingIsOnAndTheSeasonMatches()
        {
            var settingOn = true;
            var season = "winter";
            Action<bool> onSettingChange = null;
            // GetSetting answers settingOn; the handler passed as the second argument of
            // AddSettingChangeHandler is kept, so the test can fire setting changes.
            var settings = Fake<ISettings>.Ready(("GetSetting", _ => settingOn), ("AddSettingChangeHandler", a => onSettingChange = (Action<bool>)a[1]));
            // The model answers the Season property through its name, read from the local season
            // variable.
            var model = Fake<IGameModel>.Of(("Season", _ => season));
            var registry = BootGame(settings, Fake<IGameModelProvider>.Ready(("GetGameModel", _ => model)));
            var flakes = new GameObject("Flakes");
            SceneBuilder.Add<Snow>("Snow", ("visualRoot", flakes), ("particleSystem", new GameObject("Particles").AddComponent<ParticleSystem>()),
                ("referenceScreenSize", new Vector2Int(1280, 720)), ("season", "winter"));
            // A periodicity of 1e10 minutes keeps any timed recheck out of the test's few frames,
            // so the updates come from the setting changes and the state change.
            SceneBuilder.Add<SeasonalEffectsController>("SeasonalEffects", ("periodicityMinutes", 1e10f));
            Frames(1);
            // The flakes stay hidden after the first frame even with the setting on and the season
            // matching; they appear only once the change handler fires.
            Assert.False(flakes.activeSelf);
            onSettingChange(true);
            Frames(1);
            Assert.True(flakes.activeSelf);
            settingOn = false;
            onSettingChange(false);
            Frames(1);
            Assert.False(flakes.activeSelf);

            settingOn = true;
            season = "summer";
            // The summer season is noticed when the game state changes, so every registered
            // responder is told of a change from Location to Battle.
            foreach (var responder in registry.AskAll<IGameStateChangeResponder>()) responder.RespondToGameStateChange(GameStates.Location, GameStates.Battle);
            Frames(2);
            Assert.False(flakes.activeSelf);
        }

        [Fact]
        public void PrototypesAreLoadedFromTheMainHostBeforeAllReady()
        {
            string asked = null;
            var xml = Fake<IXmlLoader>.Of(("FetchAsync", a =>
            {
                asked = (string)a[0];
                // Answered on the next frame, as a server answers: by then the Preloader scene is gone.
                var context = System.Threading.SynchronizationContext.Current;
                // Posting twice puts the answer behind one more turn of the synchronization
                // context than a single post would. Returning null leaves FetchAsync with no
                // result of its own.
                context.Post(_ => context.Post(__ =>
                    ((Action<XDocument>)a[1])(XDocument.Parse("<root><locobot id=\"7\"><title>Rat</title></locobot></root>")), null), null);
                return null;
            }));
            var host = Fake<IMainHostNameProvider>.Ready(("GetMainHostUrl", _ => "http://127.0.0.1:1/"));
            var registry = BootGame(() => SceneBuilder.Add<PrototypesDataProvider>("Prototypes", ("convergence", Boot.Registry)),
                xml, host, Fake<IGlobalPreloader>.Of(out var preloader));
            var prototypes = registry.Ask<IPrototypesDataProvider>();
            Assert.True(prototypes.IsReady);
            // The fetched address is the main host URL followed by xml/locobotxml.php?unity.
            Assert.Equal("http://127.0.0.1:1/xml/locobotxml.php?unity", asked);
            var rat = Assert.Single(prototypes.GetLocobotsActorsPrototypesDatas());
            Assert.Equal((7, "Rat"), (rat.TypeId, rat.Title));
            // The preloader sees LoadBegin and then LoadEnd around the fetch, and no other call.
            Assert.Equal(new[] { "LoadBegin", "LoadEnd" }, preloader.Calls);
        }

        [Fact]
        public void TimeSpanTextUsesTheLocalizedEndingsAndRussianWordForms()
        {
            // The localization fake strips the timeEndings. prefix, so each ending is shown as its
            // key without the prefix.
            var localization = Fake<IRawLocalizationDataProvider>.Ready(("GetLocalizedString", a => ((string)a[0]).Replace("timeEndings.", "")));
            var registry = BootGame(localization);
            var text = SceneBuilder.Add<TimespanToHumanReadable>("TimeText", ("convergenceScriptableObject", registry));
            Frames(1);
            // The abbreviated form lists every unit from days down, zeros included; a zero span is
            // just 0s.
            Assert.Equal("1d 0h 0m 5s", text.ToRussian(new TimeSpan(1, 0, 0, 5)));
            Assert.Equal("0s", text.ToRussian(0));
            // 22 * 60 + 1 is 1321 seconds. Russian word forms follow the number: 22 takes минуты,
            // 1 takes секунда, and 11, 0 and 5 take the genitive plural (часов, минут, секунд).
            Assert.Equal("22 минуты 1 секунда", text.ToRussianNoAbbreviations(22 * 60 + 1));
            Assert.Equal("11 часов 0 минут 5 секунд", text.ToRussianNoAbbreviations(new TimeSpan(11, 0, 5)));
        }

        /// <summary>
        /// A UnityEvent that appends the entry to the log.
        /// </summary>
        private static UnityEvent Logged(List<string> log, string entry)
        {
            var evt = new UnityEvent();
            evt.AddListener(() => log.Add(entry));
            return evt;
        }

        /// <summary>A brancher's list of its private entry type, as the inspector fills it.</summary>
        private static IList Entries(Type brancher, string entryType, params (string field, object value)[][] entries)
        {
            // Finds the private nested entry type and builds a List<> of exactly that type, so the
            // brancher's field accepts it. Passing true to Activator allows a non-public
            // constructor, and each entry's fields are then set by name.
            var type = brancher.GetNestedType(entryType, BindingFlags.NonPublic);
            var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(type));
            foreach (var fields in entries)
            {
                var entry = Activator.CreateInstance(type, true);
                foreach (var (field, value) in fields) SceneBuilder.Set(entry, field, value);
                list.Add(entry);
            }
            return list;
        }

        [Fact]
        public void DesignerBranchersRunTheBranchThatMatches()
        {
            var log = new List<string>();
            var populated = false;
            // IsPopulated reads the local flag, so the admin brancher can be held back until the
            // test flips it.
            var player = Fake<IPlayerModel>.Of(("IsPopulated", _ => populated), ("Level", _ => 30));
            BootGame(Fake<ICurrentPlayerModelProvider>.Of(("GetPlayerModel", _ => player)), Fake<IGlobalPreloader>.Of());
            // On LinuxPlayer the first pair matches and logs linux, while the Android pair takes
            // its else action.
            Application.platform = RuntimePlatform.LinuxPlayer;
            SceneBuilder.Add<DesignerApplicationPlatformLogicBrancher>("Platform", ("onNoneMatched", Logged(log, "none")),
                ("platformsAndActions", Entries(typeof(DesignerApplicationPlatformLogicBrancher), "PlatformActionPair",
                    new (string, object)[] { ("Platforms", new List<RuntimePlatform> { RuntimePlatform.LinuxPlayer }), ("Action", Logged(log, "linux")), ("ElseAction", Logged(log, "not linux")) },
                    new (string, object)[] { ("Platforms", new List<RuntimePlatform> { RuntimePlatform.Android }), ("Action", Logged(log, "android")), ("ElseAction", Logged(log, "not android")) })));
            // The pair's action runs only on a touch platform; logging mouse shows the platform is
            // not counted as one.
            SceneBuilder.Add<DesignerIsTouchPlatformLogicBrancher>("Touch", ("performOnStart", true),
                ("actions", Entries(typeof(DesignerIsTouchPlatformLogicBrancher), "BoolActionPair",
                    new (string, object)[] { ("IsTouchPlatform", true), ("Action", Logged(log, "touch")), ("ElseAction", Logged(log, "mouse")) })));
            SceneBuilder.Add<DesignerCurrentPlayerIsAdminLogicBrancher>("Admin",
                ("isAdminActions", new List<UnityEvent> { Logged(log, "admin") }), ("isNotAdminActions", new List<UnityEvent> { Logged(log, "player") }));
            Frames(2);
            // A pair matched, so onNoneMatched does not log, and the admin brancher logs nothing
            // while the player model is not populated.
            Assert.Equal(new[] { "linux", "not android", "mouse" }, log);
            populated = true;
            Frames(1);
            // Once the model is populated, the admin brancher logs admin within one frame.
            Assert.Equal("admin", log[^1]);
        }
    }
}
