/*
 * Loads two XML documents from the game server, the main data and the top data, and turns each
 * into a data object that is passed to the caller's callback. The component registers itself with
 * the convergence container in Awake. The startup controller later calls ReadyUp, which resolves
 * the XML loader and starts a coroutine that waits for authentication, reads the host URL and then
 * raises OnReady. Both load methods build their request URLs from that host URL and use that
 * loader, so they work only after ReadyUp has finished. Results arrive asynchronously through the
 * loader's callbacks.
 */
using System;
using System.Collections;
using System.Linq;
using System.Xml.Linq;
using com.rensavik.Unity.Convergence.Abstractions;
using Prividex.Code.Common.Interfaces.MainData;
using UnityEngine;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.UI.MessageDisplay;
using Prividex.Code.Common.Utils;
using Prividex.Code.Abstractions.XmlLoader;
using UnityEngine.Networking;

namespace Prividex.Code.Modules.MainModule
{
// ReSharper disable once ClassNeverInstantiated.Global
// ReSharper disable once UnusedType.Global
// ReSharper disable once InconsistentNaming
    internal class MainDataProvider : MonoBehaviour, IMainDataProvider, IMustReadyOnApplicationStart
    {
        #region -- Fields

        /// <summary>
        /// Assigned in the Unity inspector. Awake dereferences it without a null check, so an unset
        /// reference throws at startup, while OnDestroy tolerates null.
        /// </summary>
        [SerializeField]
        private AbstractConvergence convergence;

        /// <summary>
        /// Resolved from the container in ReadyUp and null until then, so a load call made earlier
        /// would throw.
        /// </summary>
        private IXmlLoader xmlLoader;

        /// <summary>
        /// Set only near the end of ReadyUpCoroutine, after authentication is ready. Before that it
        /// is null, and interpolating null yields an empty string, so request URLs would start with
        /// just the path.
        /// </summary>
        private string hostUrl;
        
        #endregion


        #region -- Events

        /// <summary>
        /// Raised once by ReadyUpCoroutine, after IsReady becomes true. The startup controller
        /// subscribes before calling ReadyUp.
        /// </summary>
        public event Action OnReady;

        #endregion


#pragma warning disable 0067
        #region -- Properties

        public bool IsReady { get; private set; }
        
        #endregion
#pragma warning restore 0067


        #region -- Unity events

        private void Awake()
        {
            // Registering lets the startup controller's AskAll query for must-ready components
            // find this instance and call ReadyUp on it.
            convergence.Register(this);
        }


        private void OnDestroy()
        {
            convergence?.Unregister(this);
        }
        
        #endregion


        #region -- Interface implementation

        public void ReadyUp()
        {
            // The loader is resolved here rather than in Awake, so it is looked up only after all
            // scenes have loaded and registered their components.
            xmlLoader = convergence.Ask<IXmlLoader>();

            // Readiness finishes asynchronously: OnReady fires from the coroutine, possibly
            // several frames later.
            StartCoroutine(ReadyUpCoroutine());
        }
        
        #endregion


        #region -- Public methods

