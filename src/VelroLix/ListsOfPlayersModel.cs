/*
 * Keeps the chat's player lists, clan and rank names and the chat action list in sync with the
 * server. The request URLs come from the chat configuration published by ChatOpener. When server
 * interaction is allowed it loads clans, ranks and actions once, then polls the player lists on a
 * fixed interval and on friend or ignore reload commands from JavaScript. Each list is synced into
 * its collection in place, so subscribers see individual add, remove and move events. Busy flags
 * stop overlapping requests, and serverInteractionIsForbidden clears them and stops polling.
 */
using Prividex.Code.Common.Xml;
using System.Collections.Generic;
using System;
using UnityEngine;
using System.Linq;
using System.Xml.Linq;
using Prividex.Code.Common.Interfaces;
using System.Xml.Serialization;
using VelroLix.Chat;
using VelroLix.XmlModels.Chat;
using UniRx;

namespace VelroLix
{
    public class ListsOfPlayersModel : ServicesInitializerByServerReadyMonoBeh, IReloadListsOfPlayersModelResponder
    {
        /// <summary>
        /// Polling period in seconds for the player lists.
        /// </summary>
        [SerializeField] float _listsUpdateRate = 3f;

        [SerializeField] IntStringDictionaryValue _clans;
        [SerializeField] IntStringDictionaryValue _humanRanks;
        [SerializeField] IntStringDictionaryValue _gnomeRanks;

        [SerializeField] ConvergenceConnectorValue _convergence;
        [SerializeField] ChatUserListReactiveCollectionValue _commonUsers;
        [SerializeField] ChatUserListReactiveCollectionValue _advisersUsers;
        [SerializeField] ChatUserListReactiveCollectionValue _moderatorsUsers;
        [SerializeField] ChatUserListReactiveCollectionValue _dealersUsers;
        [SerializeField] ChatUserListReactiveCollectionValue _clanUsers;
        [SerializeField] ChatUserListReactiveCollectionValue _friendsUsers;
        [SerializeField] ChatUserListReactiveCollectionValue _blackListUsers;

        [SerializeField] GamePhpChatValue _gamePhpChatValue;
        [SerializeField] ChatActsReactiveStatefuleValue _chatActsValue;

        [SerializeField] VelroLix.Chat.JsActionReactiveStatelessValue _jsActionReactiveStatelessValue;

        /// <summary>
        /// Minimized state of the player list, restored in Awake and written back on each change.
        /// </summary>
        [SerializeField] BoolReactiveStatefulValue _listOfPlayersIsMinimizedValue;
        [SerializeField] string _listOfPlayersIsMinimizedDbKey = "chat-listOfPlayersIsMinimized";

        /// <summary>
        /// Receives the raw XML of every player-list response; it is cleared in Start.
        /// </summary>
        [SerializeField] private List<string> _test = new List<string>();

        /// <summary>
        /// Busy flags. isAskingChatInfo is cleared only by the reload command and by
        /// serverInteractionIsForbidden, so chat info and actions load once per allowed period.
        /// </summary>
        private bool isAskingChatInfo = false;
        private bool isChatActing = false;
        private bool isAskingPlayer = false;

        /// <summary>
        /// Polling subscription; null means no polling is running.
        /// </summary>
        private IDisposable _listsUpdateIntervalCT;

        bool _testBool = false;

        IMainHostNameProvider mainProvider;
        XmlDataProvider xmlProvider;
        void Awake()
        {
            // Any stored nonzero int restores the list as minimized.
            if (PlayerPrefs.HasKey(_listOfPlayersIsMinimizedDbKey))
                _listOfPlayersIsMinimizedValue.Publish(PlayerPrefs.GetInt(_listOfPlayersIsMinimizedDbKey) != 0);

            mainProvider = _convergence.Value.Ask<IMainHostNameProvider>();
            xmlProvider = _convergence.Value.Ask<XmlDataProvider>();
            // Registers this object with the convergence connector after taking the two providers
            // from it.
            _convergence.Value.Register(this);
        }

        /// <summary>
        /// The chat command reloadChatActions: the clans, ranks and the action list are loaded again.
        /// </summary>
        public void RespondToReloadChatActionsCommand()
        {
            // Clearing the busy flag first makes askChatInfo send both requests again even though
            // a load has already happened.
            isAskingChatInfo = false;
            askChatInfo();
        }

