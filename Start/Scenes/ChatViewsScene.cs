using System.Collections.Generic;
using System.Linq;
using com.rensavik.Unity.Convergence;
using TMPro;
using Prividex.Code.Common.UI.MyUnityUI;
using UnityEngine;
using UnityEngine.UI;
using Button = UnityEngine.UI.Button;
using VelroLix;
using VelroLix.Chat;
using VelroLix.Values.Simple;
using VelroLix.Values.Simple.Prividex;
using ZenbeRix.Common.Smiles.Scripts;

namespace Start.Scenes
{
    /// <summary>
    /// The chat panel's views (007), as its desktop prefab holds them: the chat (input line, smiles window, a tab and a
    /// message list per channel, the channel settings window), the players lists with their tabs, the context menu
    /// and the links processor; the windows' juggler raises the settings window and the menu.
    /// </summary>
    internal static class ChatViewsScene
    {
        private static readonly ChatChannel[] Channels =
            { ChatChannel.Common, ChatChannel.Trade, ChatChannel.Clan, ChatChannel.Private, ChatChannel.Race, ChatChannel.System, ChatChannel.Logs };

        /// <summary>The players lists in ListOfPlayerTab's order (the list a tab opens is its index).</summary>
        private static readonly string[] Lists = { "Users", "Advisors", "Moderators", "Dealers", "Clan", "Friends", "Ignore" };

