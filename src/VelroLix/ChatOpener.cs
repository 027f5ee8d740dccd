/*
 * Loads the chat configuration from the server once the HTTP server reports it is initialized,
 * publishes it to a shared value and then spawns the chat-and-player-list UI. The desktop or
 * mobile prefab is picked by touch mode and stretched to fill the chat container. Other
 * components, such as the player-list model, read their request URLs from the published value, so
 * it is published before the UI is created.
 */
using Prividex;
using Prividex.Code.Common;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.UI;
using Prividex.Code.Common.Interfaces.UI.YesNoWindow;
using Prividex.Code.Common.Xml;
using System;
using System.Linq;
using System.Xml.Serialization;
using VelroLix;
using VelroLix.XmlModels.GamePhpChat;
using UnityEngine;
using UnityEngine.Networking;
using UniRx;

namespace VelroLix
{
	public class ChatOpener : com.rensavik.Unity.Converged.ConvergedMonoBehaviour
	{
		/// <summary>
		/// Relative path; it is appended to the main host URL.
		/// </summary>
		[SerializeField] string _gamePhpChatAddress = "game.php?mode=xml&flName=chat";
		[SerializeField] GameObject _chatAndListOfPlayersDesktopPrefab;
		[SerializeField] GameObject _chatAndListOfPlayersMobilePrefab;
		[SerializeField] HttpServer _httpServer;

		[SerializeField] GamePhpChatValue _gamePhpChatValue;
		IMainHostNameProvider mainProvider;
		XmlDataProvider xmlProvider;



		protected override void Awake ()
		{
			base.Awake ();
			mainProvider = Convergence.Ask<IMainHostNameProvider> ();
			xmlProvider = Convergence.Ask<XmlDataProvider> ();
		}

		private void Start ()
		{
			// Each true value from IsInitialized starts another fetch, which also creates another
			// UI instance.
			_httpServer.IsInitialized.Where (v => v).Subscribe (_ =>
			{
				// cache: false asks the provider for a fresh copy instead of a stored one.
				xmlProvider.FetchAsync (mainProvider.GetMainHostUrl () + _gamePhpChatAddress,
				url =>
				{
					var xml = new XmlSerializer (typeof (Root));
					VelroLix.XmlModels.GamePhpChat.Root z = (Root) xml.Deserialize (url.CreateReader ());
					_gamePhpChatValue.Publish (z);
					GameObject chatContainer = Convergence.Ask<IChatContainerProvider> ().GetChatContainer ();
					GameObject obj = Instantiate (Prividex.Code.Common.ApplicationConfig.IsTouchMode ? _chatAndListOfPlayersMobilePrefab : _chatAndListOfPlayersDesktopPrefab);
					obj.PutUnder (chatContainer, true);
					RectTransform rectTransform = obj.GetComponent<RectTransform> ();
					// Zero offsets on both corners make the instance fill its parent's anchored
					// area.
					rectTransform.offsetMin = Vector2.zero;
					rectTransform.offsetMax = Vector2.zero;
				},
				error =>
				{
					Debug.LogError ("ChatOpener: XML document  failed to load, sorry. " + error);
				},
				cache: false);
			});
		}
	}
}
