using System.Collections.Generic;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Modules.OpenUrlWorkaround;
using Prividex.Code.Modules.UI.Frame;
using Prividex.Code.Modules.UI.Frame.BottomRightButtonsPanel;
using Prividex.Code.Modules.UI.Frame.LocationNameplate;
using Prividex.Code.Modules.UI.Frame.PlayerNameplate;
using Prividex.Code.Modules.UI.Frame.TopRightPanel;
using Prividex.Code.Modules.UI.LocationLoadHint;
using Prividex.Code.Modules.UI.SimpleHint;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using VelroLix.Values.Simple;

namespace Start.Scenes
{
    /// <summary>
    /// The HUD, in the "Game" scene: the top frame with its buttons, the player's nameplate, the top right panel (exit, sound), the bottom
    /// right buttons (full screen, links), the location nameplate and the location load hint, with the frame's
    /// paths (the forum and the info portal set to the game server stand-in). Each panel shows itself by game state.
    /// </summary>
    internal static class HudScene
    {
        /// <summary>The value asset the map's nameplate (153) publishes the current location's title to; the location nameplate shows it.</summary>
        public static StringReactiveStatefulValue LocationName { get; private set; }

        public static void Build()
        {
            var registry = Boot.Registry;
            (string, object)[] converged = { ("convergenceScriptableObject", registry), ("registerInConvergence", true) };
            SceneBuilder.Add<FramePathsProvider>("FramePathsProvider", converged[0], converged[1],
                ("forumsUrl", Boot.ServerUrl + "forum/"), ("infoPortalUrl", Boot.ServerUrl + "news/allnews/"));
            var hud = new GameObject("HUD").transform;

            // The frame: the buttons shown by game state, mail and markers, exit (the in-game cross) and refresh.
            var buttons = new List<GameObject>();
            var frame = ViewBuilder.Build<FrameBindings>("Frame", hud, ("buttonsPanelRootElements", buttons));
            buttons.AddRange(new[] { frame.ShopButton.gameObject, frame.AuctionButton.gameObject, frame.SmithyButton.gameObject,
                frame.ClansButton.gameObject, frame.PlayerInfoButton.gameObject, frame.SlotsAndDailyBonusesButton.gameObject });
            frame.FullScreenButton.gameObject.AddComponent<EventTrigger>();
            ViewBuilder.Child<Button>(frame.ExitButtonRoot.transform, "exitButton").onClick
                .AddListener(() => registry.Ask<ILogoutPerformer>().LogoutByInGameCrossButton());
            var controller = AddTo<FrameController>(frame, converged);
            // The mail button, read or unread, opens the letters.
            foreach (var mail in new[] { frame.MailButtonReadState, frame.MailButtonUnreadState })
                mail.AddComponent<Button>().onClick.AddListener(() => registry.Ask<ZenbeRix.Mail.Scripts.MailLettersListStarter>().Show(true));
            ViewBuilder.Child<Button>(frame.transform.Find("refreshButtonRoot"), "refreshButton").onClick.AddListener(controller.HandleRefreshButtonTrigger);
            ViewBuilder.Build<GoFlash>("GoFlash", frame.transform);

            // The player's nameplate: its root shown by game state, the rank picture in its panel, the hints (clan, rank,
            // health, experience, valor) on the pictures and bars, the bars' hints formatted with the numbers.
            var plate = ViewBuilder.Build<PlayerNameplateBindings>("PlayerNameplate", hud);
            foreach (var element in new Component[] { plate.AvatarImage, plate.FrameImage, plate.ClanImage, plate.Nickname, plate.Level,
                         plate.HealthBar, plate.ExperienceBar, plate.ValorBar, plate.RankPanelRoot.transform })
                element.transform.SetParent(plate.NameplateRoot.transform, false);
            plate.RankImage.transform.SetParent(plate.RankPanelRoot.transform, false);
            foreach (var (hinter, on, text) in new (string, Component, string)[] { ("clanHinter", plate.ClanImage, null), ("rankHinter", plate.RankImage, null),
                         ("healthHinter", plate.HealthBar, "%current% / %total%"), ("expirienceHinter", plate.ExperienceBar, "%current% / %total%"),
                         ("valorHinter", plate.ValorBar, "%current% / %total%") })
            {
                Object.DestroyImmediate(plate.transform.Find(hinter).gameObject);
                SceneBuilder.Set(plate, hinter, AddTo<SimpleHintInvoker>(on, ("richText", text)).gameObject);
            }
            AddTo<PlayerNameplateView>(plate, converged[0], ("bindings", plate));
            AddTo<PlayerNameplateController>(plate, converged[0]);

            var topRight = ViewBuilder.Build<TopRightPanelBindings>("TopRightPanel", hud);
            foreach (var element in new[] { topRight.ExitButton.gameObject, topRight.ExitButtonAbsenceSpacer, topRight.AllSoundsCheckbox.gameObject })
                element.transform.SetParent(topRight.PanelRoot.transform, false);
            AddTo<TopRightPanelView>(topRight);
            AddTo<TopRightPanelController>(topRight, converged);

            var bottomRight = ViewBuilder.Build<BottomRightButtonsPanelBindings>("BottomRightButtonsPanel", hud);
            bottomRight.FullScreenButton.gameObject.AddComponent<EventTrigger>();
            foreach (var link in new[] { bottomRight.ForumsButton, bottomRight.MapButton, bottomRight.BugReportButton, bottomRight.InfoPortalButton })
                link.gameObject.AddComponent<OpenUrlButtonWorkaround>();
            AddTo<BottomRightButtonsPanelView>(bottomRight);
            AddTo<BottomRightButtonsPanelController>(bottomRight, converged);
            // Its controller's Start reads the map and bug report paths, under the main host the sign-in gives: shown once signed in.
            bottomRight.gameObject.SetActive(false);
            registry.Ask<IAuthentication>().OnAuthenticated += () => bottomRight.gameObject.SetActive(true);

            LocationName = SceneBuilder.Asset<StringReactiveStatefulValue>();
            AddTo<LocationNameplateView>(ViewBuilder.Build<LocationNameplateBindings>("LocationNameplate", hud), ("nameReactiveValue", LocationName));

            // Hidden until the locations show it while one loads.
            var hint = ViewBuilder.Build<LocationLoadHint>("LocationLoadHint", hud, converged[0], ("fadeTime", 0.3f));
            var root = hint.transform.Find("root");
            hint.transform.Find("textField").SetParent(root, false);
            root.gameObject.SetActive(false);
        }

        /// <summary>Adds a component beside a built view, its fields set before it wakes, as the scene file sets them.</summary>
        private static T AddTo<T>(Component view, params (string field, object value)[] fields) where T : Component
        {
            view.gameObject.SetActive(false);
            var component = view.gameObject.AddComponent<T>();
            foreach (var (field, value) in fields) SceneBuilder.Set(component, field, value);
            view.gameObject.SetActive(true);
            return component;
        }
    }
}
