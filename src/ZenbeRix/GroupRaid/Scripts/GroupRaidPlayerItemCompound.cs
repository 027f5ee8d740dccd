/*
 * Shows one group member's row in the raid group window and handles its kick, private-message and
 * info buttons. Callers pass data through UpdateView. It stores the models but draws only after
 * Start has run and while the object is active. Start and OnEnable then redraw from the stored
 * models. A kick request that succeeds raises OnKicked, and a server error is shown as a message.
 */
using System;

using ZenbeRix.Common;
using ZenbeRix.Common.Universal;
using Prividex.Code.Common.Abstractions.PlayerData;
using Prividex.Code.Modules.UI.Management.Abstractions;
using TMPro;
using VelroLix;
using VelroLix.Chat;
using UnityEngine;
using UnityEngine.UI;

namespace ZenbeRix.GroupRaid.Scripts
{
    public class GroupRaidPlayerItemCompound
        : MonoBehaviour
    {
        #region Serialized

        [SerializeField]
        private GroupRaidPlayerItemBindings _bindings;

        #endregion

        #region State

        /// <summary>
        /// Set at the end of Start, after the labels and listeners are in place. UpdateView does
        /// not draw until this is true.
        /// </summary>
        private bool _isStarted;

        #endregion

        #region Properties

        public User UserModel { get; set; }
        public Group GroupModel { get; set; }

        #endregion

        #region Actions

        /// <summary>
        /// Invoked only when the kick response has no error. With no listener, the null-conditional
        /// call does nothing.
        /// </summary>
        public Action OnKicked;

        #endregion

        #region Lifecycle

        private void Start()
        {
            _bindings.ButtonLabel.text = Shortcuts.Localization.GetLocalizedString("group_raids.group_user_kick_button");
            _bindings.OnlineStatusIconHint.Text = Shortcuts.Localization.GetLocalizedString("Mail.ico_online");
            _bindings.OfflineStatusIconHint.Text = Shortcuts.Localization.GetLocalizedString("Mail.ico_offline");
            _bindings.InfoButtonHint.Text = Shortcuts.Localization.GetLocalizedString("LocationClient.UIInterface_userinfoButton");
            _bindings.PrivateMsgButtonHint.Text = Shortcuts.Localization.GetLocalizedString("Chat.menu_privat");

            // Listeners are added here because Start runs once per component. Adding them in
            // OnEnable would stack duplicate handlers on each re-enable.
            _bindings.Button.onClick.AddListener(OnUserKickButtonClicked);
            _bindings.PrivateMsgButton.onClick.AddListener(OnPrivateMsgButtonClick);
            _bindings.InfoButton.onClick.AddListener(OnInfoButtonClick);

            _isStarted = true;

            if (UserModel != null && GroupModel != null)
            {
                UpdateView(UserModel, GroupModel);
            }
        }

        /// <summary>
        /// Redraws on re-enable, because UpdateView calls made while inactive only stored the
        /// models. On first enable Start has not run yet, so UpdateView returns early and Start
        /// draws instead.
        /// </summary>
        private void OnEnable()
        {
            if (UserModel != null && GroupModel != null)
            {
                UpdateView(UserModel, GroupModel);
            }
        }

        #endregion

        #region Logic

        /// <summary>
        /// The models are stored before the early return, so a later Start or OnEnable can draw
        /// them.
        /// </summary>
        public void UpdateView(User userModel, Group groupModel)
        {
            UserModel = userModel;
            GroupModel = groupModel;

            if (!_isStarted || !isActiveAndEnabled)
            {
                return;
            }

            // adjust name column width

            var maxNameWidth = 0f;

            // Every member's nick is measured, not only this row's, so all rows get the same name
            // width. For example, widths 80.4 and 95.7 give 95.7, which becomes (int)95 + 1 = 96,
            // just above the measured text.
            GroupModel.Users.ForEach(user => {
                maxNameWidth = Math.Max(maxNameWidth, _bindings.Name.GetPreferredValues(user.Nick).x);
            });

            _bindings.NameRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, (int)maxNameWidth + 1);

            // set content

            var isLeader = UserModel.Id == GroupModel.Creator;
            // isLeader says whether this row's user created the group. isActiveUserLeader says
            // whether the local player did. Both decide whether the kick button is shown.
            var isActiveUserLeader = Shortcuts.CurrentPlayer.GetPlayerModel().PlayerId == GroupModel.Creator;

            _bindings.Rank.text = Shortcuts.Localization.GetLocalizedString(isLeader ? "group_raids.group_user_leader" : "group_raids.group_user_member");
            _bindings.Name.text = UserModel.Nick;
            // An Online value other than "1" or "0" hides both icons.
            _bindings.OnlineStatusIcon.SetActive(UserModel.Online == "1");
            _bindings.OfflineStatusIcon.SetActive(UserModel.Online == "0");
            // Ready markers appear only while StateId is "2". ReadyStatus "0", "2" and "1" select
            // the unknown, canceled and accepted marker, and any other value shows none.
            _bindings.UnknownStatus.SetActive(GroupModel.StateId == "2" && UserModel.ReadyStatus == "0");
            _bindings.CanceledStatus.SetActive(GroupModel.StateId == "2" && UserModel.ReadyStatus == "2");
            _bindings.AcceptedStatus.SetActive(GroupModel.StateId == "2" && UserModel.ReadyStatus == "1");
            // Kicking is offered only to the group's creator, never on the creator's own row, and
            // only while StateId is "0" or "1".
            _bindings.Button.gameObject.SetActive(isActiveUserLeader && !isLeader && (GroupModel.StateId == "0" || GroupModel.StateId == "1"));
        }

        private void OnPrivateMsgButtonClick()
        {
            // The chat User takes an int id, so the Id is cast to int.
            var action = new ContextMenuAction(ContextMenuActionType.sendPrivateMessage, new VelroLix.Chat.User(UserModel.Nick, (int)UserModel.Id));

            _bindings.ActionsEmitter.Publish(action);
        }

        private void OnInfoButtonClick()
        {
            Shortcuts.CharacterInfoLauncher.LaunchCharacterInfo(UserModel.Id);
        }

        private void OnUserKickButtonClicked()
        {
            // Sends the member's id as kick_uid. The reply is parsed as ErrorRoot and passed to
            // OnUserKickButtonRequested.
            LoadingUtils.Get<ErrorRoot>($"xml/groups.php?mode=kick_user&kick_uid={UserModel.Id}", OnUserKickButtonRequested);
        }

        private void OnUserKickButtonRequested(ErrorRoot data)
        {
            if (data.HasError)
            {
                Shortcuts.MessageDisplay.ShowMessage(data.Error);
            }
            else
            {
                OnKicked?.Invoke();
            }
        }

        #endregion
    }
}
