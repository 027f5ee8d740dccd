/*
 * Extends the toggle contract with an integer KindId for each toggle.
 */
namespace Prividex.Code.Modules.NotificationsSettings.Abstractions
{
	public interface ITemporaryEffectNotificationSettingModel : INotificationSettingModel
	{
		int KindId { get; }
	}
}
