using System.Collections.Generic;
using Prividex.Code.Common.Xml;
using Prividex.Code.Modules.ChatCommands;
using Prividex.Code.Modules.HotSwap;
using UniRx;
using UnityEngine;
using VelroLix;
using VelroLix.Values.Simple;
using VelroLix.Values.Simple.Prividex;
using VelroLix.BugReports;
using VelroLix.Chat;
using VelroLix.Chat.Interfaces;

namespace Start.Scenes
{
    /// <summary>
    /// The chat's scene (007): its value assets, created once and handed to every component that reads them as
    /// the scene sets them; the XML provider; ChatOpener with the chat panel it creates once signed in (the
    /// players lists model, the context menu's action processors and the panel's views, ChatViewsScene); the chat
    /// commands' dispatcher (025), hot swap (134); the bug report watcher and view.
    /// </summary>
    internal static class ChatScene
    {
        public static void Build()
        {
            var registry = Boot.Registry;
            var values = Boot.ChatValues;
            (string, object)[] Converged = { ("convergenceScriptableObject", registry), ("registerInConvergence", true) };

            SceneBuilder.Add<XmlDataProvider>("XmlDataProvider", ("convergence", registry));
            MapClientScene.Build(registry, values);
            SceneBuilder.Add<HeroValues>("HeroValues", ("_convergenceConnector", values.Convergence), ("_heroId", values.HeroId), ("_heroNick", values.HeroNick));
            SceneBuilder.Add<PoolsInitializer>("Pools", ("_pools", new[] { Container<PoolBaseContainer>(values.Pool) }));
            // The assets code reaches statically: the main host (NetworkExtensions.FormatUrl) and the registry (XmlExtentions' error window).
            values.HttpHost.name = "HttpHost";
            SceneBuilder.Add<ScriptableObjectsStaticInterface>("ScriptableObjectsStaticInterface", ("_scriptableObjects", new ScriptableObject[] { values.HttpHost, registry }));

            // The chat panel, as ChatOpener's prefab: created under the UI manager's chat container once the chat's
            // settings (game.php flName=chat) are loaded.
            var prefabs = new GameObject("ChatPrefabs");
            prefabs.SetActive(false);
            var panel = new GameObject("ChatAndListOfPlayers", typeof(RectTransform));
            panel.transform.SetParent(prefabs.transform, false);
            (string, object)[] server = { ("_httpServer", values.HttpServer), ("_httpHost", values.HttpHost), ("_pool", values.Pool) };
            SceneBuilder.Add<ListsOfPlayersModel>("ListsOfPlayersModel", panel.transform, Join(server,
                ("_clans", values.Clans), ("_humanRanks", values.HumanRanks), ("_gnomeRanks", values.GnomeRanks),
                ("_convergence", values.Convergence), ("_commonUsers", values.CommonUsers), ("_advisersUsers", values.AdvisersUsers),
                ("_moderatorsUsers", values.ModeratorsUsers), ("_dealersUsers", values.DealersUsers), ("_clanUsers", values.ClanUsers),
                ("_friendsUsers", values.FriendsUsers), ("_blackListUsers", values.BlackListUsers), ("_gamePhpChatValue", values.GamePhpChat),
                ("_chatActsValue", values.ChatActs), ("_jsActionReactiveStatelessValue", values.JsActions),
                ("_listOfPlayersIsMinimizedValue", values.ListOfPlayersIsMinimized)));
            // The chat's model: it polls the chat line's script (ChatProcUrl) into the channels' message lists and sends
            // the player's messages; the map's location graph is not created here, so no neighbouring locations are sent.
            var model = SceneBuilder.Add<ChatModel>("ChatModel", panel.transform, Join(server,
                ("_gamePhpChatValue", values.GamePhpChat), ("_heroLocation", SceneBuilder.Asset<IntValue>()),
                ("_locationGraph", SceneBuilder.Asset<NewLocationGraphValue>()), ("_convergence", values.Convergence),
                ("_nothingMessages", values.Messages(ChatChannel.Nothing)), ("_commonMessages", values.Messages(ChatChannel.Common)),
                ("_tradeMessages", values.Messages(ChatChannel.Trade)), ("_clanMessages", values.Messages(ChatChannel.Clan)),
                ("_privateMessages", values.Messages(ChatChannel.Private)), ("_raceMessages", values.Messages(ChatChannel.Race)),
                ("_systemMessages", values.SystemMessages), ("_allMessages", values.Messages(ChatChannel.Logs)),
                ("_commonTimer", values.Timer(ChatChannel.Common)), ("_tradeTimer", values.Timer(ChatChannel.Trade)),
                ("_clanTimer", values.Timer(ChatChannel.Clan)), ("_privateTimer", values.Timer(ChatChannel.Private)),
                ("_raceTimer", values.Timer(ChatChannel.Race)), ("_systemTimer", values.Timer(ChatChannel.System)),
                ("_logsTimer", values.Timer(ChatChannel.Logs)), ("_chatChannel", values.CurrentChannel),
                ("_canWriteInClanChat", values.CanWrite(ChatChannel.Clan)), ("_canWriteInRaceChat", values.CanWrite(ChatChannel.Race)),
                ("_canWriteInCommonChat", values.CanWrite(ChatChannel.Common)), ("_canWriteInTradeChat", values.CanWrite(ChatChannel.Trade)),
                ("_canWriteInPrivateChat", values.CanWrite(ChatChannel.Private)), ("_canWriteInSystemChat", values.CanWrite(ChatChannel.System)),
                ("_canWriteInLogsChat", values.CanWrite(ChatChannel.Logs)), ("_jsActionReactiveStatelessValue", values.JsActions),
                ("_chatIsMinimized", values.ChatIsMinimized), ("_requestTriesCount", SceneBuilder.Asset<IntValue>(("_value", 3)))));
            SceneBuilder.Add<ChatMenuActionProcessors>("ChatMenuActionProcessors", panel.transform, Join(Converged,
                ("_chatActions", values.MenuActions), ("_systemMessages", values.SystemMessages)));
            SceneBuilder.Add<ChatContextMenuActionsHandler>("ChatContextMenuActionsHandler", panel.transform, Join(Converged,
                ("_menuActions", values.MenuActions), ("_actionUrl", values.ActionUrl)));
            SceneBuilder.Add<ContextMenuActionsProcessor>("ContextMenuActionsProcessor", panel.transform, ("_chatContextMenuActions", values.MenuActions));
            // The battle log's lines into the list of all messages, which the Logs tab shows.
            SceneBuilder.Add<ChatLogMessagerListener>("ChatLogMessagerListener", panel.transform, ("_convergence", values.Convergence),
                ("_messagesModel", values.Messages(ChatChannel.Logs)), ("_chatChannel", values.CurrentChannel));
            ChatViewsScene.Build(panel.transform, model, values, registry);
            // The panel shrinks to nothing in the training (SolroNex' hider, on the game state the map client's listener publishes).
            SceneBuilder.Set(panel.AddComponent<SolroNex.SomewhatHackyButFastWayToHideChatWhenTraining>(), "_gameStates", values.GameState);
            SceneBuilder.Add<ChatOpener>("ChatOpener", Join(Converged, ("_chatAndListOfPlayersDesktopPrefab", panel),
                ("_chatAndListOfPlayersMobilePrefab", panel), ("_httpServer", values.HttpServer), ("_gamePhpChatValue", values.GamePhpChat)));

            SceneBuilder.Add<ChatCommandsDispatcher>("ChatCommandsDispatcher",
                ("chatJsActions", Container<JsActionReactiveValueSubscriberInterfaceInterfaceContainer>(values.JsActions)));
            SceneBuilder.Add<HotSwapController>("HotSwap", Join(Converged, ("ConnectedAsset", SceneBuilder.Asset<BoolValue>()),
                ("NeedToConnect", SceneBuilder.Asset<BoolValue>()), ("chatJsActions", Container<JsActionReactiveValueSubscriberInterfaceInterfaceContainer>(values.JsActions))));

            // The bug report: the log watcher with its view (the report's form, shown before a report; its submit button
            // sends the report again with the player's words), and the silent reports 120 publishes.
            var view = ViewBuilder.Build<BugReportView>("BugReportView", null, Join(Converged, ("_sendingUrl", "bugreport.php")));
            view.transform.Find("_submitButton").GetComponent<UnityEngine.UI.Button>().onClick.AddListener(view.Submit);
            var showing = new UnityEngine.Events.UnityEvent();
            showing.AddListener(() => view.gameObject.SetActive(true));
            SceneBuilder.Add<BugReport>("BugReport", ("_triggeringMessageTypes", MaskableLogType.Exception), ("_view", view),
                ("_cheatStrings", SceneBuilder.Asset<StringReactiveStatelessValue>()), ("_convergence", values.Convergence),
                ("_silentBugs", Boot.SilentBugReports), ("_beforeBugReportShowed", showing));
        }

