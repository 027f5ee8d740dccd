/*
 * Shows the Battle Chaos screen: on start it reads two links from the game model, fetches the
 * event info XML, fills the texts and requests two remote images. The panel and the global
 * preloader stay up until both image callbacks have run. The battle button sends a join request
 * and, once it succeeds, polls a start request every ten seconds until a reply carries a non-zero
 * error or a callback throws. Closing the screen calls the exit link and then asks for a game
 * state check. Destroying the component aborts pending image requests, hands loaded textures back
 * to the factory and ends the preloader if loading never finished.
 */
#nullable enable
using System;
using System.Collections;
using System.Linq;
using System.Xml.Linq;
using com.rensavik.Unity.Convergence.Abstractions;
using Prividex.Code.Abstractions.TexturesFactory;
using Prividex.Code.Common;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.UI;
using Prividex.Code.Common.Interfaces.UI.MessageDisplay;
using Prividex.Code.Abstractions.XmlLoader;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Interfaces.GameModel;
using Prividex.Code.Common.Interfaces.GameState;
using Prividex.Code.Modules.UI.Management.Abstractions;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace Prividex.Code.Modules.UI.BattleChaos
{
    /// <summary>
    /// Implements ICloseCallUiResponder so the UI manager can run the exit request when this screen
    /// is closed.
    /// </summary>
    internal class BattleChaosInstance : MonoBehaviour, ICloseCallUiResponder
    {
        #region Unity Fields
        
        [SerializeField] private AbstractConvergence? convergence;
        [SerializeField] private GameObject? root;
        [SerializeField] private GameObject? awaitRoot;
        [SerializeField] private RawImage? headerImage;
        [SerializeField] private RawImage? awaitImage;
        [SerializeField] private LayoutElement? headerImageLayoutElement;
        [SerializeField] private TextMeshProUGUI? titleField;
        [SerializeField] private TextMeshProUGUI? mainTextField;
        [SerializeField] private TextMeshProUGUI? rulesTextField;
        [SerializeField] private Button? toBattleButton;
        [SerializeField] private CanvasGroup? canvasGroup;
        /// <summary>
        /// Alpha used while await mode is off and the content accepts input.
        /// </summary>
        [SerializeField] private float canvasGroupInteractableAlpha;
        /// <summary>
        /// Alpha used while await mode is on, together with blocking raycasts.
        /// </summary>
        [SerializeField] private float canvasGroupNonInteractableAlpha;

        #endregion
        
        #region Private Fields

        private string? scriptUrl;

        private IXmlLoader? dataLoader;
        private IGlobalPreloader? preloader;
        private IMessageDisplay? messageDisplay;
        private ITexturesFactory? texturesFactory;

        /// <summary>
        /// Each image flag is set by its own texture callback; CheckAndGo compares the two flags
        /// before revealing the panel.
        /// </summary>
        private bool isAwaitImageLoaded;
        private bool isTitleImageLoaded;
        /// <summary>
        /// True from the preloader's LoadBegin in Start until LoadEnd in CheckAndGo, so OnDestroy
        /// can end a load that never completed.
        /// </summary>
        private bool isLoading;
        
        /// <summary>
        /// Holds the URL-escaped exit path from the game model; RespondToCloseCall unescapes it and
        /// prefixes the main host.
        /// </summary>
        private string exitLink;
        
        private string mainHostName;

        /// <summary>
        /// Request ids from the textures factory, kept so OnDestroy can abort downloads still in
        /// flight.
        /// </summary>
        private int titleTextureRequestId;
        private int awaitTextureRequestId;

        private string? staticsHostName;

        #endregion

        #region Unity Methods

        private void Start()
        {
            // The panel stays hidden until CheckAndGo sees both images, and await mode starts off.
            root!.SetActive(false);
            SetAwaitMode(false);

            mainHostName = convergence!.Ask<IMainHostNameProvider>().GetMainHostUrl();
            staticsHostName = convergence.Ask<IStaticsHostUrlProvider>().GetStaticsHostUrl();

            var gameModel = convergence.Ask<IGameModelProvider>().GetGameModel();
            // Collects the param elements under left_frame/fv; if any step is missing the list is
            // null and both links below become null.
            var paramsList = gameModel.RawData?.Root?.Element("left_frame")?.Element("fv")?.Elements("param")
                .ToList();

            var scriptLink = paramsList?.Find(element => element.Element("name")?.Value == "BattleChaosXml")
                ?.Element("value")?.Value;
            exitLink = paramsList?.Find(element => element.Element("name")?.Value == "ExitLnk")?.Element("value")?.Value;

            // A missing script link leaves scriptUrl as the bare main host, so later requests go
            // to host + "?t=info" and so on.
            scriptUrl = mainHostName + scriptLink;
            var url = scriptUrl + "?t=info";
            
            dataLoader = convergence.Ask<IXmlLoader>();
            preloader = convergence.Ask<IGlobalPreloader>();
            messageDisplay = convergence.Ask<IMessageDisplay>();
            texturesFactory = convergence.Ask<ITexturesFactory>();
            
            toBattleButton!.onClick.AddListener(HandleToBattleButtonTrigger);
            
            // This LoadBegin is balanced by LoadEnd in CheckAndGo, or in OnDestroy if the screen
            // goes away first.
            isLoading = true;
            preloader.LoadBegin();
            dataLoader.FetchAsync(url,
                xDocument =>
                {
                    var root = xDocument?.Root;
                    if (root is null)
                    {
                        throw new Exception("XDocument or its root is null, sorry.");
                    }
                    
                    var error = root.Attribute("error")?.Value;
                    // A missing error attribute or "0" counts as success; any other value is shown
                    // to the player as the message text.
                    if (error != null && error != "0")
                    {
                        messageDisplay.ShowMessage(error);
                        // The screen closes itself on a reported error, which runs OnDestroy and
                        // ends the preloader because isLoading is still true.
                        convergence.Ask<IUiManager>().CloseUiInstancesByType(Uis.BattleChaos);
                        return;
                    }
                
                    // Image paths are relative to the statics host; a missing attribute leaves
                    // only the host name.
                    var headerImagePath = staticsHostName + root.Attribute("pic")?.Value;
                    var awaitImagePath = staticsHostName + root.Attribute("pic_second_page")?.Value;
                
                    titleTextureRequestId = texturesFactory.GetRemoteTextureAsync(headerImagePath, HandleTitleImageLoaded);
                    awaitTextureRequestId = texturesFactory.GetRemoteTextureAsync(awaitImagePath, HandleAwaitImageLoaded);

                    titleField!.text = root.Element("title")?.Value;
                    mainTextField!.text = root.Element("description")?.Value;
                    rulesTextField!.text = root.Element("description_second_page")?.Value;
                },
                error =>
                {
                    // Transport failures get the generic connection message rather than the server
                    // text, then the screen closes the same way.
                    messageDisplay.ShowConnectionErrorMessage();
                    convergence.Ask<IUiManager>().CloseUiInstancesByType(Uis.BattleChaos);
                },
                false
            );
        }
        
        /// <summary>
        /// Runs the join request first; only a join reply with error "0" starts the polling
        /// coroutine that repeats the start request.
        /// </summary>
        private void HandleToBattleButtonTrigger()
        {
            SetAwaitMode(true);

            IEnumerator WaitAndStart()
            {
                // One WaitForSeconds instance is reused for every ten-second pause in the loop.
                var delay = new WaitForSeconds(10);

                // Polling has no exit of its own; it stops when a start reply stops all coroutines
                // or when the component is destroyed.
                while (true)
                {
                    dataLoader!.FetchAsync(scriptUrl + "?t=start",
                        xDocument =>
                        {
                            var error = xDocument?.Root?.Attribute("error")?.Value;
                            if (error is null)
                            {
                                StopAllCoroutines();
                                SetAwaitMode(false);
                                throw new Exception("Unexpected null error, sorry.");
                            }
                            // Error "0" means the battle has not started yet, so the loop waits
                            // and asks again; any other code ends await mode and shows the
                            // message.
                            if (error != "0")
                            {
                                StopAllCoroutines();
                                SetAwaitMode(false);
                                messageDisplay!.ShowMessage(error);
                            }
                        },
                        error =>
                        {
                            StopAllCoroutines();
                            SetAwaitMode(false);
                            throw new Exception("Could not start Battle Chaos, sorry. Error: " + error);
                        },
                        false
                        );

                    yield return delay;
                }
            }

            dataLoader!.FetchAsync(scriptUrl + "?t=join",
                xDocument =>
                {
                    var error = xDocument?.Root?.Attribute("error")?.Value;

                    // Unlike the info reply, the join reply must carry an error attribute; without
                    // one await mode is dropped and an exception is thrown.
                    if (error is null)
                    {
                        SetAwaitMode(false);
                        throw new Exception("Unexpected null error, sorry.");
                    }
                    
                    if (error != "0")
                    {
                        SetAwaitMode(false);
                        messageDisplay!.ShowMessage(error);
                    }
                    else
                    {
                        StartCoroutine(WaitAndStart());
                    }
                },
                error => throw new Exception("Could not join Battle Chaos, sorry. Error: " + error),
                false
            );
        }

        /// <summary>
        /// Await mode shows the waiting overlay, dims the content to the non-interactable alpha and
        /// stops it taking raycasts; turning it off reverses all three.
        /// </summary>
        private void SetAwaitMode(bool value)
        {
            awaitRoot!.SetActive(value);
            canvasGroup!.alpha = value ? canvasGroupNonInteractableAlpha : canvasGroupInteractableAlpha;
            canvasGroup.blocksRaycasts = !value;
        }

        private void HandleAwaitImageLoaded(Texture2D texture2D)
        {
            isAwaitImageLoaded = true;
            awaitImage!.texture = texture2D;
            awaitImage.SetNativeSize();
            CheckAndGo();
        }
        
        private void HandleTitleImageLoaded(Texture2D texture2D)
        {
            isTitleImageLoaded = true;
            // The layout element's minimum size is set to the texture's pixel size so the layout
            // reserves room for the header at full size.
            headerImageLayoutElement!.minWidth = texture2D.width;
            headerImageLayoutElement.minHeight = texture2D.height;
            
            headerImage!.texture = texture2D;
            headerImage.SetNativeSize();
            CheckAndGo();
        }

        /// <summary>
        /// Returns while exactly one image flag is set, so the preloader ends and the panel appears
        /// only when the second image callback runs.
        /// </summary>
        private void CheckAndGo()
        {
            if (isTitleImageLoaded != isAwaitImageLoaded)
            {
                return;
            }

            preloader!.LoadEnd();
            isLoading = false;
            root!.SetActive(true);
        }
        
        /// <summary>
        /// Aborts both texture requests and returns any texture already assigned, so the factory
        /// gets back what it handed out.
        /// </summary>
        private void OnDestroy()
        {
            if (texturesFactory is not null)
            {
                texturesFactory.AbortGetTexture(awaitTextureRequestId);
                texturesFactory.AbortGetTexture(titleTextureRequestId);
                if (headerImage != null && headerImage.texture != null)
                {
                    texturesFactory.ReturnTextureToFactory((Texture2D)headerImage.texture);
                }

                if (awaitImage != null && awaitImage.texture != null)
                {
                    texturesFactory.ReturnTextureToFactory((Texture2D)awaitImage.texture);
                }
            }
            
            if (isLoading)
            {
                preloader?.LoadEnd();
            }
        }
        
        #endregion

        public void RespondToCloseCall()
        {
            // The stored exit link is URL-escaped and relative, so it is unescaped and joined to
            // the main host before the request.
            var url = mainHostName + UnityWebRequest.UnEscapeURL(exitLink);
            dataLoader!.FetchAsync(url,
                _ => convergence!.Ask<IGameStateChangeChecker>().CheckGameStateChange(),
                error => throw new Exception("Could not exit Battle Chaos building, sorry. Error was: " + error),
                false
            );
        }
    }
}
