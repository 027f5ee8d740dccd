/*
 * Binds one notification setting model to a UI row: the name and enabled flag go out through
 * serialized events, the flag is resent on every model change, and ChangeEnabledState writes the
 * flag back.
 */
using Prividex.Code.Modules.NotificationsSettings.Abstractions;
using UnityEngine;
using UnityEngine.Events;

namespace Prividex.Code.Modules.UI.NotificationsSettings
{
	internal class NotificationSetting : MonoBehaviour
	{
		[SerializeField]
		private UnityEvent<string> OnSetName;

		[SerializeField]
		private UnityEvent<bool>   OnSetEnabled;



		private INotificationSettingModel model;

		/// <summary>
		/// Must run before ChangeEnabledState, since that method reads the model assigned here.
		/// </summary>
		internal void Run(INotificationSettingModel settingModel)
		{
			model = settingModel;

			model.OnEnableChange += () => OnSetEnabled.Invoke(model.IsEnabled);
			OnSetName.Invoke(model.Name);
			OnSetEnabled.Invoke(model.IsEnabled);
		}

		public void ChangeEnabledState(bool isEnabled)
		{
			model.IsEnabled = isEnabled;
		}
	}
}