        /// <summary>An inspector container holding the object, as the scene file sets it.</summary>
        private static T Container<T>(Object held) where T : new()
        {
            var container = new T();
            SceneBuilder.Set(container, "_object", held);
            return container;
        }

        private static (string, object)[] Join((string, object)[] first, params (string, object)[] rest)
        {
            var all = new List<(string, object)>(first);
            all.AddRange(rest);
            return all.ToArray();
        }

        /// <summary>The chat's value assets (each created once, as the project's assets are).</summary>
        internal sealed class Values
        {
            public readonly ConvergenceConnectorValue Convergence = SceneBuilder.Asset<ConvergenceConnectorValue>();
            public readonly HttpServer HttpServer = SceneBuilder.Asset<HttpServer>();
            public readonly StringValue HttpHost = SceneBuilder.Asset<StringValue>();
            public readonly StringValue ActionUrl = SceneBuilder.Asset<StringValue>(("_defaultState", "action.php"));
            /// <summary>The chat's pool: it makes an instance of a prototype (a players list's row, a menu item) as one is asked for.</summary>
            public readonly GameObjectPool Pool = SceneBuilder.Asset<GameObjectPool>(("_assetsInPool", new GameObjectPoolStruct[0]), ("Type", PoolType.Lamb));
            public readonly GamePhpChatValue GamePhpChat = SceneBuilder.Asset<GamePhpChatValue>();
            public readonly JsActionReactiveStatelessValue JsActions = SceneBuilder.Asset<JsActionReactiveStatelessValue>();
            public readonly GameStateReactiveStatefulValue GameState = SceneBuilder.Asset<GameStateReactiveStatefulValue>();
            public readonly ChatActsReactiveStatefuleValue ChatActs = SceneBuilder.Asset<ChatActsReactiveStatefuleValue>();
            public readonly ChatContextMenuActionReactiveStatelessValue MenuActions = SceneBuilder.Asset<ChatContextMenuActionReactiveStatelessValue>();
            public readonly ChatMessageListReactiveCollectionValue SystemMessages = Collection<ChatMessageListReactiveCollectionValue>();
            public readonly IntValue HeroId = SceneBuilder.Asset<IntValue>();
            public readonly StringValue HeroNick = SceneBuilder.Asset<StringValue>();
            public readonly ChatChannelReactiveStatefulValue CurrentChannel = SceneBuilder.Asset<ChatChannelReactiveStatefulValue>();
            public readonly ChatChannelReactiveStatelessValue ChannelWanted = SceneBuilder.Asset<ChatChannelReactiveStatelessValue>();
            public readonly BoolReactiveStatefulValue ChatIsMinimized = SceneBuilder.Asset<BoolReactiveStatefulValue>();
            public readonly ChatChannelSettingsBundleValue SettingsBundle = SceneBuilder.Asset<ChatChannelSettingsBundleValue>();
            public readonly StringValue SettingsKey = SceneBuilder.Asset<StringValue>(("_defaultState", "chat-channelsSettings"));
            public readonly ChatChannelSettingsEditingSessionReactiveStatelessValue SettingsSession = SceneBuilder.Asset<ChatChannelSettingsEditingSessionReactiveStatelessValue>();
            public readonly ChatMessageLinkReactiveStatefulValue LinkOver = SceneBuilder.Asset<ChatMessageLinkReactiveStatefulValue>();
            public readonly ChatMessageLinkReactiveStatelessValue LinkClick = SceneBuilder.Asset<ChatMessageLinkReactiveStatelessValue>();
            public readonly ObjectsViewsCursorManager CursorManager;
            public readonly IntStringDictionaryValue Clans = SceneBuilder.Asset<IntStringDictionaryValue>();
            public readonly IntStringDictionaryValue HumanRanks = SceneBuilder.Asset<IntStringDictionaryValue>();
            public readonly IntStringDictionaryValue GnomeRanks = SceneBuilder.Asset<IntStringDictionaryValue>();
            public readonly BoolReactiveStatefulValue ListOfPlayersIsMinimized = SceneBuilder.Asset<BoolReactiveStatefulValue>();
            public readonly ChatUserListReactiveCollectionValue CommonUsers = Collection<ChatUserListReactiveCollectionValue>();
            public readonly ChatUserListReactiveCollectionValue AdvisersUsers = Collection<ChatUserListReactiveCollectionValue>();
            public readonly ChatUserListReactiveCollectionValue ModeratorsUsers = Collection<ChatUserListReactiveCollectionValue>();
            public readonly ChatUserListReactiveCollectionValue DealersUsers = Collection<ChatUserListReactiveCollectionValue>();
            public readonly ChatUserListReactiveCollectionValue ClanUsers = Collection<ChatUserListReactiveCollectionValue>();
            public readonly ChatUserListReactiveCollectionValue FriendsUsers = Collection<ChatUserListReactiveCollectionValue>();
            public readonly ChatUserListReactiveCollectionValue BlackListUsers = Collection<ChatUserListReactiveCollectionValue>();

