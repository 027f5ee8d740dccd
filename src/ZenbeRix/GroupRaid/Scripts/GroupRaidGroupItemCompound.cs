/*
 * Renders one raid group as a list entry and sends the group actions the local player can take. An
 * owner sets GroupModel and GroupsModel or calls UpdateView, but drawing waits until Start has run
 * and the object is active, so models given earlier are drawn by Start or OnEnable. UpdateView
 * finds the local player across all groups, fills one pooled row per group member, restarts the
 * countdown on the group's Expire, and shows only the buttons that fit the group's StateId and the
 * player's role. Each button sends one request and reports success through a public Action field.
 */
using System;
using ZenbeRix.Common.Universal;
using TMPro;
using UnityEngine;

namespace ZenbeRix.GroupRaid.Scripts
{
    public class GroupRaidGroupItemCompound : MonoBehaviour
    {
        /// <summary>
        /// These are public delegate fields rather than events, so assigning one replaces any
        /// earlier handler. Most are raised only after the matching request returns without an
        /// error; OnStateTimerFinished comes from the countdown, and OnKicked is handed on to the
        /// member rows.
        /// </summary>
        public Action OnJoined;
        public Action OnDeclined;
        public Action OnReadyCheckStarted;
        public Action OnReadyCheckFailed;
        public Action OnReadyCheckCanceled;
        public Action OnLeaved;
        public Action OnStartedRaid;
        public Action OnConfirmed;
        public Action OnKicked;
        public Action OnStateTimerFinished;
        
        [SerializeField] private GroupRaidGroupItemBindings _bindings;
        /// <summary>
        /// Set once Start has run. Until then UpdateView only stores its models, because the labels
        /// and click listeners are set up in Start.
        /// </summary>
        private bool _isStarted;
        
        private LocalPool<GroupRaidPlayerItemCompound> _pool;

        public Group GroupModel { get; set; }
        public GroupsRoot GroupsModel { get; set; }

        /// <summary>
        /// Static labels and listeners are set before _isStarted becomes true, and Start runs once
        /// per component, so each click listener is added once.
        /// </summary>
        private void Start()
        {
            UpdateStaticView();
            _isStarted = true;

            if (GroupModel != null && GroupsModel != null)
                UpdateView(GroupModel, GroupsModel);
        }

        /// <summary>
        /// Redraws on re-activation because UpdateView skips drawing while the component is
        /// disabled. Before Start, _isStarted is still false, so this call only stores the models
        /// again.
        /// </summary>
        private void OnEnable()
        {
            if (GroupModel != null && GroupsModel != null)
                UpdateView(GroupModel, GroupsModel);
        }

        private void UpdateStaticView()
        {
            _bindings.CostLabel.text = Shortcuts.Localization.GetLocalizedString("group_raids.group_cost_label");
            _bindings.JoinButtonLabel.text = Shortcuts.Localization.GetLocalizedString("group_raids.group_join_button");
            _bindings.StartReadyCheckButtonLabel.text = Shortcuts.Localization.GetLocalizedString("group_raids.group_start_button");
            _bindings.ExitButtonLabel.text = Shortcuts.Localization.GetLocalizedString("group_raids.group_exit_button");
            _bindings.StartRaidButtonLabel.text = Shortcuts.Localization.GetLocalizedString("group_raids.group_start_raid_button");
            _bindings.ConfirmButtonLabel.text = Shortcuts.Localization.GetLocalizedString("group_raids.group_confirm_button");
            _bindings.CancelButtonLabel.text = Shortcuts.Localization.GetLocalizedString("group_raids.group_cancel_button");
            
            _bindings.JoinButton.onClick.AddListener(OnJoinButtonClick);
            _bindings.StartReadyCheckButton.onClick.AddListener(OnStartReadyCheckButtonClick);
            _bindings.ExitButton.onClick.AddListener(OnExitButtonClick);
            _bindings.StartRaidButton.onClick.AddListener(OnStartRaidButtonClick);
            _bindings.ConfirmButton.onClick.AddListener(OnConfirmButtonClick);
            _bindings.CancelButton.onClick.AddListener(OnCancelButtonClick);
        }