        /// <summary>
        /// Reads the main document's state attribute and its loader hint, then calls handler with a
        /// MainData. Failures of the fetch itself go to errorHandler.
        /// </summary>
        public void LoadMainDataAsync(Action<IMainData> handler, Action<string> errorHandler) {
            void ResponseHandler(XDocument xDocument) {

                // Walks root, then left_frame, then fv. If any step is missing, the
                // null-conditional chain yields null, and the lines below short-circuit to null
                // instead of throwing.
                XElement seVariablesContainerElement = xDocument?.Root?.Element("left_frame")?.Element("fv");
                // Picks the first param element whose name child is exactly "loaderhint"
                // (case-sensitive). Find returns null when none matches.
                XElement loaderHintElement = seVariablesContainerElement?.Elements("param")
                                                                        .ToList()
                                                                        .Find(element => element.Element("name")?.Value == "loaderhint");
            
                // For a param whose name is loaderhint and whose value is "Loading", this gives
                // "Loading". With no match, LoaderHintText stays null.
                string loaderHintText = loaderHintElement?.Element("value")?.Value;

                // RawData keeps the whole document so consumers can read fields not extracted
                // here. State comes from the root's state attribute.
                MainData mainData = new MainData {
                    RawData = xDocument,
                    State = xDocument?.Root?.Attribute("state")?.Value,
                    LoaderHintText = loaderHintText
                };

                // A document without a non-blank state attribute, including a null document, is
                // treated as unusable. Neither handler nor errorHandler is called; only an error
                // is logged.
                if (!string.IsNullOrWhiteSpace(mainData.State)) {
                    this.Trace(LogType.Log, "Main data loaded for", mainData.State);

                    handler(mainData);
                } else {
                    Debug.LogError("Ooi.");
                }
            }

            LoadMain(ResponseHandler, errorHandler);
        }

        
        private void LoadMain(Action<XDocument> responseHandler, Action<string> errorHandler)
        {
            // hostUrl is prepended as is, so any path separator must come from hostUrl itself. A
            // host URL ending in a slash yields that host followed by
            // game_unity.php?mode=xml&flName=main&v=2.
            string url = $"{hostUrl}game_unity.php?mode=xml&flName=main&v=2";

            xmlLoader.FetchAsync(url, responseHandler, errorHandler, false, true);
        }


