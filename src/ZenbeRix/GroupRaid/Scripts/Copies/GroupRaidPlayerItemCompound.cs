/*
 * Drives one member row of a group raid list. Start takes the sibling bindings and data provider,
 * then pulls services from the convergence container. UpdateView then fills in the rank, nick,
 * ready marks and action button from a User and Group pair. Models passed in before Start, or
 * while the row is disabled, are kept and drawn later by Start or OnEnable. The action button
 * either leaves the group or kicks a member, and reports success through OnLeaved or OnKicked.
 */
using System;
using UnityEngine;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.GameModel;
using Prividex.Code.Common.Interfaces.PlayerData;
using Prividex.Code.Common.Interfaces.UI.MessageDisplay;
using com.rensavik.Unity.Convergence.Abstractions;
using Prividex.Code.Common.Interfaces.UI.CharacterInfo;

namespace ZenbeRix.GroupRaid.Scripts
{
    public class GroupRaidPlayerItemCompound : MonoBehaviour
    {
        #region Serialized

        [SerializeField] private AbstractConvergence _convergence;

        #endregion

        #region Private

        private GroupRaidPlayerItemBindings _bindings;
        private GroupRaidDataProvider _dataProvider;
        private IPlayerModel _playerModel;
        private ICharacterInfoLauncher _characterInfoLauncher;
        private IMessageDisplay _messageDisplay;
        private ICurrentPlayerModelUpdater _currentPlayerModelUpdater;
        private IRawLocalizationDataProvider _localization;
        /// <summary>
        /// Set only at the end of Start, once every reference is resolved. Until then UpdateView
        /// only stores the models.
        /// </summary>
        private bool _isStarted = false;

        #endregion

        #region API

        /// <summary>
        /// Raised only after a server reply whose error is empty or "0". On failure the error text
        /// is shown instead.
        /// </summary>
        public event Action OnLeaved;
        public event Action OnKicked;

        public User UserModel { get; set; }
        public Group GroupModel { get; set; }

        #endregion

        #region LifeCycle

        void Start()
        {
            _bindings = GetComponent<GroupRaidPlayerItemBindings>();
            _dataProvider = GetComponent<GroupRaidDataProvider>();
            _playerModel = _convergence.Ask<ICurrentPlayerModelProvider>().GetPlayerModel();
            _messageDisplay = _convergence.Ask<IMessageDisplay>();
            _characterInfoLauncher = _convergence.Ask<ICharacterInfoLauncher>();
            _currentPlayerModelUpdater = _convergence.Ask<ICurrentPlayerModelUpdater>();
            _localization = _convergence.Ask<IRawLocalizationDataProvider>();
            
            // This listener is added once here, while the action button's listeners are replaced
            // on every UpdateView.
            _bindings.InfoButton.onClick.AddListener(OnInfoButtonClick);

            _isStarted = true;

            if(UserModel != null && GroupModel != null)
            {
                UpdateView(UserModel, GroupModel);
            }
        }

        /// <summary>
        /// On first activation this runs before Start, so _isStarted is still false and nothing is
        /// drawn. Later re-enables redraw models that were passed in while the row was inactive.
        /// </summary>
        void OnEnable()
        {
            if(UserModel != null && GroupModel != null)
            {
                UpdateView(UserModel, GroupModel);
            }
        }

        #endregion

        #region API

        public void UpdateView(User userModel, Group groupModel)
        {
            UserModel = userModel;
            GroupModel = groupModel;

            // The models are stored first so that this early return does not lose them.
            if(!_isStarted || !isActiveAndEnabled)
            {
                return;
            }

            // Ids are compared as strings. With Creator "15", the row for user "15" is the leader,
            // and a player whose PlayerId is 15 controls the group.
            var isAdmin = UserModel.Id == GroupModel.Creator;
            var isPlayerMeAdmin = _playerModel.PlayerId.ToString() == GroupModel.Creator;

            _bindings.Rank.text = _localization.GetLocalizedString(isAdmin ? "group_raids.group_user_leader" : "group_raids.group_user_member");
            _bindings.Name.text = UserModel.Nick;

            // Ready marks appear only in state "2". ReadyStatus "0", "1" and "2" show unknown,
            // accepted and canceled; any other value shows none.
            if(GroupModel.StateId == "2")
            {
                _bindings.UnknownStatus.SetActive(UserModel.ReadyStatus == "0");
                _bindings.CanceledStatus.SetActive(UserModel.ReadyStatus == "2");
                _bindings.AcceptedStatus.SetActive(UserModel.ReadyStatus == "1");
            }
            else
            {
                _bindings.UnknownStatus.SetActive(false);
                _bindings.CanceledStatus.SetActive(false);
                _bindings.AcceptedStatus.SetActive(false);
            }

            // Only the creator gets an action, and only while the state is "0" or "1". The
            // creator's own row gets exit, and every other row gets kick.
            if(isPlayerMeAdmin && (GroupModel.StateId == "0" || GroupModel.StateId == "1"))
            {
                if(isAdmin)
                {
                   _bindings.ButtonLabel.text = _localization.GetLocalizedString("group_raids.group_user_exit_button");
                    // Clearing first stops repeated UpdateView calls from stacking handlers on the
                    // reused button.
                    _bindings.Button.onClick.RemoveAllListeners();
                    _bindings.Button.onClick.AddListener(OnAdminLeaveButtonClicked);
                }
                else
                {
                    _bindings.ButtonLabel.text = _localization.GetLocalizedString("group_raids.group_user_kick_button");
                    _bindings.Button.onClick.RemoveAllListeners();
                    _bindings.Button.onClick.AddListener(OnUserKickButtonClicked);
                }
            }
            else
            {
                _bindings.Button.gameObject.SetActive(false);
            }
        }

        #endregion

        #region Private

        private void OnInfoButtonClick()
        {
            // An id that does not parse as a long is ignored and opens nothing.
            if(long.TryParse(UserModel.Id, out var userIdNum))
            {
                _characterInfoLauncher.LaunchCharacterInfo(userIdNum);
            }
        }

        private void OnAdminLeaveButtonClicked()
        {
            _dataProvider.LeaveGroup(data =>
            {
                // An empty or "0" error code counts as success.
                if(!string.IsNullOrEmpty(data.Error) && data.Error != "0")
                {
                    _messageDisplay.ShowMessage(data.Error);
                }
                else
                {
                    // The refresh is requested before OnLeaved fires.
                    _currentPlayerModelUpdater.UpdateCurrentPlayerModel();
                    OnLeaved?.Invoke();
                }
            });
        }

        private void OnUserKickButtonClicked()
        {
            _dataProvider.KickFromGroup(UserModel.Id, data =>
            {
                if(!string.IsNullOrEmpty(data.Error) && data.Error != "0")
                {
                    _messageDisplay.ShowMessage(data.Error);
                }
                else
                {
                    OnKicked?.Invoke();
                }
            });
        }

        #endregion
    }
}