        public static void Build(Transform panel, ChatModel model, ChatScene.Values values, Convergence registry)
        {
            (string, object) Converged = ("convergenceScriptableObject", registry);
            var juggler = View<WindowsJuggler>("WindowsJuggler", panel);

            // The context menu (desktop) with its item template, and the links processor that opens it for a nick.
            var item = View<ChatContextMenuItem>("MenuItem", panel);
            item.gameObject.SetActive(false);
            var menu = View<ChatContextMenu>("ContextMenu", panel, ("_menuItemPrefab", item.gameObject), ("_pool", values.Pool),
                ("_actionsEmitter", values.MenuActions), ("_convergence", values.Convergence), ("_chatActsValue", values.ChatActs),
                ("_heroId", values.HeroId), ("_commonUsers", values.CommonUsers), ("_friendsUsers", values.FriendsUsers),
                ("_blockedUsers", values.BlackListUsers), ("_isOpenedValue", SceneBuilder.Asset<BoolValue>()));
            Rect(SceneBuilder.Get<RectTransform>(menu, "_viewRectTransform").gameObject);
            var menuWindow = Focusable(menu, SceneBuilder.Get<RectTransform>(menu, "_viewRectTransform"));
            // The touch form of the menu, which the lists and links keep beside the desktop one (unused off touch devices).
            var touchMenu = View<ChatContextMenuForPlayers>("TouchContextMenu", panel);
            touchMenu.gameObject.SetActive(false);

            // The chat: a tab and a message list per channel, the input line and its buttons, the smiles window.
            var chat = View<ChatPresenter>("Chat", panel, ("_model", model), ("_chatChannel", values.CurrentChannel),
                ("_chatChannelValue", values.CurrentChannel), ("_convergence", values.Convergence),
                ("_settingsEditingSession", values.SettingsSession), ("_chatIsMinimized", values.ChatIsMinimized),
                ("_settingsBundleValue", values.SettingsBundle), ("_chatChannelsSettingsKeyValue", values.SettingsKey),
                ("_smilesWindow", SmilesWindow(registry)), ("_httpServer", values.HttpServer), ("_httpHost", values.HttpHost), ("_pool", values.Pool));
            foreach (var channel in Channels)
            {
                SceneBuilder.Set(chat, $"_canWriteIn{channel}", values.CanWrite(channel));
                SceneBuilder.Set(chat, $"_{channel.ToString().ToLower()}Timer", values.Timer(channel));
                SceneBuilder.Set(chat, $"_{channel.ToString().ToLower()}ChannelSetting", values.Settings(channel));
            }
            SceneBuilder.Get<SmilesSelectionWindowCompound>(chat, "_smilesWindow").transform.SetParent(chat.transform, false);
            var input = SceneBuilder.Get<TMP_InputField>(chat, "_inputField");
            input.textComponent = Text("text", input.transform);
            var inputController = View<ChatInputFieldController>("InputController", chat.transform, Converged, ("registerInConvergence", true),
                ("_inputField", input), ("_contextMenuActions", values.MenuActions), ("_chatChannelWanted", values.ChannelWanted),
                ("_currentChatChannel", values.CurrentChannel), ("_chatMessageLinkOnMouseClick", values.LinkClick),
                ("_chatMessageNames", SceneBuilder.Asset<StringReactiveStatelessValue>()));
            foreach (var channel in Channels) SceneBuilder.Set(inputController, $"_canWriteIn{channel}", values.CanWrite(channel));

            var message = View<ChatMessageView>("Message", chat.transform, Converged, ("_clans", values.Clans), ("_humanRanks", values.HumanRanks),
                ("_gnomeRanks", values.GnomeRanks), ("_mainText", Text("_mainText", null)));
            SceneBuilder.Get<TextMeshProUGUI>(message, "_mainText").transform.SetParent(message.transform, false);
            foreach (var color in new[] { "_defaultColor", "_commonMessagesColor", "_tradeMessagesColor", "_clanMessagesColor",
                         "_privateMessagesColor", "_raceMessagesColor", "_systemMessagesColor", "_adminMessagesColor" })
                SceneBuilder.Set(message, color, SceneBuilder.Asset<ColorValue>(("_defaultState", Color.white)));
            message.gameObject.SetActive(false);

            var tabs = new List<ChatTab>();
            var views = new List<GameObject>();
            var presenters = new Dictionary<ChatChannel, ChatMessagingTabButtonPresenter>();
            var layoutFlag = SceneBuilder.Asset<BoolValue>();
            var services = new List<ServiceContainer>();
            foreach (var channel in Channels)
            {
                // Every list shows the messages of all channels its settings' filter lets through; the system list
                // also those the chat itself tells (the menu's answers).
                var list = View<ChatTextPresenter>(channel + "Messages", chat.transform, ("_messagesModel",
                        channel == ChatChannel.System ? values.SystemMessages : values.Messages(ChatChannel.Logs)), ("_messagePrefab", message),
                    ("_settingsValue", values.Settings(channel)), ("_chatMessageLinkOnMouseOver", values.LinkOver),
                    ("_chatMessageLinkOnMouseClick", values.LinkClick), ("_ourChannel", channel), ("_currentChannelValue", values.CurrentChannel),
                    ("_lastMessageRead", values.LastRead(channel)), ("_lastMessageGot", values.LastGot(channel)), ("_chatIsMinimized", values.ChatIsMinimized),
                    ("_clearedMessagesTime", SceneBuilder.Asset<IntReactiveStatefulValue>()), ("_ignoredTexts", SceneBuilder.Asset<StringArrayValue>()),
                    ("_convergence", values.Convergence), ("_blackListUsers", values.BlackListUsers));
                // The pointer is over the messages (their viewport is the screen), not over the smiles.
                SceneBuilder.Get<RectTransform>(list, "_viewport").sizeDelta = new Vector2(Screen.width, Screen.height);
                SceneBuilder.Get<RectTransform>(list, "smilesRect").sizeDelta = Vector2.zero;
                views.Add(list.gameObject);
                services.Add(Service(list));

                var button = Rect(new GameObject(channel + "Tab"));
                button.transform.SetParent(chat.transform, false);
                button.AddComponent<Image>();
                var text = Text("_text", button.transform);
                var unread = Rect(new GameObject("_newMessagesImage")).AddComponent<Image>();
                unread.transform.SetParent(button.transform, false);
                var tab = ViewBuilder.Add<ChatMessagingTabButtonPresenter>(button.transform, ("_timer", values.Timer(channel)),
                    ("_lastReadMessageId", values.LastRead(channel)), ("_lastGotMessageId", values.LastGot(channel)),
                    ("_buttonsLayoutNeedUpdateFlag", layoutFlag), ("_ownTransform", button.GetComponent<RectTransform>()), ("_text", text),
                    ("_textTransform", text.GetComponent<RectTransform>()), ("_newMessagesImage", unread), ("_buttonCaption", channel.ToString()), ("_channel", channel),
                    ("_wantedChannelWanted", values.ChannelWanted), ("_channelSettings", values.Settings(channel)),
                    ("_settingsBundleValue", values.SettingsBundle), ("_chatChannelsSettingsKeyValue", values.SettingsKey),
                    ("_settingsEditingSession", values.SettingsSession), ("_convergence", values.Convergence));
                button.AddComponent<Button>().onClick.AddListener(tab.ButtonClicked);
                presenters[channel] = tab;
                tabs.Add(new ChatTab { Button = button, IsActive = channel == ChatChannel.Common, ButtonIndex = tabs.Count, Channel = channel });
            }
            var tabsController = View<TabsController>("Tabs", chat.transform, ("_tabs", tabs), ("_correspondingViews", views.ToArray()),
                ("_chatChannel", values.CurrentChannel), ("_chatChannelWanted", values.ChannelWanted), ("_buttonsLayoutNeedUpdateFlag", layoutFlag),
                ("_canWriteInClan", values.CanWrite(ChatChannel.Clan)), ("_inputFieldController", inputController));
            foreach (var channel in Channels)
            {
                SceneBuilder.Set(tabsController, $"_last{channel}MessageRead", values.LastRead(channel));
                SceneBuilder.Set(tabsController, $"_last{channel}MessageGot", values.LastGot(channel));
            }
            Rect(SceneBuilder.Get<RectTransform>(tabsController, "_view").gameObject).GetComponent<RectTransform>().sizeDelta = new Vector2(Screen.width, 20);

            // The settings button opens the current channel's settings window (none for the battle log).
            var settingsButton = Rect(new GameObject("SettingsButton"));
            settingsButton.transform.SetParent(chat.transform, false);
            settingsButton.AddComponent<Button>();
            ViewBuilder.Add<ChatSettingButtonChatSeletor>(settingsButton.transform, ("chat", values.CurrentChannel),
                ("presenters", new[] { ChatChannel.Common, ChatChannel.Clan, ChatChannel.Trade, ChatChannel.Private, ChatChannel.Race, ChatChannel.System }
                    .Select(c => presenters[c]).ToList()));
            var toggles = Enumerable.Range(0, 6).Select(i =>
            {
                var toggle = Rect(new GameObject("Toggle" + i)).AddComponent<Toggle>();
                Text("label", toggle.transform);
                return toggle;
            }).ToArray();
            var settings = View<ChatChannelSettingsPresenter>("ChannelSettings", panel, Converged, ("_model", values.SettingsSession),
                ("_channelToggles", toggles), ("_chatIsMinimized", values.ChatIsMinimized), ("_windowsJuggler", juggler));
            // The channels' toggles beside the window's view (each session shows those it edits, their labels found while shown).
            foreach (var toggle in toggles)
            {
                toggle.transform.SetParent(settings.transform, false);
                toggle.gameObject.SetActive(false);
            }
            SceneBuilder.Set(SceneBuilder.Get<IntegerWheel>(settings, "_fontSizeWheel"), "_value", new UniRx.IntReactiveProperty(ChatChannelSettings.DefaultFontSize));
            SceneBuilder.Get<GameObject>(settings, "_view").SetActive(false);
            var settingsWindow = ViewBuilder.Add<FocusableWindowBehaviour>(settings, ("_windowTransform", settings.GetComponent<RectTransform>()),
                ("_view", SceneBuilder.Get<GameObject>(settings, "_view")));
            SceneBuilder.Set(juggler, "_windows", new List<FocusableWindowInterfaceContainer> { Container(settingsWindow), Container(menuWindow) });

            // The players lists: a tab per list (a long press then a drag reorders them), each list's rows pooled
            // from a row template whose name opens the context menu.
            var scrollRect = Rect(new GameObject("_scrollRect")).AddComponent<MyScrollRect>();
            var players = View<ListsOfPlayersFullView>("Players", panel, ("_scrollRect", scrollRect), ("_listOfPlayersIsMinimizedValue", values.ListOfPlayersIsMinimized),
                ("_listOfPlayersCaptionValue", SceneBuilder.Asset<StringReactiveStatefulValue>()));
            var scroll = SceneBuilder.Get<MyScrollRect>(players, "_scrollRect");
            scrollRect.transform.SetParent(players.transform, false);
            // The tabs' column fills the list's height (nothing to scroll), its origin at the top, each tab 20 high.
            players.GetComponent<RectTransform>().sizeDelta = new Vector2(200, 20 * Lists.Length);
            var tabsContent = Rect(new GameObject("Tabs"));
            tabsContent.transform.SetParent(players.transform, false);
            var column = tabsContent.GetComponent<RectTransform>();
            (column.anchorMin, column.anchorMax, column.pivot, column.sizeDelta) = (Vector2.zero, Vector2.one, new Vector2(0.5f, 1), Vector2.zero);
            var heroRace = SceneBuilder.Asset<ActorRaceReactiveStatefulValue>();
            var infoClicks = SceneBuilder.Asset<IntReactiveStatelessValue>();
            var lists = new List<ListOfPlayersBase>();
            var backgrounds = new List<Image>();
            for (var i = 0; i < Lists.Length; i++)
            {
                var row = View<ListOfPlayersRow>("Row", players.transform, Converged, ("_heroNick", values.HeroNick), ("_heroRace", heroRace),
                    ("_infoButtonsClicks", infoClicks));
                Rect(SceneBuilder.Get<Component>(row, "_name").gameObject).AddComponent<Button>();
                row.gameObject.SetActive(false);
                var list = View<ListOfPlayersBase>(Lists[i], players.transform, ("ListCaption", Lists[i]), ("_users", values.Users((ListOfPlayerTab)i)),
                    ("_pool", values.Pool), ("_rowPrefab", row.gameObject), ("_contextMenuDesktop", menu), ("_contextMenuMobile", touchMenu), ("_windowsJuggler", juggler));
                row.transform.SetParent(list.transform, false);
                SceneBuilder.Get<Component>(row, "_name").gameObject.AddComponent<RowMenuButton>();
                list.gameObject.SetActive(i == 0);
                lists.Add(list);

                var tab = Rect(new GameObject(Lists[i] + "Tab"));
                tab.transform.SetParent(tabsContent.transform, false);
                tab.GetComponent<RectTransform>().sizeDelta = new Vector2(100, 20);
                tab.AddComponent<CanvasGroup>();
                backgrounds.Add(tab.AddComponent<Image>());
                var real = tab.AddComponent<ListsOfPlayersTabRealButton>();
                var presenter = ViewBuilder.Add<ListsOfPlayersTabButtonPresenter>(tab.transform, Converged, ("Channel", (ListOfPlayerTab)i),
                    ("_controller", players), ("_ownTransform", tab.GetComponent<RectTransform>()), ("_button", real),
                    ("_scrollRect", scroll), ("_scrollContent", tabsContent.GetComponent<RectTransform>()));
                tab.AddComponent<Button>().onClick.AddListener(presenter.ButtonClicked);
            }
            SceneBuilder.Set(players, "_viewsGos", lists.Select(l => l.gameObject).ToArray());
            SceneBuilder.Set(players, "_views", lists.ToArray());
            SceneBuilder.Set(players, "_buttonsBackgrounds", backgrounds.ToArray());
            services.Add(Service(players));

            // The links processor: a nick opens the context menu, the other links do their jobs.
            View<ChatLinksProcessor>("ChatLinksProcessor", panel, Converged, ("_windowsJuggler", juggler), ("_chatMessageLinkOnMouseOver", values.LinkOver),
                ("_chatMessageLinkOnMouseClick", values.LinkClick), ("_objectsViewsCursorManager", values.CursorManager),
                ("_contextMenuDesktop", menu), ("_contextMenuMobile", touchMenu), ("_contextMenuWindow", Container(menuWindow)),
                ("_chatUsersList", new[] { values.CommonUsers, values.FriendsUsers, values.ClanUsers }), ("_httpHost", values.HttpHost),
                ("_httpServer", values.HttpServer));

            // Last, so the presenter has published the channels' settings before the lists read them.
            SceneBuilder.Add<ServicesStarter>("Services", panel, ("_services", services));
        }

