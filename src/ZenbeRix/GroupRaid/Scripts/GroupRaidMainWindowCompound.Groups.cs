using System.Collections.Generic;
using ZenbeRix.Common.Universal;

namespace ZenbeRix.GroupRaid.Scripts
{
    /// <summary>
    /// The group list of the main raid window: a row per group from the pool, reloaded after each of a row's actions;
    /// the countdown until the player may go again; closing held while the player stands confirmed.
    /// </summary>
    public partial class GroupRaidMainWindowCompound
    {
        private void UpdateGroupsVew()
        {
            var groups = _groupsModel.Group ?? new List<Group>();
            _bindings.View.SetActive(true);
            _bindings.RaidBusyCount.text = _groupsModel.BusyCount + "/" + _groupsModel.FullCount;
            _bindings.NoGroupsGameObject.SetActive(groups.Count == 0);
            _bindings.GroupsGameObject.SetActive(groups.Count > 0);

            if (_pool == null)
                _pool = new LocalPool<GroupRaidGroupItemCompound>(_bindings.GroupItem, _bindings.GroupContent.transform);
            _pool.SetShowingAmount(groups.Count);
            for (var i = 0; i < groups.Count; i++)
            {
                var item = _pool.BusyList[i];
                item.OnJoined = item.OnDeclined = item.OnReadyCheckStarted = item.OnReadyCheckFailed = item.OnReadyCheckCanceled =
                    item.OnLeaved = item.OnStartedRaid = item.OnConfirmed = item.OnKicked = item.OnStateTimerFinished = LoadGroupsData;
                item.UpdateView(groups[i], _groupsModel);
            }

            _isExitAllowed = CheckWindowCloseAvailable();
            _bindings.CloseButton.SetActive(_isExitAllowed);

            StopAllCoroutines();
            if (_groupsModel.ExpireTime > 0)
            {
                UpdateExpireTimeLabel();
                StartCoroutine(CoroutineUtils.CreateTimer(DecreaseExpire));
            }
            else
                _bindings.CreateRaidButtonLabel.text = Shortcuts.Localization.GetLocalizedString("group_raids.create_group");
        }
    }
}
