/*
 * Wires chat trade actions and game state changes to the trade windows and the server requests
 * behind them. When the game state switches to one of three trade states, it opens the matching UI
 * once. A chat context-menu "tradeinv" action shows a confirmation dialog and, on yes, posts an
 * invite form over HTTP. Accepting the last invite pulls an action.php link out of the newest
 * invite chat message and fetches it relative to the main host. After a request completes, the
 * game state checker is asked to re-evaluate, and the preloader dialog is closed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using com.rensavik.Unity.Converged;
using Prividex.Code.Common;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.GameState;
using Prividex.Code.Common.Interfaces.UI;
using Prividex.Code.Modules.UI.Management.Abstractions;
using Prividex.Code.Common.Interfaces.UI.MessageDisplay;
using Prividex.Code.Common.Xml;
using VelroLix.XmlModels.Text;
using VelroLix.Chat;
using VelroLix.Markup;
using UniRx;
using UnityEngine;

namespace VelroLix
{
    public class Tradehooks : ConvergedMonoBehaviour
    {
        
        [SerializeField] private HttpServer _httpServer;
        [SerializeField] private StringValue _httpHost;

        [SerializeField] private ExecuteTradeDialogWindow _executeDialogWindowPrefab;
        
        [SerializeField] private ExecutedTradeWindow _executedWindowPrefab;
        
        [SerializeField] private ChatEmulator _chatEmulator;
        
        [SerializeField] private StringValue _heroNick;
        
        [SerializeField] private ChatContextMenuActionReactiveStatelessValue _chatActions;
        [SerializeField] private ChatMessageLinkReactiveStatelessValue _chatMessageLinkOnMouseClick;

        /// <summary>
        /// Handles to opened UIs; while one still refers to a live GameObject, entering its state
        /// again opens no second copy, and once Unity destroys it the == null check passes and a
        /// new one opens.
        /// </summary>
        private GameObject _tradeUiRef;

        private GameObject _starjevshikUiRef;
        private GameObject _spellTreeUiRef;
        private GameObject _drillingUiRef;

        /// <summary>
        /// Finds "action.php" followed by an optional run of URL characters whose last one must be
        /// a word or path character, so trailing punctuation such as a quote or '&gt;' is left out;
        /// for "href=action.php?acode=x&amp;id=5&gt;" the match is "action.php?acode=x&amp;id=5".
        /// </summary>
        private readonly Regex urlRegex = new Regex(@"action.php([\w.,@?^=%&:\/\[\]~+#-]*[\w@?^=%&\/~+#-])?", RegexOptions.IgnoreCase);

        private IMainHostNameProvider mainProvider;
        private XmlDataProvider xmlProvider;

        protected override void Awake()
        {
            base.Awake();
            mainProvider = Convergence.Ask<IMainHostNameProvider>();
            xmlProvider = Convergence.Ask<XmlDataProvider>();
        }

        private IEnumerator Start()
        {
            // Defers the subscriptions below by one frame.
            yield return null;
            
            var gameStateChangeNotifier = Convergence.Ask<IGameStateChangeNotifier>();
            gameStateChangeNotifier.OnGameStateChange += onGameStateChange;

            // Only the "tradeinv" menu action is handled; every other action type is ignored.
            _chatActions.OnNext += action =>
            {
                if (action.Type == ContextMenuActionType.tradeinv)
                {
                    Debug.Log($"tradeinv");
                    WantToTradeInvite(action.Target);
                }
            };
            _chatMessageLinkOnMouseClick.ReactiveValue.Subscribe(onLinkClick);
        }

        private void onLinkClick(MarkupLinkBase link)
        {
        }

        /// <summary>
        /// Each of the three trade states maps to its own UI; the previous state is not consulted,
        /// and states outside these three do nothing.
        /// </summary>
        private void onGameStateChange(GameStates stateWas, GameStates stateNow)
        {
            if (stateNow == GameStates.Trade)
            {
                if (_tradeUiRef == null)
                {
                    var uiManager = Convergence.Ask<IUiManager>();
                    _tradeUiRef = uiManager.OpenArbitraryUi(Uis.Trade);
                }
            }
            
            if (stateNow == GameStates.AutoTrade)
            {
                if (_starjevshikUiRef == null)
                {
                    var uiManager = Convergence.Ask<IUiManager>();
                    _starjevshikUiRef = uiManager.OpenArbitraryUi(Uis.SPIRIT_COLLECTOR);
                }
            }
            
            if (stateNow == GameStates.IncreaseStatsTrade)
            {
                if (_drillingUiRef == null)
                {
                    var uiManager = Convergence.Ask<IUiManager>();
                    _drillingUiRef = uiManager.OpenArbitraryUi(Uis.CustomDrillingWithInventory);
                }
            }
        }

        private void OnDestroy()
        {
            // If the notifier can no longer be found, unsubscription is skipped.
            var gameStateChangeNotifier = Convergence.Ask<IGameStateChangeNotifier>();
            if (gameStateChangeNotifier == null) return;
            gameStateChangeNotifier.OnGameStateChange -= onGameStateChange;
        }
        
        /// <summary>
        /// Opens the invite preloader and shows the confirmation with the target's nick; the server
        /// request is sent only when the user confirms.
        /// </summary>
        public void WantToTradeInvite(Chat.User target)
        {
            var uiManager = Convergence.Ask<IUiManager>();
            var dialog = uiManager.OpenArbitraryUi(Uis.PreloaderTradeInvite);

            // Closes the preloader dialog; it is shared by the cancel button and the end of a
            // successful HTTP reply.
            Action onClose = () =>
            {
                if (dialog != null) uiManager.CloseUiInstance(dialog);
            };

            Action yesCallback = () =>
            {
                string url = _httpHost.Value + "/action.php";
                Debug.Log($"trade invite url = {url}");

                // The server reads these as form fields; "nick" is the local hero, and
                // "param[nick]" and "id" identify the invited user.
                var parameters = new Dictionary<string, object>();
                parameters.Add("param[nick]", target.Nick);
                parameters.Add("tab", 1);
                parameters.Add("oppositeRace", false);
                parameters.Add("showForm", 1);
                parameters.Add("acode", "tradeinv");
                parameters.Add("nick", _heroNick.Value);
                parameters.Add("newClient", 1);
                // The race field is sent only when the target carries extended user data.
                if (target != null && target is ExtendedUser) parameters.Add("race", ((ExtendedUser)target).Race);
                parameters.Add("id", target.Id);

                _httpServer.PostRequestStringObservable(url, parameters)
                    .Subscribe(answer =>
                    {
                        Debug.Log($"trade invite answer: {answer}");

                        // A reply that passes the XML error check and parses as Root has its text
                        // shown, unless it contains the fixed success word; a reply that passes
                        // but does not parse skips the message and still triggers the state check.
                        if (XmlExtentions.NoXmlError(answer, true))
                        {
                            if (XmlExtentions.CanToXml<Root>(answer))
                            {
                                var model = XmlExtentions.ToXml<Root>(answer);
                                if (!model.Text.Contains("Выполнено"))
                                {
                                    var messageDisplay = Convergence.Ask<IMessageDisplay>();
                                    messageDisplay.ShowMessage(model.Text);
                                }
                            }
                            var checker = Convergence.Ask<IGameStateChangeChecker>();
                            checker.CheckGameStateChange();
                        }
                        // The preloader closes after any reply that reaches this handler; on a
                        // request exception only the exception message is shown, and onClose is
                        // not called.
                        onClose.Invoke();
                    }, ex =>
                    {
                        Convergence.Ask<IMessageDisplay>().ShowMessage(ex.Message);
                    });
            };

            dialog.GetComponent<ExecuteTradeDialogWindow>().Show(target.Nick, yesCallback, onClose);
        }

        private void showOkWindow()
        {
            var dialog = Instantiate(_executedWindowPrefab);

            Action yesCallback = () => Destroy(dialog.gameObject);

            dialog.Show(Convergence.Ask<IRawLocalizationDataProvider>().GetLocalizedString("formManager.done"), yesCallback);
        }

        public void WantToCancelTrade()
        {
            // A random rnd query value makes each cancel URL differ between calls, alongside the
            // Unix-time timestamp parameter.
            string urlString = $"xml/tradexml.php?rnd={UnityEngine.Random.Range(0, int.MaxValue)}";
            Debug.Log($"trade invite url = {urlString}");

            var parameters = new Dictionary<string, string>();
            parameters.Add("fl_request_timestamp", DateTimeExtensions.GetUnixTime().ToString());
            parameters.Add("t", "cancel");

            xmlProvider.FetchAsync($"{mainProvider.GetMainHostUrl()}{urlString}", parameters, (XDocument document) => {
                
            }, (string error) => {
                Debug.LogError($"Tradehooks: XML document  failed to load, sorry. {error}");
            });
        }

        public void WantToAccetLastTradeInvite()
        {
            // Empty or null content means no invite has arrived yet, so nothing is requested.
            var messageContent = _chatEmulator.GetLastMessageWithTradeInvite();

            if (string.IsNullOrEmpty(messageContent))
            {
                Debug.Log($"Не было пока инвайта!");
                return;
            }
            var match = urlRegex.Match(messageContent);
            // Only the first action.php link in the message is used, and it is passed on as a path
            // relative to the main host URL.
            if (match.Success) WantToAccetLastTradeInvite(match.Value);
            else Debug.Log($"В последнем мессадже ({messageContent}) не была найдена ссылка!");
        }

        /// <summary>
        /// Expects a relative path such as "action.php?...", because it is appended directly to the
        /// main host URL.
        /// </summary>
        public void WantToAccetLastTradeInvite(string url)
        {
            var uiManager = Convergence.Ask<IUiManager>();
            var dialog = uiManager.OpenArbitraryUi(Uis.PreloaderTradeInvite);

            Action onClose = () =>
            {
                if (dialog != null) uiManager.CloseUiInstance(dialog);
            };

            Action yesCallback = () => {

                Debug.Log($"trade accept url = {url}");

                xmlProvider.FetchAsync($"{mainProvider.GetMainHostUrl()}{url}", (XDocument xDocument) => 
                {
                    var checker = Convergence.Ask<IGameStateChangeChecker>();
                    checker.CheckGameStateChange();
                    
                    onClose.Invoke();
                }, (string error) => {
                    Debug.LogError($"Tradehooks: XML document  failed to load, sorry. {error}");

                    var checker = Convergence.Ask<IGameStateChangeChecker>();
                    checker.CheckGameStateChange();
                    
                    onClose.Invoke();
                }, false);
            };
            
            dialog.GetComponent<ExecuteTradeDialogWindow>().Show(Convergence.Ask<IRawLocalizationDataProvider>().GetLocalizedString("Chat.get_invitation"), yesCallback, onClose);
        }
    }
}
