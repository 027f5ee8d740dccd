/*
 * Owns the top-right panel's widgets. It keeps the panel root hidden until a game model arrives,
 * then shows it in any state outside its invisibility list and re-checks on each state change.
 * Exit clicks and all-sounds checkbox changes are forwarded as events to the controller, which
 * pushes the checkbox state back without triggering them.
 */
using System;
using System.Collections.Generic;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Interfaces.GameModel;
using Prividex.Code.Common.Interfaces.PlayerData;
using UnityEngine;

namespace Prividex.Code.Modules.UI.Frame.TopRightPanel
{
	public class TopRightPanelView : MonoBehaviour
	{
		internal event Action OnExitButtonClick;
		internal event Action<bool> OnSoundCheckboxToggled;
		private IGameModel gameModel;
		private TopRightPanelBindings bindings;
		private IPlayerModel currentPlayerModel;
		private List<GameStates> invisibilityList;

		/// <summary>
		/// Setting shows the button and hides its spacer, or the reverse, so exactly one of the two
		/// is active; the getter reads only the button's own active flag.
		/// </summary>
		internal bool ExitButtonEnabled
		{
			get
			{
				return bindings.ExitButton.gameObject.activeSelf;
			}
			set
			{
				bindings.ExitButton.gameObject.SetActive(value);
				bindings.ExitButtonAbsenceSpacer.SetActive(!value);
			}
		}
		
		private void Awake()
		{
			invisibilityList = new List<GameStates>()
				{
					GameStates.BootLoaderScreen, 
					GameStates.LoginScreen, 
					GameStates.Battle,
					GameStates.BattleVisual,
					GameStates.TutorialBattle
				};
			
			bindings = GetComponent<TopRightPanelBindings>();

			// Stays hidden from here until SetModels applies the current game state.
			bindings.PanelRoot.SetActive(false);

			bindings.ExitButton.onClick.AddListener(() =>
				{
					if(OnExitButtonClick != null)
					{
						OnExitButtonClick();
					}
				});

			bindings.AllSoundsCheckbox.onValueChanged.AddListener(value =>
				{
					if(OnSoundCheckboxToggled != null)
					{
						OnSoundCheckboxToggled(value);
					}
				});
		}

		public void SetModels(IGameModel newGameModel)
		{
			gameModel = newGameModel;
			gameModel.OnGameStateChange += UpdateRootVisibility;

			UpdateRootVisibility();
		}

		private void UpdateRootVisibility()
		{
			// Example: in BattleVisual the root is hidden; in any state absent from the list it is
			// shown.
			bindings.PanelRoot.SetActive(!invisibilityList.Contains(gameModel.GameState));
		}

		internal void SetAllSoundsToggleState(bool value)
		{
			// SetIsOnWithoutNotify keeps a sync from settings from raising OnSoundCheckboxToggled
			// and writing the settings back.
			bindings.AllSoundsCheckbox.SetIsOnWithoutNotify(value);
		}
	}
}
