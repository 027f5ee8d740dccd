/*
 * Shows or hides the chat and player-list panels around login and logout. After login, each pair
 * of minimized and maximized views is switched so exactly one of the pair is active, chosen by its
 * stored flag. After logout, all four views and the smiles window are hidden.
 */
using ZenbeRix.Common.Smiles.Scripts;
using com.rensavik.Unity.Converged;
using Prividex.Code.Common.Interfaces;
using UnityEngine;

namespace VelroLix.Chat
{
	public class LogoutBehaviourController : ConvergedMonoBehaviour, ILogoutResponder, ILogInResponder
	{
		[SerializeField] private GameObject _chatMinView;
		[SerializeField] private GameObject _chatMaxView;
		[SerializeField] private GameObject _playersMinView;
		[SerializeField] private GameObject _playersMaxView;
		[SerializeField] private SmilesSelectionWindowCompound _smilesView;

		[SerializeField] private BoolReactiveStatefulValue _chatIsMinimized;
		[SerializeField] private BoolReactiveStatefulValue _listIsMinimizedValue;

		public void RespondAfterLogIn()
		{
			// A true flag shows the min view and hides the max view.
			_chatMinView.SetActive(_chatIsMinimized.Value);
			_chatMaxView.SetActive(!_chatIsMinimized.Value);

			_playersMinView.SetActive(_listIsMinimizedValue.Value);
			_playersMaxView.SetActive(!_listIsMinimizedValue.Value);
		}

		public void RespondAfterLogout()
		{
			_chatMinView.SetActive(false);
			_chatMaxView.SetActive(false);

			_playersMinView.SetActive(false);
			_playersMaxView.SetActive(false);

			_smilesView.SetActive(false);
		}
	}
}