        public void UpdateView(Group groupModel, GroupsRoot groupsModel)
        {
            GroupModel = groupModel;
            GroupsModel = groupsModel;
            
            // The models are kept even when drawing is skipped, so Start or OnEnable can draw them
            // later.
            if (!_isStarted || !isActiveAndEnabled)
                return;

            // The scan below fills four lookups: the player's row in any group, the row when the
            // player created the group being scanned, the row inside this item's group, and the
            // row inside this group when creatorUserModel is already set. The StateId branches use
            // the last one for creator buttons and the third for any member.
            User creatorUserModel = null;
            User currentGroupUserModel = null;
            User currentGroupUserModelOnCurrentGroup = null;
            User currentGroupUserModelOnCurrentGroupUser = null;
            
            var playerId = Shortcuts.CurrentPlayer.GetPlayerModel().PlayerId;
            
            foreach (var group in GroupsModel.Group)
                foreach (var user in group.Users)
                    if (user.Id == playerId)
                    {
                        currentGroupUserModel = user;
                        
                        if (playerId == group.Creator)
                            creatorUserModel = user;

                        if (group.Id == GroupModel.Id)
                        {
                            currentGroupUserModelOnCurrentGroup = user;
                            
                            if (creatorUserModel != null)
                                currentGroupUserModelOnCurrentGroupUser = user;
                        }

                        // Ends only the inner loop. The outer loop still visits every group, so a
                        // player found in several groups keeps the values from the last match.
                        break;
                    }
            
            _bindings.Background.color = currentGroupUserModelOnCurrentGroup != null ? _bindings.PlayerGroupColor : _bindings.NonPlayerGroupColor;
            _bindings.GroupName.text = GroupModel.Title;
            _bindings.CheckReadyLabel.text = GroupModel.State;

            // Stops the previous countdown so that only one timer decrements Expire. Without this,
            // each redraw would add another timer and the count would fall faster.
            StopAllCoroutines();
            // Changes the Group object itself. For example, Expire 30 becomes 31 and is shown, and
            // the timer's first DecreaseExpire call brings it back to 30.
            GroupModel.Expire += 1;
            UpdateCheckReadyCountLabel();
            StartCoroutine(CoroutineUtils.CreateTimer(DecreaseExpire));

            int userCount = GroupModel.Users == null ? 0 : GroupModel.Users.Count;

            if (_pool == null)
                _pool = new LocalPool<GroupRaidPlayerItemCompound>(_bindings.PlayerItem,
                    _bindings.PlayerContent.transform);
            
            // After this call BusyList is indexed from 0 to userCount - 1, so the pool must then
            // hold at least userCount busy items. With no users, no rows are filled.
            _pool.SetShowingAmount(userCount);

            for (int i = 0; i < userCount; i++)
            {
                _pool.BusyList[i].UpdateView(GroupModel.Users[i], GroupModel);
                // Copies the delegate held at this moment. Assigning OnKicked later does not reach
                // rows drawn earlier, so set it before calling UpdateView.
                _pool.BusyList[i].OnKicked = OnKicked;
                _pool.BusyList[i].gameObject.SetActive(true);
            }

            // Every optional control is hidden first, and each state branch turns on only its own
            // subset. A StateId other than "0" to "3" leaves them all hidden and LockGroup as it
            // was.
            _bindings.CostGroup.SetActive(false);
            _bindings.JoinButton.gameObject.SetActive(false);
            _bindings.StartReadyCheckButton.gameObject.SetActive(false);   
            _bindings.ExitButton.gameObject.SetActive(false);
            _bindings.StartRaidButton.gameObject.SetActive(false);
            _bindings.ConfirmButton.gameObject.SetActive(false);
            _bindings.CancelButton.gameObject.SetActive(false);

            if (GroupModel.StateId == "0")
            {
                if (currentGroupUserModel != null)
                {
                    if (currentGroupUserModelOnCurrentGroupUser != null)
                    {
                        // The label depends on capacity. With BusyCount 5 and FullCount 5 the
                        // queue key is used; with 4 of 5 the start key is used.
                        _bindings.StartReadyCheckButtonLabel.text =
                            Shortcuts.Localization.GetLocalizedString(GroupsModel.BusyCount == GroupsModel.FullCount
                            ? "group_raids.group_to_queue_button" 
                            : "group_raids.group_start_button");
                        _bindings.StartReadyCheckButton.gameObject.SetActive(true);    
                    }

                    // A player who is in another group sees no Exit here; only members of this
                    // group do.
                    _bindings.ExitButton.gameObject.SetActive(currentGroupUserModelOnCurrentGroup != null);
                }
                else if (groupModel.Invisible != "1")
                {
                    // Cost is shown only to a player in no group, and only for groups not marked
                    // invisible. Join also waits until the shared ExpireTime is zero or below.
                    UpdateCostView();
                    _bindings.CostGroup.SetActive(true);

                    if (GroupsModel.ExpireTime <= 0)
                    {
                        _bindings.JoinButton.gameObject.SetActive(true);
                    }
                }
                
                // The lock covers an invisible group for anyone outside it, including players who
                // are in other groups.
                _bindings.LockGroup.SetActive(groupModel.Invisible == "1" && currentGroupUserModelOnCurrentGroup == null);
            }
            else if (GroupModel.StateId == "1")
            {
                // Cancel goes only to the creator row; Exit goes to any member, including the
                // creator.
                _bindings.CancelButton.gameObject.SetActive(currentGroupUserModelOnCurrentGroupUser != null);
                _bindings.ExitButton.gameObject.SetActive(currentGroupUserModelOnCurrentGroup != null);

                _bindings.LockGroup.SetActive(groupModel.Invisible == "1" && currentGroupUserModelOnCurrentGroup == null);
            }
            else if (GroupModel.StateId == "2")
            {
                if (currentGroupUserModelOnCurrentGroupUser != null)
                {
                    // The creator gets Confirm while ReadyStatus is "0" and Start raid otherwise.
                    // Cancel stays visible either way.
                    _bindings.ConfirmButton.gameObject.SetActive(
                        currentGroupUserModelOnCurrentGroupUser.ReadyStatus == "0");
                    _bindings.StartRaidButton.gameObject.SetActive(
                        currentGroupUserModelOnCurrentGroupUser.ReadyStatus != "0");
                    _bindings.CancelButton.gameObject.SetActive(true);
                }
                else if (currentGroupUserModelOnCurrentGroup != null)
                {
                    // Other members see Confirm and Exit together only while ReadyStatus is "0".
                    // Once it changes, both disappear.
                    _bindings.ConfirmButton.gameObject.SetActive(currentGroupUserModelOnCurrentGroup.ReadyStatus ==
                                                                 "0");
                    _bindings.ExitButton.gameObject.SetActive(currentGroupUserModelOnCurrentGroup.ReadyStatus ==
                                                              "0");
                }
                
                _bindings.LockGroup.SetActive(groupModel.Invisible == "1" && currentGroupUserModelOnCurrentGroup == null);
            }
            else if(GroupModel.StateId == "3")
            {
                // Only Exit is offered in this state, and only to members.
                _bindings.ExitButton.gameObject.SetActive(currentGroupUserModelOnCurrentGroup != null);
                
                _bindings.LockGroup.SetActive(groupModel.Invisible == "1" && currentGroupUserModelOnCurrentGroup == null);
            }
        }

