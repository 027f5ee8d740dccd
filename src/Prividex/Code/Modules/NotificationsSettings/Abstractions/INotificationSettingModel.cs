/*
 * A named notification toggle with a settable enabled flag and change event.
 */
using System;


namespace Prividex.Code.Modules.NotificationsSettings.Abstractions
{
	public interface INotificationSettingModel
	{
		string Name { get; }
		bool IsEnabled { get; set; }
		event Action OnEnableChange;
	}
}