        /// <summary>A view with a RectTransform, its unset fields bound to children.</summary>
        private static T View<T>(string name, Transform parent, params (string, object)[] fields) where T : Component
        {
            var view = ViewBuilder.Build<T>(name, parent, fields);
            view.gameObject.AddComponent<RectTransform>();
            return view;
        }

        private static GameObject Rect(GameObject go)
        {
            go.AddComponent<RectTransform>();
            return go;
        }

        private static TextMeshProUGUI Text(string name, Transform parent)
        {
            var text = Rect(new GameObject(name)).AddComponent<TextMeshProUGUI>();
            text.transform.SetParent(parent, false);
            return text;
        }

        /// <summary>The smiles window, its items cloned from the smile prefab the ZenbeRix scene made.</summary>
        private static SmilesSelectionWindowCompound SmilesWindow(Convergence registry)
        {
            var window = ViewBuilder.Build<SmilesSelectionWindowCompound>("SmilesWindow", null, ("convergenceScriptableObject", registry),
                ("smileItem", ZenbeRixScene.Smile.gameObject));
            window.gameObject.AddComponent<RectTransform>();
            // All smiles may be off (the picker turns them all off after each pick): no smile is picked until the player picks one.
            SceneBuilder.Get<GameObject>(window, "smileContent").AddComponent<ToggleGroup>().allowSwitchOff = true;
            window.gameObject.SetActive(false);
            return window;
        }