        /// <summary>
        /// Called by the timer started in UpdateView. For example, Expire 1 drops to 0, the label
        /// is updated, OnStateTimerFinished fires and the timer stops. Any value at or below zero
        /// after the decrement fires it the same way.
        /// </summary>
        private void DecreaseExpire()
        {
            GroupModel.Expire--;
            
            UpdateCheckReadyCountLabel();
            
            if (GroupModel.Expire <= 0)
            {
                OnStateTimerFinished?.Invoke();
                
                // Stopping after the event keeps it from firing again on later ticks.
                StopAllCoroutines();
            }
        }
        
        private void UpdateCheckReadyCountLabel()
        {
            _bindings.CheckReadyCount.text = TimeUtils.Format(GroupModel.Expire);
        }

        private void UpdateCostView()
        {
            // The wallet entry is shown only when UpdateWallet returns true for the groups model.
            _bindings.CostWallet.gameObject.SetActive(OtherUtils.UpdateWallet(_bindings.CostWallet, GroupsModel));

            // A priced article gets its item model loaded asynchronously: the count is set now,
            // and the model arrives later in the callback. Without an article id, the item slot is
            // hidden.
            if (!string.IsNullOrEmpty(GroupsModel.PriceArtId))
            {
                SetArticuleMoney(GroupsModel.PriceArtId, _bindings.CostItem.Item);
                _bindings.CostItem.CountValue = GroupsModel.PriceValue;
                _bindings.CostItem.gameObject.SetActive(true);
            }
            else
            {
                _bindings.CostItem.gameObject.SetActive(false);
            }
        }

