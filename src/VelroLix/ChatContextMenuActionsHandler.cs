/*
 * Carries out chat context-menu actions published through a reactive value. The info_new_window
 * action opens the player's info page in a new browser window. The incr_inv action asks for
 * confirmation and, on yes, posts an invitation request for the target player, shows any text the
 * server returns and then asks for a game-state check. The host and XML providers are resolved in
 * Awake, before Start subscribes.
 */
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.UI.YesNoWindow;
using Prividex.Code.Common.Interfaces.UI.MessageDisplay;
using Prividex.Code.Common.Xml;
using System.Collections.Generic;
using System.Xml.Serialization;
using VelroLix.Chat;
using UnityEngine;
using UnityEngine.Networking;
using VelroLix.XmlModels.Drill.InvitationAnswer;
using Prividex.Code.Common.Interfaces.GameState;
using UniRx;
namespace VelroLix
{
    public class ChatContextMenuActionsHandler : com.rensavik.Unity.Converged.ConvergedMonoBehaviour
	{
		[SerializeField] ChatContextMenuActionReactiveStatelessValue _menuActions;
		[SerializeField] StringValue _actionUrl;
		IMainHostNameProvider mainProvider;
		XmlDataProvider xmlProvider;
		protected override void Awake ()
		{
			base.Awake ();
			mainProvider = Convergence.Ask<IMainHostNameProvider> ();
			xmlProvider = Convergence.Ask<XmlDataProvider> ();
		}

		/// <summary>
		/// Set while an invitation request is in flight; confirmations made meanwhile send nothing.
		/// Both the success and the error callbacks clear it.
		/// </summary>
		private bool isActionSending = false;

		void Start ()
		{
			_menuActions.ReactiveValue.Subscribe (action =>
			{
				// Action types that match no case here are ignored.
				switch (action.Type)
				{
					case ContextMenuActionType.info_new_window:
					// Runs JavaScript in the hosting page; a null nick is sent as an empty escaped
					// value.
					Application.ExternalEval ($"window.open(\"{mainProvider.GetMainHostUrl()}/userinfo.php?nick={UnityWebRequest.EscapeURL(action.Target.Nick ?? "")}\")");
					break;
					case ContextMenuActionType.incr_inv:
					var localizator = Convergence.Ask<IRawLocalizationDataProvider> ();
					var yesNoPopup = Convergence.Ask<IYesNoWindow> ();

					yesNoPopup.Show (localizator.GetLocalizedString ("formManager.invite_encrustation"), localizator.GetLocalizedString ("buttons.follow"), localizator.GetLocalizedString ("buttons.close"),
					() =>
					{
						// The configured action URL is stored escaped and is appended to the main
						// host URL below.
						string actionUrl = UnityWebRequest.UnEscapeURL (_actionUrl.Value) ?? "";

						if (!isActionSending)
						{
							// With no target nothing is sent, and the in-flight flag stays clear.
							if (action.Target == null)
								return;
							var todos = new Dictionary<string, string> ();
							todos.Add ("id", action.Target.Id.ToString ());
							todos.Add ("acode", "incr_inv");
							todos.Add ("nick", action.Target.Nick);
							todos.Add ("showForm", "1");
							// The race field is read by casting the target to ExtendedUser.
							todos.Add ("race", ((int) (action.Target as ExtendedUser).Race).ToString ());
							todos.Add ("param[nick]", action.Target.Nick);
							todos.Add ("tab", "1");
							todos.Add ("newClient", "1");
							todos.Add ("oppositeRace", "false");

							this.isActionSending = true;
							xmlProvider.FetchAsync (mainProvider.GetMainHostUrl () + actionUrl, todos,
								xDocument =>
								{
									isActionSending = false;

									var xml = new XmlSerializer (typeof (Root));
									// Text is shown only when the server's answer has any; the
									// game-state check runs in either case.
									VelroLix.XmlModels.Drill.InvitationAnswer.Root z = (Root) xml.Deserialize (xDocument.CreateReader ());
									if (z.Text != null)
									{
										var messsageView = Convergence.Ask<IMessageDisplay> ();
										messsageView.ShowMessage (z.Text);
									}
									var stateChecker = Convergence.Ask<IGameStateChangeChecker>();
									stateChecker.CheckGameStateChange();
								},
								error =>
								{
									isActionSending = false;
									Debug.LogError ("ChatContextMenuActionsHandler: XML document  failed to load, sorry. " + error);
								});
						}
					},
					null);
					break;
				}
			});
		}
	}
}
