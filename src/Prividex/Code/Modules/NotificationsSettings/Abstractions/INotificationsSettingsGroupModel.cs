/*
 * A titled group of notification toggles, exposed as a modifiable List.
 */
using System.Collections.Generic;


namespace Prividex.Code.Modules.NotificationsSettings.Abstractions
{
	public interface INotificationsSettingsGroupModel
	{
		string Title { get; }
		List<INotificationSettingModel> Settings { get; }
	}
}