        private void SetArticuleMoney(string id, Prividex.Code.Common.Abstractions.UI.ItemWorks.Item.AbstractItem item)
        {
            // Convert.ToInt64 throws FormatException for a non-numeric id and OverflowException
            // beyond the long range, before any fetch starts.
            long[] idList = { Convert.ToInt64(id) };
            Shortcuts.ItemsInfoProvider.FetchItemModelsForItemArticuleIds(idList, itemsData =>
            {   
                // The fetch completes later. Unity's overloaded == reports a destroyed component
                // or item as null, so the callback returns instead of touching a dead object.
                if (this == null || gameObject == null || item == null) return;

                // Only the first returned model is used. An empty result leaves the item's model
                // unchanged.
                if (itemsData.Count > 0)
                {
                    item.Model = itemsData[0];
                    item.Model.AddTag(Prividex.Code.Common.EnumsAndConstants.Item.ItemTags.Currency);
                }
            });        
        }

        /// <summary>
        /// Only the join request carries this group's Id; the other requests send no group id.
        /// </summary>
        private void OnJoinButtonClick()
        {
            LoadingUtils.Get<ErrorRoot>("xml/groups.php?mode=add_user&gr_id=" + GroupModel.Id, OnJoinRequested);
        }
        
        /// <summary>
        /// On error the message is shown and no event fires. Nothing here redraws after success, so
        /// the view changes only when UpdateView is called again.
        /// </summary>
        private void OnJoinRequested(ErrorRoot data)
        {
            if (data.HasError)
            {
                Shortcuts.MessageDisplay.ShowMessage(data.Error);
            }
            else
            {
                OnJoined?.Invoke();
            }
        }

        private void OnStartReadyCheckButtonClick()
        {
            LoadingUtils.Get<ErrorRoot>("xml/groups.php?mode=prepair", OnStartReadyCheckRequested);
        }
        
        /// <summary>
        /// Unlike the other callbacks, a failed start also raises OnReadyCheckFailed, so the owner
        /// hears of both outcomes.
        /// </summary>
        private void OnStartReadyCheckRequested(ErrorRoot data)
        {
            if (data.HasError)
            {
                Shortcuts.MessageDisplay.ShowMessage(data.Error);
                OnReadyCheckFailed?.Invoke();
            }
            else
            {
                OnReadyCheckStarted?.Invoke();
            }
        }

        private void OnExitButtonClick()
        {
            LoadingUtils.Get<ErrorRoot>("xml/groups.php?mode=destroy", OnExitRequested);
        }
        
        private void OnExitRequested(ErrorRoot data)
        {
            if (data.HasError)
            {
                Shortcuts.MessageDisplay.ShowMessage(data.Error);
            }
            else
            {
                OnLeaved?.Invoke();
            }
        }

        private void OnStartRaidButtonClick()
        {
            LoadingUtils.Get<ErrorRoot>("xml/groups.php?mode=start", OnStartRaidRequested);
        }
        
        private void OnStartRaidRequested(ErrorRoot data)
        {
            if (data.HasError)
            {
                Shortcuts.MessageDisplay.ShowMessage(data.Error);
            }
            else
            {
                OnStartedRaid?.Invoke();
            }
        }

        private void OnConfirmButtonClick()
        {
            LoadingUtils.Get<ErrorRoot>("xml/groups.php?mode=ready", OnConfirmRequested);
        }
        
        private void OnConfirmRequested(ErrorRoot data)
        {
            if (data.HasError)
            {
                Shortcuts.MessageDisplay.ShowMessage(data.Error);
            }
            else
            {
                OnConfirmed?.Invoke();
            }
        }

        private void OnCancelButtonClick()
        {
            LoadingUtils.Get<ErrorRoot>("xml/groups.php?mode=prepair_cancel", OnCancelRequested);
        }   
        
        /// <summary>
        /// Serves the Cancel button in both states that show it, for the creator only.
        /// </summary>
        private void OnCancelRequested(ErrorRoot data)
        {
            if (data.HasError)
            {
                Shortcuts.MessageDisplay.ShowMessage(data.Error);
            }
            else
            {
                OnReadyCheckCanceled?.Invoke();
            }
        }
    }
}
