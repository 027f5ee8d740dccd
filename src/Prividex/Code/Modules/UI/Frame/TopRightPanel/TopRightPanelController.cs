/*
 * Connects the top-right panel view to the game model, settings and exit flow. Start resolves the
 * game model provider and waits one frame. It then hands the model to the sibling
 * TopRightPanelView and subscribes to both the Sounds and Music settings. The single all-sounds
 * checkbox mirrors those two settings and writes both when toggled. The exit button is shown and
 * handled everywhere except the Windows editor, where the view hides it and shows its spacer.
 */
using System.Collections;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.GameModel;
using Prividex.Code.Common.Interfaces.PlayerData;
using Prividex.Code.Common.Interfaces.Settings;
using Prividex.Code.Common.Interfaces.UI.YesNoWindow;
using UnityEngine;

namespace Prividex.Code.Modules.UI.Frame.TopRightPanel
{
	public class TopRightPanelController : com.rensavik.Unity.Converged.ConvergedMonoBehaviour
	{
		private ISettings settings;
		private Modules.UI.Frame.TopRightPanel.TopRightPanelView view;

		#region Mono Behaviour
		IEnumerator Start()
		{
			IGameModelProvider gameModelProvider = Convergence.Ask<IGameModelProvider>();
			yield return null;

			settings = Convergence.Ask<ISettings>();
			IGameModel gameModel = gameModelProvider.GetGameModel();
			
			view = GetComponent<TopRightPanelView>();
			view.SetModels(gameModel);

			settings.AddSettingChangeHandler(BoolSettings.Sounds, HandleSoundOrMusicSettingChange);
			settings.AddSettingChangeHandler(BoolSettings.Music, HandleSoundOrMusicSettingChange);

			UpdateAllSoundsToggleCheckbox();
			
			if(Application.platform != RuntimePlatform.WindowsEditor)
			{
				view.ExitButtonEnabled = true;
				view.OnExitButtonClick += HandleExitButtonClick;
			}
			else
			{
				view.ExitButtonEnabled = false;
			}
			view.OnSoundCheckboxToggled += HandleAllSoundsCheckboxToggled;
		}
		#endregion

		private void UpdateAllSoundsToggleCheckbox()
		{
			// Example: Music off and Sounds on still checks the box; it is unchecked only when
			// both are off.
			bool soundValue = settings.GetSetting(BoolSettings.Music) || settings.GetSetting(BoolSettings.Sounds);
			view.SetAllSoundsToggleState(soundValue);
		}

		private void HandleSoundOrMusicSettingChange(bool o)
		{
			UpdateAllSoundsToggleCheckbox();
		}

		private void HandleAllSoundsCheckboxToggled(bool value)
		{
			// If the settings report these writes, the refresh goes through SetIsOnWithoutNotify,
			// so this handler is not re-entered.
			settings.SetSetting(BoolSettings.Sounds, value);
			settings.SetSetting(BoolSettings.Music, value);
		}

		private void HandleExitButtonClick()
		{
			IRawLocalizationDataProvider rawLocalizationDataProvider = Convergence.Ask<IRawLocalizationDataProvider>();
			// With localization ready, the player confirms in a yes/no window before WebGL logs
			// out or other platforms quit. Without it, logout happens at once with no prompt.
			if(rawLocalizationDataProvider.IsReady)
			{
				string messageText = rawLocalizationDataProvider.GetLocalizedString("common.exit_game");
				string yesText = rawLocalizationDataProvider.GetLocalizedString("buttons.follow");
				string noText = rawLocalizationDataProvider.GetLocalizedString("buttons.close");
				Convergence.Ask<IYesNoWindow>().Show(messageText, yesText, noText, () => {
					if(Application.platform == RuntimePlatform.WebGLPlayer)
					{
						Convergence.Ask<ILogoutPerformer>().LogoutByInGameCrossButton();
					}
					else
					{
						Application.Quit();
					}
				});
			}
			else
			{
				Convergence.Ask<ILogoutPerformer>().LogoutByInGameCrossButton();
			}
		}
	}
}
