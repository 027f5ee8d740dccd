/*
 * Drives the game UI's top frame through the FrameBindings on the same GameObject. It hides or
 * shows the button panel according to game state, switches the mail button between its read and
 * unread looks, and toggles indicator badges from responder callbacks. Awake sets a hidden
 * starting look. Start subscribes to game-state and new-item changes, resolves services through
 * Convergence, waits one frame, then wires the button clicks and applies the current game state.
 * The shop, auction, smithy and slots buttons each fetch an XML document from a link on the game
 * model and share one success handler and one error handler.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using com.rensavik.Unity.Converged;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Interfaces.GameModel;
using Prividex.Code.Common.Interfaces.GameState;
using Prividex.Code.Common.Interfaces.UI.Frame;
using Prividex.Code.Modules.UI.Inventory.Abstractions;
using Prividex.Code.Common.Interfaces.UI.MessageDisplay;
using Prividex.Code.Common.Utils;
using Prividex.Code.Common.Xml;
using Prividex.Code.Modules.FullScreenController.Abstractions;
using Prividex.Code.Modules.Restart.RestartAbstractions;
using Prividex.Code.Modules.UI.Clans.Abstractions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Prividex.Code.Modules.UI.Frame
{
    public class FrameController : ConvergedMonoBehaviour,
        IUnreadMailCountChangeResponder,
        ITempShopAvailabilityChangeResponder, 
        IBonusAvailabilityChangeResponder, 
        INewsAvailabilityChangeResponder,
        ITopButtonsClickNotifier
    {
        public event Action OnPlayerInfoButtonClick;
        
        private FrameBindings bindings;
        private short unreadMessagesNumber;
        private IGameModel gameModel;
        private List<GameStates> invisibilityList;
        private XmlDataProvider xmlLoader;
        private IMessageDisplay messageDisplay;
        private INewInventoryItemsMarker newInventoryItemsMarker;

        protected override void Awake()
        {
            base.Awake();
            // FrameBindings must sit on the same GameObject, since every later step reads through
            // it; a missing component fails with a null reference on the next line.
            bindings = GetComponent<FrameBindings>();
            bindings.HaveBonusIndicator.SetActive(false);
            bindings.HaveNewsIndicator.SetActive(false);
            // Game states in which the whole button panel is hidden; any state not listed here
            // shows it.
            invisibilityList = new List<GameStates>
            {
                GameStates.Location,
                GameStates.MyProfile,
                GameStates.MessageInbox,
                GameStates.MessageOutbox,
                GameStates.FirstLogin
            };
            SetPanelElementsVisibility(false);
            // The panel starts hidden and unreadMessagesNumber is still 0, so the mail button
            // shows its read look, hides the count root and writes "0" until a count arrives.
            UpdateMailButton();
        }
        
        private IEnumerator Start()
        {
            // Every later game-state change reruns the panel visibility and mail-button update;
            // the previous-state argument is ignored.
            Convergence.Ask<IGameStateChangeNotifier>().OnGameStateChange += (_, stateNow) => UpdateVisibilityByGameState(stateNow);
            
            newInventoryItemsMarker = Convergence.Ask<INewInventoryItemsMarker>();
            // Subscribing before the first manual update lets the badge reflect both the current
            // list and later changes.
            newInventoryItemsMarker.OnChange += UpdateNewItemsIndicator;
            UpdateNewItemsIndicator();
            
            
            xmlLoader = Convergence.Ask<XmlDataProvider>();
            messageDisplay = Convergence.Ask<IMessageDisplay>();
            // Waits one frame, so the button listeners, the full-screen trigger and the first
            // visibility pass below take effect only from the next frame; until then the panel
            // keeps Awake's hidden state unless a game-state change arrives first.
            yield return null;

            bindings.ShopButton.onClick.AddListener(HandleShopButtonClick);
            bindings.AuctionButton.onClick.AddListener(HandleAuctionButtonClick);
            bindings.SmithyButton.onClick.AddListener(HandleSmithyButtonClick);
            bindings.BugButton.onClick.AddListener(MakeBug);
            bindings.ClansButton.onClick.AddListener(HandleClansButtonTrigger);
            // A click with no subscribers does nothing, because of the null-conditional invoke.
            bindings.PlayerInfoButton.onClick.AddListener(() => { OnPlayerInfoButtonClick?.Invoke(); });
            bindings.SlotsAndDailyBonusesButton.onClick.AddListener(HandleSlotsAndDailyBonusesButtonClick);

            bindings.ExitButtonRoot.SetActive(true);
            
            // The full-screen toggle is a PointerClick entry on the button's existing EventTrigger
            // rather than Button.onClick, and the controller is resolved anew on each click.
            var fullScreenTriggerEntry = new EventTrigger.Entry { eventID = EventTriggerType.PointerClick };
            fullScreenTriggerEntry.callback.AddListener(_ => Convergence.Ask<IFullScreenController>().ToggleFullScreen());
            bindings.FullScreenButton
                .GetComponent<EventTrigger>()
                .triggers
                .Add(fullScreenTriggerEntry);
            // The fetch handlers read their links from gameModel, which is assigned here in the
            // same frame as the click listeners above.
            gameModel = Convergence.Ask<IGameModelProvider>().GetGameModel();
            GameStates gameState = gameModel.GameState;
            UpdateVisibilityByGameState(gameState);
        }

        private void UpdateNewItemsIndicator()
        {
            // An empty list of new item ids hides the badge; one or more ids show it.
            bindings.HaveNewItemsIndicator.SetActive(newInventoryItemsMarker.GetNewItemsIdsList().Any());
        }


        private void HandleClansButtonTrigger()
        {
            IClans clans = Convergence.Ask<IClans>();
            // Works as a toggle: clicking while the clans view is open closes it, otherwise
            // ShowMyClanInfo opens it.
            if (clans.IsOpen)
            {
                clans.Close();
            }
            else
            {
                clans.ShowMyClanInfo();
            }
        }
        
        public void HandleRefreshButtonTrigger()
        {
            // Public and not wired in this class; it hands the whole restart to the IRestart
            // service.
            Convergence.Ask<IRestart>()
                .Restart();
        }

        private void HandleSlotsAndDailyBonusesButtonClick()
        {
            // Follows the same pattern as the shop, auction and smithy buttons; only the link read
            // from the game model differs.
            xmlLoader.FetchAsync(
                gameModel.SlotsAndDailyBonusesLink,
                HandleGeneralSuccess, HandleGeneralError
            );
        }

        private void MakeBug()
        {
            StartCoroutine(TestRaw());
        }

        private IEnumerator TestRaw()
        {
            var w = gameObject.AddComponent<RawImage>();

            w.texture = new Texture2D(1, 1);
            w.texture = null;

            this.Trace("#####", w.texture.width);
            yield break;
        }

        
        private void HandleSmithyButtonClick()
        {
            xmlLoader.FetchAsync(
                gameModel.SmithyLink,
                HandleGeneralSuccess, HandleGeneralError
            );
        }

        private void HandleAuctionButtonClick()
        {
            xmlLoader.FetchAsync(
                gameModel.AuctionLink,
                HandleGeneralSuccess, HandleGeneralError
            );
        }

        private void HandleShopButtonClick()
        {
            xmlLoader.FetchAsync(
                gameModel.ShopLink,
                HandleGeneralSuccess, HandleGeneralError
            );
        }

        private void HandleGeneralSuccess(System.Xml.Linq.XDocument xDocument)
        {
            // The null-conditionals turn a null document, a missing root or a missing attribute
            // into null. Any value other than "0", null included, goes to the message display: for
            // example, error="5" shows "5", while error="0" shows nothing.
            string responseCode = xDocument?.Root?.Attribute("error")?.Value;

            if (responseCode != "0")
            {
                Convergence.Ask<IMessageDisplay>().ShowMessage(responseCode);
            }
            // Runs whatever the error code was, so every successful fetch is followed by a
            // game-state check.
            Convergence.Ask<IGameStateChangeChecker>().CheckGameStateChange();
        }

        private void HandleGeneralError(string error)
        {
            // The fetch error text is shown unchanged, using the display resolved in Start.
            messageDisplay.ShowMessage(error);
        }
        
        

        private void SetPanelElementsVisibility(bool isVisible)
        {
            // Applies the same active flag to every root in the list.
            bindings.ButtonsPanelRootElements.ForEach(o => o.SetActive(isVisible));
        }

        private void UpdateVisibilityByGameState(GameStates newGameState)
        {
            // For example, MessageInbox is listed, so the panel hides, while an unlisted state
            // shows it; the mail button is refreshed on every change.
            SetPanelElementsVisibility(!invisibilityList.Contains(newGameState));
            UpdateMailButton();
        }

        public void RespondToMailCountChange(short unreadCount)
        {
            // The count is stored so that later refreshes triggered by game-state changes keep
            // showing it.
            unreadMessagesNumber = unreadCount;
            UpdateMailButton();
        }

        private void UpdateMailButton()
        {
            // With a count of 3, the read look hides, the unread look and count root show, and the
            // field gets "3". A count of 0 does the reverse, though the hidden field still gets
            // "0", and a negative count behaves like 0.
            var haveUnreadMessages = unreadMessagesNumber > 0;
            bindings.MailButtonReadState.SetActive(!haveUnreadMessages);
            bindings.MailButtonUnreadState.SetActive(haveUnreadMessages);
            bindings.UnreadCountRoot.SetActive(haveUnreadMessages);
            bindings.UnreadCountField.text = unreadMessagesNumber.ToString();
        }
        
        public void RespondToBonusAvailabilityChange(bool isBonusAvailable)
        {
            // The bonus, temp-shop and news badges each mirror the flag passed in; bonus and news
            // start hidden from Awake.
            bindings.HaveBonusIndicator.SetActive(isBonusAvailable);
        }

        public void RespondToTempShopAvailabilityChange(bool isTempShopAvailable)
        {
            bindings.HaveTempShopIndicator.SetActive(isTempShopAvailable);
        }
        
        public void RespondToNewsAvailabilityChange(bool isNewsAvailable)
        {
            bindings.HaveNewsIndicator.SetActive(isNewsAvailable);
        }
    }
}