        /// <summary>
        /// Fetches the top document and maps its named params onto a TopData. Unlike
        /// LoadMainDataAsync, a fetch failure is not reported to the caller but shown as a
        /// connection error message.
        /// </summary>
        public void LoadTopDataAsync(Action<ITopData> handler) {
            void ResponseHandler(XDocument xDocument) {
                TopData topData = new TopData {
                    RawData = xDocument
                };

                // Params live under root, then top, then fv. If any step is missing, paramElements
                // is null and the plain string properties below all end up null.
                XElement dataContainerElement = xDocument?.Root?.Element("top")?.Element("fv");
                var paramElements = dataContainerElement?.Elements("param").ToList();

                // Each lookup takes the first param with that exact name and reads its value
                // child. A missing param or value leaves the property null.
                topData.ShopLink = paramElements?.Find(element => element?.Element("name")?.Value == "ShopLnk")?.Element("value")?.Value;
                topData.ShopIconTimeShop = paramElements?.Find(element => element?.Element("name")?.Value == "ShopIconTimeShop")?.Element("value")?.Value;
                topData.ItemsInfoLink = paramElements?.Find(element => element?.Element("name")?.Value == "ItemsInfoLnk")?.Element("value")?.Value;
                topData.AuctionLink = paramElements?.Find(element => element?.Element("name")?.Value == "AucLink")?.Element("value")?.Value;
                topData.MigrationLink = paramElements?.Find(element => element?.Element("name")?.Value == "UnSocLink")?.Element("value")?.Value;
                topData.MigrationText = paramElements?.Find(element => element?.Element("name")?.Value == "UnSocText")?.Element("value")?.Value;
                topData.SmithyLink = paramElements?.Find(element => element?.Element("name")?.Value == "CraftLink")?.Element("value")?.Value;
                topData.ClanLink = paramElements?.Find(element => element?.Element("name")?.Value == "ClanLink")?.Element("value")?.Value;
                topData.MedalsLink = paramElements?.Find(element => element?.Element("name")?.Value == "medals")?.Element("value")?.Value;
                topData.SpellsLink = paramElements?.Find(element => element?.Element("name")?.Value == "spell")?.Element("value")?.Value;
                topData.ChatLink = paramElements?.Find(element => element?.Element("name")?.Value == "chat")?.Element("value")?.Value;
                topData.SlotsAndDailyBonusesLink = paramElements?.Find(element => element?.Element("name")?.Value == "SlotsLink")?.Element("value")?.Value;
                topData.FilesLink = paramElements?.Find(element => element?.Element("name")?.Value == "FilesUrl")?.Element("value")?.Value;
                topData.PreloaderStyle = paramElements?.Find(element => element?.Element("name")?.Value == "preloaderstyle")?.Element("value")?.Value;
                topData.Season = paramElements?.Find(element => element?.Element("name")?.Value == "season")?.Element("value")?.Value;
                topData.Language = paramElements?.Find(element => element?.Element("name")?.Value == "lang")?.Element("value")?.Value;
                // The AccIco value is URL-unescaped, so a stored "%2F" becomes "/" in the path.
                topData.AccountFrameImagePath = UnityWebRequest.UnEscapeURL(paramElements?.Find(element => element?.Element("name")?.Value == "AccIco")?.Element("value")?.Value);
                // Convert.ToInt32 turns a missing value (null) into 0. A present non-numeric value
                // throws FormatException inside this callback, before handler is reached.
                topData.SlotsFreeRollsCount = Convert.ToInt32(paramElements?.Find(element => element?.Element("name")?.Value == "SlotsFreeRollCount")?.Element("value")?.Value);
                topData.SoundThemeData = paramElements?.Find(element => element?.Element("name")?.Value == "SoundThemeData")?.Element("value")?.Value;
                topData.SoundThemeIndex = paramElements?.Find(element => element?.Element("name")?.Value == "SoundThemeIndex")?.Element("value")?.Value;
                topData.SoundThemeIndexXml = paramElements?.Find(element => element?.Element("name")?.Value == "SoundThemeIndexXml")?.Element("value")?.Value;
                topData.SoundPath = paramElements?.Find(element => element?.Element("name")?.Value == "SoundPath")?.Element("value")?.Value;
                topData.LocID = paramElements?.Find(element => element?.Element("name")?.Value == "LocID")?.Element("value")?.Value;
                topData.InCombat = paramElements?.Find(element => element?.Element("name")?.Value == "InCombat")?.Element("value")?.Value;
                topData.LocalizationLink = paramElements?.Find(element => element?.Element("name")?.Value == "LocalLnk")?.Element("value")?.Value;
                topData.OtherMenusLink = paramElements?.Find(element => element?.Element("name")?.Value == "OtherMenusUrl")?.Element("value")?.Value;
                topData.SocNetShop = paramElements?.Find(element => element?.Element("name")?.Value == "socnetshop")?.Element("value")?.Value;
                topData.BattleChipsXmlString = paramElements?.Find(element => element?.Element("name")?.Value == "chipsUrl")?.Element("value")?.Value;
                topData.GooglePurchaseUrl = paramElements?.Find(element => element?.Element("name")?.Value == "google_purchase_url")?.Element("value")?.Value;
                topData.AppGalleryPurchaseUrl = paramElements?.Find(element => element?.Element("name")?.Value == "appgallery_purchase_url")?.Element("value")?.Value;
                topData.SteamPurchaseUrl = paramElements?.Find(element => element?.Element("name")?.Value == "steam_purchase_url")?.Element("value")?.Value;
                
                // ShopLink is the only field checked. A document without a non-blank ShopLnk param
                // is logged as an error, and handler never receives it.
                if (!string.IsNullOrWhiteSpace(topData.ShopLink)) {
                    this.Trace(LogType.Log, "Top data loaded.");

                    handler(topData);
                } else {
                    Debug.LogError("Ooi.");
                }
            }
            
            string url = $"{hostUrl}game_unity.php?mode=xml&flName=top";

            // The loader's error text is discarded. The connection error is shown by whichever
            // IMessageDisplay the container returns at the time of failure.
            xmlLoader.FetchAsync(url, ResponseHandler, _ => convergence.Ask<IMessageDisplay>().ShowConnectionErrorMessage(), false, true);
        }
        
        #endregion


        #region -- Private methods

        /// <summary>
        /// Polls once per frame until authentication reports ready, because the host URL is
        /// requested only after that. There is no timeout: if authentication never becomes ready,
        /// OnReady never fires.
        /// </summary>
        private IEnumerator ReadyUpCoroutine() {
            IAuthentication authentication = convergence.Ask<IAuthentication>();

            while (!authentication.IsReady) {
                yield return null;
            }


            IMainHostNameProvider mainHostNameProvider = convergence.Ask<IMainHostNameProvider>();

            hostUrl = mainHostNameProvider.GetMainHostUrl();


            // IsReady is set before OnReady is raised, so handlers that check it already see true.
            IsReady = true;

            OnReady?.Invoke();
        }
        
        #endregion
    }
}
