/*
 * Runs a group-raid window. On Start it looks up services through the convergence object, sets the
 * static labels, wires the create button, blocks the UI and requests raid data. When raid data
 * arrives with a non-empty id, it requests the groups for that id and then shows the view. Every
 * request is bracketed by BlockUI and UnblockUI calls sent to all IUIBlocker responders. Closing
 * the create-group window reloads groups, tells chat responders to reload and refreshes the player
 * model.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using com.rensavik.Unity.Convergence.Abstractions;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.PlayerData;
using Prividex.Code.Common.Interfaces.Responders;
using Prividex.Code.Common.Interfaces.UI;
using Prividex.Code.Data.Models.Incidents;
using Prividex.Code.Modules.UI.Management.Abstractions;
using TMPro;
using VelroLix;
using UnityEngine;
using UnityEngine.UI;

namespace ZenbeRix.GroupRaid.Scripts
{
    public partial class GroupRaidMainWindowCompound : MonoBehaviour, ICloseCallUiResponder, IReloadRaidGroupsResponder
    {
        /// <summary>
        /// Must be assigned in the inspector, because it is used both to register this window and
        /// to resolve every service it needs.
        /// </summary>
        [SerializeField] private AbstractConvergence _convergence;

        private GroupRaidMainWindowBindings _bindings;
        private GroupRaidDataProvider _dataProvider;
        private IUiManager _uiManager;
        private IRawLocalizationDataProvider _localization;
        private ICurrentPlayerModelUpdater _currentPlayerModelUpdater;
        private IPlayerModel _playerModel;
        private RaidsRoot _raidsModel;
        private GroupsRoot _groupsModel;
        private List<GroupRaidGroupItemCompound> _groups = new List<GroupRaidGroupItemCompound>();
        /// <summary>
        /// While false, RespondToCloseCall ignores close requests.
        /// </summary>
        private bool _isExitAllowed = true;

        private void Awake()
        {
            // Registering in Awake, before any Start runs, makes this window reachable as a close
            // and reload responder from the start.
            _convergence.Register(this);
        }

        private void Start()
        {
            _bindings = GetComponent<GroupRaidMainWindowBindings>();
            _dataProvider = GetComponent<GroupRaidDataProvider>();
            _uiManager = _convergence.Ask<IUiManager>();
            _localization = _convergence.Ask<IRawLocalizationDataProvider>();
            _currentPlayerModelUpdater = _convergence.Ask<ICurrentPlayerModelUpdater>();
            _playerModel = _convergence.Ask<ICurrentPlayerModelProvider>().GetPlayerModel();
            // Hides the view and wires the button before the request, so nothing is visible until
            // groups arrive.
            UpdateView();
            // Blocks before the request; both paths in OnLoadRaidsData send the matching unblock.
            _convergence.AskAll<IUIBlocker>().ForEach(responder => responder.BlockUI());
            _dataProvider.LoadRaidsData(OnLoadRaidsData);
        }

        public void RespondToCloseCall()
        {
            if (!_isExitAllowed)
            {
                return;
            }

            // A close call can arrive before Start has run, so the manager is fetched here if it
            // is still unset.
            if (_uiManager == null)
            {
                _uiManager = _convergence.Ask<IUiManager>();
            }

            _uiManager.CloseUiInstance(gameObject);
        }

        public void RespondToReloadRaidGroupsCommand()
        {
            if (_uiManager == null)
            {
                _uiManager = _convergence.Ask<IUiManager>();
            }

            // Skips the reload when raid data has not arrived yet, since there is no id to load
            // groups for, or when the window is not open.
            if (_raidsModel == null || !_uiManager.IsUiTypeOpen(Uis.GroupRaidsWindow))
            {
                return;
            }

            LoadGroupsData();
        }

        private void OnLoadRaidsData(RaidsRoot data)
        {
            // Unity's equality operator reports a destroyed object as null. If the window is gone
            // when the data arrives, only the UI block is released.
            if (this == null)
            {
                _convergence.AskAll<IUIBlocker>().ForEach(responder => responder.UnblockUI());
                return;
            }

            _raidsModel = data;
            _bindings.RaidName.text = data.Title;
            _convergence.AskAll<IUIBlocker>().ForEach(responder => responder.UnblockUI());

            // An empty id stops the chain here, so the view stays hidden.
            if (String.IsNullOrEmpty(_raidsModel.Id))
            {
                Debug.LogError("Raids model is empty");
            }
            else
            {
                LoadGroupsData();
            }
        }

        private void LoadGroupsData()
        {
            // Each call adds one block, and OnLoadGroupsData releases it on both of its paths.
            _convergence.AskAll<IUIBlocker>().ForEach(responder => responder.BlockUI());
            _dataProvider.LoadGroupsData(_raidsModel.Id, OnLoadGroupsData);
        }

        private void OnLoadGroupsData(GroupsRoot data)
        {
            if (this == null || gameObject == null)
            {
                _convergence.AskAll<IUIBlocker>().ForEach(responder => responder.UnblockUI());
                return;
            }
            
            _groupsModel = data;
            UpdateGroupsVew();
            // The view is shown only after the groups have been rendered.
            _bindings.View.SetActive(true);
            _convergence.AskAll<IUIBlocker>().ForEach(responder => responder.UnblockUI());
        }

        private void UpdateView()
        {
            _bindings.View.SetActive(false);
            _bindings.CreateRaidButtonLabel.text = _localization.GetLocalizedString("group_raids.create_group");
            _bindings.CreateRaidButton.onClick.AddListener(OnCreateButtonClick);
            _bindings.RaidBusyLabel.text = _localization.GetLocalizedString("group_raids.busy_groups");
            _bindings.NoGroupsLabel.text = _localization.GetLocalizedString("group_raids.no_groups");
            _bindings.NoGroupsGameObject.SetActive(false);
            _bindings.GroupsGameObject.SetActive(false);
        }

        /// <summary>
        /// Reloading groups after the wait blocks the UI again until the data returns.
        /// </summary>
        private IEnumerator StartExpireTimer(int seconds)
        {
            yield return new WaitForSeconds(seconds);
            LoadGroupsData();
        }

        /// <summary>
        /// Returns false when the current player is in a group whose StateId is "2" and has
        /// ReadyStatus "1". Ids are compared as strings.
        /// </summary>
        private bool CheckWindowCloseAvailable()
        {
            foreach (var Group in _groupsModel.Group)
            {
                if (Group.StateId != "2")
                {
                    continue;
                }

                foreach (var User in Group.Users)
                {
                    if (User.Id == _playerModel.PlayerId.ToString() && User.ReadyStatus == "1")
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        private bool IsPlayerInGroup(User user)
        {
            if (user.Id == _playerModel.PlayerId.ToString())
            {
                return true;
            }

            return false;
        }

        private void OnCreateButtonClick()
        {
            // The extra window is given the current raid and group models and is set to
            // create-group mode.
            var window = _uiManager.OpenArbitraryUi(Uis.GroupRaidsWindowCreateGroup);
            var createGroup = window.GetComponent<GroupRaidExtraWindowCompound>();

            createGroup.RaidsModel = _raidsModel;
            createGroup.GroupsModel = _groupsModel;
            createGroup.Mode = RaidExtraWindowMode.CreateGroup;

            _uiManager.OnUiClose += OnUiClose;
        }

        private void OnUiClose(Uis closedUi)
        {
            // Other windows closing are ignored, and the handler stays subscribed.
            if (closedUi != Uis.GroupRaidsWindowCreateGroup)
            {
                return;
            }

            // The handler unsubscribes first, so it runs only once for each time the create window
            // is opened.
            _uiManager.OnUiClose -= OnUiClose;
            LoadGroupsData();
            AskChatActions();
            _currentPlayerModelUpdater.UpdateCurrentPlayerModel();
        }

        private void AskChatActions()
        {
            _convergence.AskAll<IReloadListsOfPlayersModelResponder>().ForEach(responder => responder.RespondToReloadChatActionsCommand());
        }
    }
}