            private readonly Dictionary<ChatChannel, ChatMessageListReactiveCollectionValue> _messages = new Dictionary<ChatChannel, ChatMessageListReactiveCollectionValue>();
            private readonly Dictionary<ChatChannel, FloatReactiveStatefulValue> _timers = new Dictionary<ChatChannel, FloatReactiveStatefulValue>();
            private readonly Dictionary<(string, ChatChannel), ScriptableObject> _perChannel = new Dictionary<(string, ChatChannel), ScriptableObject>();

            public Values() => CursorManager = SceneBuilder.Asset<ObjectsViewsCursorManager>(("_convergence", Convergence));

            /// <summary>Whether the player may write in the channel (the chat's settings say).</summary>
            public BoolReactiveStatefulValue CanWrite(ChatChannel channel) => PerChannel<BoolReactiveStatefulValue>("write", channel);

            /// <summary>A channel's list settings (filter, font size, info messages).</summary>
            public ChatChannelSettingsReactiveStatefulValue Settings(ChatChannel channel) => PerChannel<ChatChannelSettingsReactiveStatefulValue>("settings", channel);

            /// <summary>The time of a channel's last message read (shown) and got.</summary>
            public IntReactiveStatefulValue LastRead(ChatChannel channel) => PerChannel<IntReactiveStatefulValue>("read", channel);
            public IntReactiveStatefulValue LastGot(ChatChannel channel) => PerChannel<IntReactiveStatefulValue>("got", channel);

