/*
 * Drives the raid main window. On Start it hides the view, sets fixed labels and listeners, then
 * loads the raid rules, and once a rule id arrives it loads that rule's group list. Each load is
 * bracketed by GlobalPreloader.LoadBegin and LoadEnd, and every callback path calls LoadEnd,
 * including the one where the window was destroyed meanwhile. The group list is reloaded by the
 * refresh button, by the reload command, when the expire countdown ends, and when the extra window
 * opened by Create closes.
 */
using com.rensavik.Unity.Convergence.Abstractions;
using ZenbeRix.Common.PublicAccess;
using ZenbeRix.Common.Universal;
using Prividex.Code.Common.Abstractions.UI;
using Prividex.Code.Modules.UI.Management.Abstractions;
using UnityEngine;

namespace ZenbeRix.GroupRaid.Scripts
{
    public partial class GroupRaidMainWindowCompound : MonoBehaviour, ICloseCallUiResponder, IReloadRaidGroupsResponder
    {
        [SerializeField] private AbstractConvergence _convergence;
        [SerializeField] private GroupRaidMainWindowBindings _bindings;

        private RaidsRoot _raidsModel;
        private GroupsRoot _groupsModel;
        private LocalPool<GroupRaidGroupItemCompound> _pool;
        /// <summary>
        /// Starts true; while it is false, RespondToCloseCall ignores close requests.
        /// </summary>
        private bool _isExitAllowed = true;
        /// <summary>
        /// Cached in Start; CheckWindowCloseAvailable matches group members against it.
        /// </summary>
        private long _playerId;

        private void Awake()
        {
            Shortcuts.Register(this);
        }

        private void OnDestroy()
        {
            Shortcuts.UnRegister(this);
            Shortcuts.UIManager.OnUiClose -= OnUiClose;
        }

        private void Start()
        {
            _playerId = Shortcuts.CurrentPlayer.GetPlayerModel().PlayerId;
            
            UpdateView();
            
            Shortcuts.GlobalPreloader.LoadBegin();
            LoadingUtils.Get<RaidsRoot>("xml/groups.php?mode=rules_list", OnLoadRaidsData);
        }
        
        public void RespondToCloseCall()
        {
            if (!_isExitAllowed)
                return;
            
            Shortcuts.UIManager.CloseUiInstance(gameObject);
        }

        public void RespondToReloadRaidGroupsCommand()
        {
            // Reload commands that arrive while this window type is closed are dropped.
            if (!Shortcuts.UIManager.IsUiTypeOpen(Uis.GroupRaidMainWindow))
                return;
            
            LoadGroupsData();
        }

        private void OnLoadRaidsData(RaidsRoot data)
        {
            // The response can arrive after the window is destroyed, and Unity's == then reports
            // null. LoadEnd still runs so that the LoadBegin from Start is matched.
            if (this == null || gameObject == null)
            {
                Shortcuts.GlobalPreloader.LoadEnd();
                return;
            }
            
            _raidsModel = data;
            _bindings.RaidName.text = data.Title;
            
            Shortcuts.GlobalPreloader.LoadEnd();

            // A response with an empty Id stops here, and no group list is requested.
            if (string.IsNullOrEmpty(_raidsModel.Id))
            {
                Debug.LogError("Raids model is empty");
                return;
            }
            
            LoadGroupsData();
        }

        private void LoadGroupsData()
        {
            // Before the rules response arrives, _raidsModel is null, so a refresh click does
            // nothing and leaves no unmatched LoadBegin.
            if (this == null || gameObject == null || _raidsModel == null)
                return;
            
            Shortcuts.GlobalPreloader.LoadBegin();
            LoadingUtils.Get<GroupsRoot>("xml/groups.php?v=3&mode=group_list&rule_id=" + _raidsModel.Id, OnLoadGroupsData);
        }

        private void OnLoadGroupsData(GroupsRoot data)
        {
            if (this == null || gameObject == null)
            {
                Shortcuts.GlobalPreloader.LoadEnd();
                return;
            }
            
            _groupsModel = data;
            UpdateGroupsVew();

            Shortcuts.GlobalPreloader.LoadEnd();
        }

        private void UpdateView()
        {
            _bindings.View.SetActive(false);
            
            _bindings.CreateRaidButtonLabel.text = Shortcuts.Localization.GetLocalizedString("group_raids.create_group");
            _bindings.CreateRaidButton.onClick.AddListener(OnCreateButtonClick);
            _bindings.RaidBusyLabel.text = Shortcuts.Localization.GetLocalizedString("group_raids.busy_groups");
            _bindings.NoGroupsLabel.text = Shortcuts.Localization.GetLocalizedString("group_raids.no_groups");
            // Refresh calls LoadGroupsData directly, with the same guards.
            _bindings.RefreshButton.onClick.AddListener(LoadGroupsData);
            
            _bindings.NoGroupsGameObject.SetActive(false);
            _bindings.GroupsGameObject.SetActive(false);
        }

        /// <summary>
        /// Counts the shared ExpireTime down. At zero or below it reloads the group list and stops
        /// this component's coroutines, so the countdown does not keep firing reloads.
        /// </summary>
        private void DecreaseExpire()
        {
            _groupsModel.ExpireTime--;
            
            UpdateExpireTimeLabel();
            
            if (_groupsModel.ExpireTime <= 0)
            {
                LoadGroupsData();
                
                StopAllCoroutines();
            }
        }
        
        private void UpdateExpireTimeLabel()
        {
            // Replaces the create button's label with a countdown, overwriting the text set in
            // UpdateView.
            _bindings.CreateRaidButtonLabel.text = $"До похода: {TimeUtils.Format(_groupsModel.ExpireTime)}";
        }

        /// <summary>
        /// Returns false when the local player has ReadyStatus "1" in any group whose StateId is
        /// "2". Otherwise it returns true, including when there are no groups. It needs
        /// _groupsModel to be loaded.
        /// </summary>
        private bool CheckWindowCloseAvailable()
        {
            foreach (var group in _groupsModel.Group)
            {
                if (group.StateId != "2")
                    continue;
                
                foreach (var user in group.Users)
                    if (user.Id == _playerId && user.ReadyStatus == "1")
                        return false;
            }
            
            return true;
        }

        private void OnCreateButtonClick()
        {   
            // The extra window receives the current models and starts in New mode.
            var window = Shortcuts.UIManager.OpenArbitraryUi(Uis.GroupRaidExtraWindow).GetComponent<GroupRaidExtraWindowCompound>();

            window.RaidsModel = _raidsModel;
            window.GroupsModel = _groupsModel;
            window.Mode = RaidExtraWindowMode.New;
            
            // Any earlier subscription is removed first so OnUiClose runs once per close; OnDestroy
            // unsubscribes.
            Shortcuts.UIManager.OnUiClose -= OnUiClose;
            Shortcuts.UIManager.OnUiClose += OnUiClose;
        }

        private void OnUiClose(Uis closedUi)
        {
            // The handler sees every UI close, but only the extra window's close triggers the
            // reloads.
            if (closedUi != Uis.GroupRaidExtraWindow)
                return;
            
            LoadGroupsData();
            AskChatActions();
            
            Shortcuts.CurrentPlayerModelUpdater.UpdateCurrentPlayerModel();
        }

        private void AskChatActions()
        {
            // Every responder to the chat interface that the convergence returns is asked to
            // reload its chat actions.
            _convergence.AskAll<VelroLix.IReloadListsOfPlayersModelResponder>()
                .ForEach((responder => responder.RespondToReloadChatActionsCommand()));
        }
    }
}
