/*
 * Root notification settings model, giving the temporary-effects section directly and a group list
 * through GetAllGroupsModels.
 */
using System.Collections.Generic;


namespace Prividex.Code.Modules.NotificationsSettings.Abstractions
{
	public interface INotificationsSettingsModel
	{
		ITemporaryEffectsNotificationsSettingsModel TemporaryEffectsNotificationsSettingsModel { get; }
		List<INotificationsSettingsGroupModel> GetAllGroupsModels();
	}
}
