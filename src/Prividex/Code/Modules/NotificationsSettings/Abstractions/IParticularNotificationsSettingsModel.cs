/*
 * A settings section exposing its groups, with an OnRepopulated event that listeners can use to
 * re-read them.
 */
using System.Collections.Generic;
using System;


namespace Prividex.Code.Modules.NotificationsSettings.Abstractions
{
	public interface IParticularNotificationsSettingsModel
	{
		event Action OnRepopulated;
		List<INotificationsSettingsGroupModel> GetGroups();
	}
}