        private static FocusableWindowBehaviour Focusable(Component window, RectTransform rect)
            => ViewBuilder.Add<FocusableWindowBehaviour>(window, ("_windowTransform", rect), ("_view", rect.gameObject));

        private static FocusableWindowInterfaceContainer Container(FocusableWindowBehaviour window)
        {
            var container = new FocusableWindowInterfaceContainer();
            SceneBuilder.Set(container, "_object", window);
            return container;
        }

        private static ServiceContainer Service(Object service)
        {
            var container = new ServiceContainer();
            SceneBuilder.Set(container, "_object", service);
            return container;
        }
    }

    /// <summary>
    /// The services' initializer the chat panel's prefab holds (008's ServiceContainer list): it starts each service
    /// (the message lists, the players lists) once the panel has started, and stops them with it.
    /// </summary>
    internal class ServicesStarter : MonoBehaviour
    {
        [SerializeField] private List<ServiceContainer> _services;

        private void Start() => _services.ForEach(service => service.Interface.Initialize());

        private void OnDestroy() => _services.ForEach(service => service.Interface.Deinitialize());
    }

    /// <summary>A players list row's name: a click opens the list's context menu for the row's player (the prefab's click event with the row as its argument).</summary>
    internal class RowMenuButton : MonoBehaviour
    {
        private void Awake() => GetComponent<Button>().onClick.AddListener(() =>
            GetComponentInParent<ListOfPlayersBase>().ShowContextMenu(GetComponentInParent<ListOfPlayersRow>()));
    }
}
