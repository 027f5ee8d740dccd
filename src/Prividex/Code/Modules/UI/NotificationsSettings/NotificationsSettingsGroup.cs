/*
 * Presents one settings group. It spawns a row per setting and recomputes the group's combined
 * flag on each setting change. Toggling the group writes its value to every setting.
 */
using System.Linq;
using Prividex.Code.Modules.NotificationsSettings.Abstractions;
using UnityEngine;
using UnityEngine.Events;

namespace Prividex.Code.Modules.UI.NotificationsSettings
{
	internal class NotificationsSettingsGroup : MonoBehaviour
	{
		[SerializeField]
		private UnityEvent<string> OnSetTitle;
		
		[SerializeField]
		private NotificationSetting settingPrefab;

		[SerializeField]
		private Transform settingsContainer;

		[SerializeField]
		private UnityEvent<bool> OnEnabledStateChange;

		
		private INotificationsSettingsGroupModel groupModel;

		internal void Run(INotificationsSettingsGroupModel groupModel)
		{
			this.groupModel = groupModel;
			OnSetTitle.Invoke(groupModel.Title);
			
			foreach (var settingModel in groupModel.Settings)
			{
				// Subscribes before the row's own Run, so the group flag is wired up before any
				// row exists.
				settingModel.OnEnableChange += UpdateEnabledState;
				var setting = Instantiate(settingPrefab, settingsContainer);
				setting.Run(settingModel);
			}
			UpdateEnabledState();
		}

		private void UpdateEnabledState()
		{
			// All is true for an empty list, so a group with no settings reports enabled.
			bool allEnabled = groupModel.Settings.All((settingModel => settingModel.IsEnabled));
			OnEnabledStateChange.Invoke(allEnabled);
		}

		public void SetChildrenEnabledState(bool isEnabled)
		{
			groupModel.Settings.ForEach((setting) => setting.IsEnabled = isEnabled);
		}
	}
}
