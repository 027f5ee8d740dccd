/*
 * A temporary-effects section whose GetGroups hides the base method with typed groups, while
 * GetSettingsPlanar returns typed toggles in a List.
 */
using System.Collections.Generic;


namespace Prividex.Code.Modules.NotificationsSettings.Abstractions
{
	public interface ITemporaryEffectsNotificationsSettingsModel : IParticularNotificationsSettingsModel
	{
		new List<ITemporaryEffectsNotificationsSettingsGroupModel> GetGroups();
		List<ITemporaryEffectNotificationSettingModel> GetSettingsPlanar();
	}
}
