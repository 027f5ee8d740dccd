/*
 * Narrows a group's Settings to typed toggles through `new`, so implementers provide both Settings
 * properties, which need not return one list.
 */
using System.Collections.Generic;


namespace Prividex.Code.Modules.NotificationsSettings.Abstractions
{
	public interface ITemporaryEffectsNotificationsSettingsGroupModel : INotificationsSettingsGroupModel
	{
		new List<ITemporaryEffectNotificationSettingModel> Settings { get; }
	}
}