            /// <summary>A players list by its tab.</summary>
            public ChatUserListReactiveCollectionValue Users(ListOfPlayerTab tab) => tab switch
            {
                ListOfPlayerTab.Advisors => AdvisersUsers, ListOfPlayerTab.Moderators => ModeratorsUsers, ListOfPlayerTab.Dealers => DealersUsers,
                ListOfPlayerTab.Clan => ClanUsers, ListOfPlayerTab.Friends => FriendsUsers, ListOfPlayerTab.Ignore => BlackListUsers, _ => CommonUsers
            };

            private T PerChannel<T>(string kind, ChatChannel channel) where T : ScriptableObject =>
                (T)(_perChannel.TryGetValue((kind, channel), out var value) ? value : _perChannel[(kind, channel)] = SceneBuilder.Asset<T>());

            /// <summary>A channel's message list (Logs: all messages).</summary>
            public ChatMessageListReactiveCollectionValue Messages(ChatChannel channel) =>
                _messages.TryGetValue(channel, out var list) ? list : _messages[channel] = Collection<ChatMessageListReactiveCollectionValue>();

            /// <summary>A channel's cooldown before the next message.</summary>
            public FloatReactiveStatefulValue Timer(ChatChannel channel) =>
                _timers.TryGetValue(channel, out var timer) ? timer : _timers[channel] = SceneBuilder.Asset<FloatReactiveStatefulValue>();

            /// <summary>A collection value whose collection is made on first read (its asset's auto-initialized flag).</summary>
            private static T Collection<T>() where T : ScriptableObject => SceneBuilder.Asset<T>(("_autoInitialized", true));
        }
    }
}