        protected override void Start()
        {
            base.Start();
            _test.Clear();

            // Saves on every published value; the subscription is never disposed.
            _listOfPlayersIsMinimizedValue.ReactiveValue.Subscribe(value => PlayerPrefs.SetInt(_listOfPlayersIsMinimizedDbKey, value ? 1 : 0));

            // Only a JavaScript action whose first parameter is one of these two reload calls
            // refreshes the lists early.
            _jsActionReactiveStatelessValue.ReactiveValue.Where(js => js.Parameters != null && js.Parameters.Count > 0)
                .Where(js => js.Parameters[0] == "reloadFriendsList()" || js.Parameters[0] == "reloadIgnoreList()")
                .Subscribe(_ => AskPlayers());
        }

        protected override void serverInteractionIsAllowed()
        {
            base.serverInteractionIsAllowed();
            askChatInfo();
            // The null check stops a second allowed notification from stacking another interval.
            if (_listsUpdateIntervalCT == null)
                _listsUpdateIntervalCT = Observable.Interval(TimeSpan.FromSeconds(_listsUpdateRate)).Subscribe(_ => AskPlayers());
            // Requests at once, because Observable.Interval first fires only after one full
            // period.
            AskPlayers();
        }
        public void AskPlayers()
        {

            // Polls that arrive while a request is in flight are dropped, not queued.
            if (!isAskingPlayer)
            {
                // Linq First throws if no parameter has this name; the unescaped URL gets "3"
                // appended before the host is prefixed.
                string userUrl =
                        _gamePhpChatValue.Value.Chatlist.Fv.Param
                        .Where(p => p.Name == "curLocUsersListXmlUrl").First().Value
                        .UnEscapeURL() + "3";

                isAskingPlayer = true;
                xmlProvider.FetchAsync(mainProvider.GetMainHostUrl() + userUrl,
                            xDocument =>
                            {
                                isAskingPlayer = false;

                                _test.Add(xDocument.Root.ToString());
                                // A response containing session_expired clears the busy flag but
                                // leaves every list as it was.
                                if (xDocument.Root.ToString().Contains("session_expired"))
                                {
                                    return;
                                }


                                var xml = new XmlSerializer(typeof(Root));
                                VelroLix.XmlModels.Chat.Root z = (Root)xml.Deserialize(xDocument.CreateReader());

                                updateUsersList(_commonUsers.Value, z.Common_list.User.Select(u => new ExtendedUser(u)).ToList());
                                // Advisors and moderators are kept only while online; the other
                                // lists keep offline users too.
                                updateUsersList(_advisersUsers.Value, z.Advisors_list.User.Select(u => new ExtendedUser(u)).Where(u => u.IsOnline).ToList());
                                updateUsersList(_moderatorsUsers.Value, z.Moders_list.User.Select(u => new ExtendedUser(u)).Where(u => u.IsOnline).ToList());
                                updateUsersList(_dealersUsers.Value, z.Dealers_list.User.Select(u => new ExtendedUser(u)).ToList());

                                var clanList = z.Clan_list.User.Select(u => new ExtendedUser(u)).ToList();
                                // Puts online users first. Equal status compares as 0 and
                                // List.Sort is not stable, so order inside each group may differ
                                // from the server's.
                                clanList.Sort((user1, user2) =>
                                {
                                    if (user1.IsOnline && !user2.IsOnline)
                                        return -1;
                                    else if (!user1.IsOnline && user2.IsOnline)
                                        return 1;
                                    else
                                        return 0;
                                });
                                updateUsersList(_clanUsers.Value, clanList);
                                var friendsList = z.Friends_list.User.Select(u => new ExtendedUser(u)).ToList();
                                friendsList.Sort((user1, user2) =>
                                {
                                    if (user1.IsOnline && !user2.IsOnline)
                                        return -1;
                                    else if (!user1.IsOnline && user2.IsOnline)
                                        return 1;
                                    else
                                        return 0;
                                });
                                updateUsersList(_friendsUsers.Value, friendsList);
                                updateUsersList(_blackListUsers.Value, z.Ignore_list.User.Select(u => new ExtendedUser(u)).ToList());


                            },
                            error =>
                            {
                                isAskingPlayer = false;
                                Debug.LogError("ListsOfPlayersModel: XML document  failed to load, sorry. " + error);
                            },
                            cache: false);
            }
        }

