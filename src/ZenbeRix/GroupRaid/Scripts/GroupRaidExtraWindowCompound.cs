/*
 * Drives a raid window that shows either a create-group panel or a ready-check message, depending
 * on Mode. Mode and the model or text properties may be set before Start. Start hides every panel,
 * fills the localized labels, wires the buttons once and then renders the current mode. A create
 * button builds a groups request from the raid's rule id, and the response either shows an error
 * message or closes the window.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ZenbeRix.Common.PublicAccess;
using ZenbeRix.Common.Universal;
using com.rensavik.Unity.Convergence.Abstractions;
using Prividex.Code.Common.Abstractions.UI;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using Prividex.Code.Common.EnumsAndConstants.Item;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace ZenbeRix.GroupRaid.Scripts {
	public class GroupRaidExtraWindowCompound : MonoBehaviour, IGroupRaidExtraWindow, ICloseCallUiResponder {
		[SerializeField] private AbstractConvergence _convergence;
		[SerializeField] private GroupRaidExtraWindowBindings _bindings;
		private IHTMLPopupStarter _popupStarter;
		private RaidExtraWindowMode _mode;
		/// <summary>
		/// Stays false until Start has resolved the popup starter and set the static labels, so
		/// Mode changes made before then are only stored.
		/// </summary>
		private bool _isStarted;

		public RaidExtraWindowMode Mode {
			get { return _mode; }
			set {
				_mode = value;
				if (_isStarted) {
					UpdateView();
				}
			}
		}
		/// <summary>
		/// RaidsModel and GroupsModel are read only in GroupMode, and DataText and DataButtonLabel
		/// only in WindowMode, so they must be set before that mode is rendered.
		/// </summary>
		public RaidsRoot RaidsModel { get; set; }
		public GroupsRoot GroupsModel { get; set; }
		public string DataText { get; set; }
		public string DataButtonLabel { get; set; }

		private void Start() {
			_popupStarter = _convergence.Ask<IHTMLPopupStarter>();
			_bindings.CreateGroupView.SetActive(false);
			_bindings.CheckReadyView.SetActive(false);
			_bindings.LookingForPlayersView.SetActive(false);
			// Listeners are added here, and Start runs once, so each button gets a single handler.
			UpdateStaticView();
			_isStarted = true;
			// With None, every panel stays hidden.
			if (Mode != RaidExtraWindowMode.None) {
				UpdateView();
			}
		}

		public void RespondToCloseCall() {
			if (Mode == RaidExtraWindowMode.WindowMode) {
				_popupStarter.Hide();
			}
			else {
				Shortcuts.UIManager.CloseUiInstance(gameObject);
			}
		}
		
		private void UpdateStaticView() {
			_bindings.CreateGroupLabel.text = Shortcuts.Localization.GetLocalizedString("group_raids.create_group_window_create_group");
			_bindings.StartedGroupsLabel.text = Shortcuts.Localization.GetLocalizedString("group_raids.create_group_window_started_groups");
			_bindings.CostLabel.text = Shortcuts.Localization.GetLocalizedString("group_raids.create_group_window_cost");
			_bindings.CreateOpenGroupButtonLabel.text = Shortcuts.Localization.GetLocalizedString("group_raids.create_group_window_open_group_button");
			_bindings.CreateCloseGroupButtonLabel.text = Shortcuts.Localization.GetLocalizedString("group_raids.create_group_window_open_close_button");
			_bindings.CheckReadyTitle.text = Shortcuts.Localization.GetLocalizedString("group_raids.create_group_window_ready_check_title");
			_bindings.CreateOpenGroupButton.onClick.AddListener(() => OnCreateGroupButtonClicked(false));
			_bindings.CreateCloseGroupButton.onClick.AddListener(() => OnCreateGroupButtonClicked(true));
			_bindings.CheckReadyCloseButton.onClick.AddListener(RespondToCloseCall);
		}

		/// <summary>
		/// Panels are only switched on here, so a panel shown for an earlier mode stays active
		/// after Mode changes.
		/// </summary>
		private void UpdateView() {
			if (!_isStarted) {
				return;
			}

			if (_mode == RaidExtraWindowMode.GroupMode) {
				_bindings.RaidName.text = RaidsModel.Title;
				// A BusyCount of 3 and a FullCount of 10 give the text 3/10.
				_bindings.StartedGroupsCount.text = GroupsModel.BusyCount + "/" + GroupsModel.FullCount;
				UpdateCostView();
				_bindings.CreateGroupView.SetActive(true);
			}
			if (_mode == RaidExtraWindowMode.WindowMode) {
				_bindings.CheckReadyDescription.text = DataText;
				_bindings.CheckReadyCloseButtonLabel.text = DataButtonLabel;
				_bindings.CheckReadyView.SetActive(true);
			}
		}

		private void UpdateCostView() {
			_bindings.CostWallet.gameObject.SetActive(OtherUtils.UpdateWallet(_bindings.CostWallet, GroupsModel));
			if (!string.IsNullOrEmpty(GroupsModel.PriceArtId)) {
				SetArticuleMoney(GroupsModel.PriceArtId, _bindings.CostItem.Item);
				// The count is set right away, while the item model arrives later through the
				// fetch callback.
				_bindings.CostItem.CountValue = GroupsModel.PriceValue;
				_bindings.CostItem.gameObject.SetActive(true);
			}
			else {
				_bindings.CostItem.gameObject.SetActive(false);
			}
		}
		
		private void SetArticuleMoney(string id, AbstractItem item) {
			// Convert.ToInt64 throws on an id that is not a whole number.
			Int64[] needArtIds = { Convert.ToInt64(id) };
			Shortcuts.ItemsInfoProvider.FetchItemModelsForItemArticuleIds(needArtIds, (List<IItemModel> itemsData) => {
				// An empty result leaves the item's model as it was; when several models come
				// back, only the first is used.
				if (itemsData.Count > 0) {
					item.Model = itemsData[0];
					item.Model.AddTag(ItemTags.AT_WINDOW_VIEW);
				}
			}, false);
		}
		
		private void OnCreateGroupButtonClicked(bool isClosed) {
			var builder = new StringBuilder();
			// For rule id 42 and a closed group, the path becomes
			// xml/groups.php?mode=create&rule_id=42&invisible.
			builder.Append("xml/groups.php?mode=create&rule_id=");
			builder.Append(RaidsModel.Id);
			if (isClosed) {
				builder.Append("&");
				builder.Append("invisible");
			}
			LoadingUtils.Get<ErrorRoot>(builder.ToString(), OnCreateGroupRequestDone, null, false);
		}

		private void OnCreateGroupRequestDone(ErrorRoot data) {
			if (data.HasError) {
				Shortcuts.MessageDisplay.ShowMessage(data.Error);
				return;
			}
			// On success the window closes through the UI manager even in WindowMode, unlike
			// RespondToCloseCall; on error it stays open.
			Shortcuts.UIManager.CloseUiInstance(gameObject);
		}
	}
}
