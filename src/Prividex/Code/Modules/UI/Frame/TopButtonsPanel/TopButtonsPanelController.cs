/*
 * Drives the top button strip. It hides the strip in boot, login and battle states and switches
 * the mail button between read and unread looks as counts arrive. It shows a bonus marker and
 * turns shop, auction, smithy and slots clicks into XML fetches whose errors go to the error
 * display. Awake fixes a hidden, read-mail starting state. Start subscribes to game state changes,
 * resolves the loader and error display, then waits one frame before wiring buttons and applying
 * the current state. The player info button does no fetch and only raises OnPlayerInfoButtonClick.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.GameModel;
using Prividex.Code.Common.Interfaces.GameState;
using Prividex.Code.Common.Interfaces.UI.ErrorDisplay;
using Prividex.Code.Common.Interfaces.UI.Frame;
using Prividex.Code.Common.MyUnityUI;
using Prividex.Code.Common.Utils;
using Prividex.Code.Common.Xml;
using UnityEngine;

namespace Prividex.Code.Modules.UI.Frame.TopButtonsPanel
{
	public class TopButtonsPanelController : com.rensavik.Unity.Converged.ConvergedMonoBehaviour, IUnreadMailCountChangeResponder, IBonusAvailabilityChangeResponder, ITopButtonsClickNotifier
	{
		public event Action OnPlayerInfoButtonClick;
		private TopButtonsPanelBindings bindings;
		private short unreadMessagesNumber;
		private IGameModel gameModel;
		/// <summary>
		/// Game states in which every panel root element is deactivated; any state not listed shows
		/// them.
		/// </summary>
		private List<GameStates> invisibilityList;
		private XmlDataProvider xmlLoader;
		private IErrorDisplay errorDisplay;

		protected override void Awake()
		{
			base.Awake();
			bindings = GetComponent<TopButtonsPanelBindings>();
			// The bonus marker stays hidden until RespondToBonusAvailabilityChange reports a
			// bonus.
			bindings.HaveBonusIndicator.SetActive(false);

			invisibilityList = new List<GameStates>()
				{
					GameStates.BootLoaderScreen, 
					GameStates.LoginScreen, 
					GameStates.BattleInterface,
					GameStates.BattleVisual,
					GameStates.TutorialBattle
				};

			// unreadMessagesNumber is still 0 here, so UpdateMailButton shows the read look with
			// the count hidden.
			SetPanelElementsVisibility(false);
			UpdateMailButton();
		}

		IEnumerator Start()
		{
			// Only the new state is used; the previous state is ignored.
			Convergence.Ask<IGameStateChangeNotifier>().OnGameStateChange += (stateWas, stateNow) => UpdateVisibilityByGameState(stateNow);

			xmlLoader = Convergence.Ask<XmlDataProvider>();
			errorDisplay = Convergence.Ask<IErrorDisplay>();

			// Button listeners and the game model are set up only after this one-frame wait, so
			// clicks before then do nothing.
			yield return null;

			bindings.ShopButton.onClick.AddListener(HandleShopButtonClick);
			bindings.AuctionButton.onClick.AddListener(HandleAuctionButtonClick);
			bindings.SmithyButton.onClick.AddListener(HandleSmithyButtonClick);
			bindings.BugButton.onClick.AddListener(MakeBug);
			bindings.PlayerInfoButton.onClick.AddListener(() =>
				{
					// Raised only when there is at least one subscriber; with none, the click is
					// ignored.
					if(OnPlayerInfoButtonClick != null)
					{
						OnPlayerInfoButtonClick();
					}
				});
			bindings.SlotsAndDailyBonusesButton.onClick.AddListener(HandleSlotsAndDailyBonusesButtonClick);

			gameModel = Convergence.Ask<IGameModelProvider>().GetGameModel();

			// Applies the state current at this point rather than waiting for the next change
			// notification.
			GameStates gameState = gameModel.GameState;
			UpdateVisibilityByGameState(gameState);
		}

		/// <summary>
		/// Each of the four fetch handlers reads its link from gameModel at click time and shares
		/// the same success and error handlers.
		/// </summary>
		private void HandleSlotsAndDailyBonusesButtonClick()
		{
			xmlLoader.FetchAsync(gameModel.SlotsAndDailyBonusesLink, HandleGeneralSuccess, HandleGeneralError);
		}

		private void MakeBug()
		{
			Texture2D st = new Texture2D(1,1);
			UnityEngine.UI.RawImage smth2 = gameObject.AddComponent<UnityEngine.UI.RawImage>();
			smth2.texture = st;
			smth2.texture = null;
			this.Trace("#####", smth2.texture.width);
		}

		private void HandleSmithyButtonClick()
		{
			xmlLoader.FetchAsync(gameModel.SmithyLink, HandleGeneralSuccess, HandleGeneralError);
		}

		private void HandleAuctionButtonClick()
		{
			xmlLoader.FetchAsync(gameModel.AuctionLink, HandleGeneralSuccess, HandleGeneralError);
		}

		private void HandleShopButtonClick()
		{
			xmlLoader.FetchAsync(gameModel.ShopLink, HandleGeneralSuccess, HandleGeneralError);
		}

		/// <summary>
		/// A reply passes only when the root element's error attribute is exactly "0". A null
		/// document, missing root or missing attribute leaves error null, which also differs from
		/// "0", so ShowError is called with null.
		/// </summary>
		private void HandleGeneralSuccess(System.Xml.Linq.XDocument xDocument)
		{
			var errorAttribute = xDocument?.Root?.Attribute("error");
			string error = errorAttribute?.Value;

			if(error != "0")
			{
				Convergence.Ask<IErrorDisplay>().ShowError(error);
				return;
			}
		}

		/// <summary>
		/// The failure message from FetchAsync goes straight to the error display cached in Start.
		/// </summary>
		private void HandleGeneralError(string error)
		{
			errorDisplay.ShowError(error);
		}

		private void SetPanelElementsVisibility(bool isVisible)
		{
			bindings.ButtonsPanelRootElements.ForEach(o => o.SetActive(isVisible));
		}

		private void UpdateVisibilityByGameState(GameStates newGameState)
		{
			// Each state change also refreshes the mail button, so re-shown elements reflect the
			// latest unread count.
			SetPanelElementsVisibility(!invisibilityList.Contains(newGameState));
			UpdateMailButton();
		}

		public void RespondToMailCountChange(short unreadCount)
		{
			unreadMessagesNumber = unreadCount;
			UpdateMailButton();
		}

		private void UpdateMailButton()
		{
			// Example: a count of 3 shows the unread look, its count root and the text "3". A
			// count of 0 or below shows only the read look, though the field still receives the
			// number.
			bool unreadState = unreadMessagesNumber > 0;

			bindings.MailButtonReadState.SetActive(!unreadState);
			bindings.MailButtonUnreadState.SetActive(unreadState);
			bindings.UnreadCountRoot.SetActive(unreadState);

			bindings.UnreadCountField.text = unreadMessagesNumber.ToString();
		}

		public void RespondToBonusAvailabilityChange(bool isBonusAvailable)
		{
			bindings.HaveBonusIndicator.SetActive(isBonusAvailable);
		}

		internal static IEnumerator CheckLayoutGroupPadding()
		{
			GameObject layoutObject = new GameObject();
			MyVerticalLayoutGroup layoutGroup = layoutObject.AddComponent<MyVerticalLayoutGroup>();
			yield return null;

			Destroy(layoutObject);
			yield return null;

			layoutGroup.padding = new RectOffset(1, 2, 3, 4);
		}
	}
}