        /// <summary>
        /// Makes users match newUsers in content and order by editing it in place, comparing with
        /// ExtendedUser's Equals, so that only real changes raise collection events. Example: users
        /// [A,B,C] and new [C,A,D]: B is removed, giving [A,C]; D is added, giving [A,C,D]; then C
        /// is moved from 1 to 0, giving [C,A,D].
        /// </summary>
        void updateUsersList(ReactiveCollection<ExtendedUser> users, List<ExtendedUser> newUsers)
        {
            for (int i = 0; i < users.Count; i++)
            {
                var user = users[i];
                if (!newUsers.Contains(user))
                {
                    users.Remove(user);
                    // Stepping back rechecks the index that the next item shifted into after the
                    // removal.
                    i--;
                }
            }

            for (int i = 0; i < newUsers.Count; i++)
            {
                var newUser = newUsers[i];
                if (!users.Contains(newUser))
                    users.Add(newUser);
            }

            // When newUsers has no duplicates, users now holds exactly the same items, so users[i]
            // and IndexOf are in range.
            for (int i = 0; i < newUsers.Count; i++)
            {
                var user = users[i];
                var newUser = newUsers[i];
                if (!user.Equals(newUser))
                {
                    int oldIndex = users.IndexOf(newUser);
                    users.Move(oldIndex, i);
                }
            }
        }

        /// <summary>
        /// Sends two independent requests, one for clan and rank names and one for the action list;
        /// they share the one busy flag.
        /// </summary>
        void askChatInfo()
        {
            if (!isAskingChatInfo)
            {
                // This URL is used as given, while the action-list URL below is prefixed with the
                // main host.
                string chatInfoUrl = _gamePhpChatValue.Value.Chat.Fv.Param
                            .Where(p => p.Name == "ChatInfoUrl").First().Value
                            .UnEscapeURL();

                isAskingChatInfo = true;
                xmlProvider.FetchAsync(chatInfoUrl,
                            xDocument =>
                            {
                                var xml = new XmlSerializer(typeof(VelroLix.XmlModels.ChatInfo.Root));
                                VelroLix.XmlModels.ChatInfo.Root z = (VelroLix.XmlModels.ChatInfo.Root)xml.Deserialize(xDocument.CreateReader());

                                // int.Parse throws on non-numeric ids, and ToDictionary throws on
                                // duplicate ids.
                                _clans.Publish(z.Clans.Clan.ToDictionary(c => int.Parse(c.Id), c => c.Title));
                                // The race with id 2 fills the human ranks and id 1 the gnome
                                // ranks; First throws if either is missing.
                                _humanRanks.Publish(z.Ranks.Race.Where(r => int.Parse(r.Id) == 2).First().Rank.ToDictionary(r => int.Parse(r.Id), r => r.Title));
                                _gnomeRanks.Publish(z.Ranks.Race.Where(r => int.Parse(r.Id) == 1).First().Rank.ToDictionary(r => int.Parse(r.Id), r => r.Title));

                            },
                            error =>
                            {
                                Debug.LogError("ListsOfPlayersModel: XML document  failed to load, sorry. " + error);
                            },
                            cache: false);

                string chatActs = _gamePhpChatValue.Value.Chatlist.Fv.Param
                            .Where(p => p.Name == "actionListXmlUrl").First().Value
                            .UnEscapeURL();
                        isChatActing = true;
                        // Fetched without caching; the parsed actions are published to the shared
                        // chat actions value.
                        xmlProvider.FetchAsync(mainProvider.GetMainHostUrl() + chatActs,
                            xDocument =>
                            {
                                var xml = new XmlSerializer(typeof(VelroLix.XmlModels.ChatActs.Root));
                                VelroLix.XmlModels.ChatActs.Root z = (VelroLix.XmlModels.ChatActs.Root)xml.Deserialize(xDocument.CreateReader());

                                Debug.Log($"caht acts chatActs = {chatActs}  root = {xDocument.Root}");
                                _chatActsValue.Publish(z);
                            },
                            error =>
                            {
                                Debug.LogError("ListsOfPlayersModel: XML document  failed to load, sorry. " + error);
                            },
                            cache: false);
            }
        }

        /// <summary>
        /// Resets every busy flag so that the next allowed notification can request again.
        /// </summary>
        override protected void serverInteractionIsForbidden()
        {
            isAskingChatInfo = false;
            isChatActing = false;
            isAskingPlayer = false;
            // Disposes polling and clears the field, so serverInteractionIsAllowed will start a
            // new interval.
            _listsUpdateIntervalCT?.Dispose();
            _listsUpdateIntervalCT = null;
            base.serverInteractionIsForbidden();
        }
    }
}
