/*
 * Supplies the root settings model; callers can check IsReady or subscribe to OnReady before
 * calling GetModel.
 */
using System;


namespace Prividex.Code.Modules.NotificationsSettings.Abstractions
{
	public interface INotificationsSettingsModelProvider
	{
		event Action OnReady;
		bool IsReady	{ get; }
		INotificationsSettingsModel GetModel();
	}
}
