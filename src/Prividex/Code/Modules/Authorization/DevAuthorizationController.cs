/*
 * Drives login for the game once version control is ready. WebGL builds skip the login form and
 * finish authorization at once. Other platforms open the form whenever the game state is PreGame
 * or the session expires. Password login posts a form to the chosen host's login.php and reads an
 * error attribute from the XML reply, while social login is handed to a SocialAuthSub that polls
 * the same host. The host is set by SetMainHostUrl before every request and exposed through
 * GetMainHostUrl. The first success notifies every IAuthorizationDoneResponder and raises OnReady,
 * and later successes raise OnReauthorized.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using com.rensavik.Unity.Converged;
using Prividex.Code.Common;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.GameModel;
using Prividex.Code.Common.Interfaces.GameState;
using Prividex.Code.Common.Interfaces.Settings;
using Prividex.Code.Common.Interfaces.UI;
using Prividex.Code.Common.Interfaces.UI.ErrorDisplay;
using Prividex.Code.Common.Xml;
using Prividex.Code.Modules.VersionControl.VersionControlAbstractions;
using TMPro;
using UnityEngine;
namespace Prividex.Code.Modules.Authorization {
    internal class DevAuthorizationController : ConvergedMonoBehaviour, IReauthorizeNotifier, ILogoutPerformer, IMainHostNameProvider, IMustReadyOnApplicationStart {
        /// <summary>
        /// When true, the host is fixed and the server dropdown is hidden. Awake forces it off in
        /// the Windows editor.
        /// </summary>
        [SerializeField] private bool production;
        private DevAuthorizationView view;
        private IGameModel gameModel;
        private const string LoginPrefName = "Login";
        private const string PasswordPrefName = "Password";
        private const string RememberMePrefName = "RememberMe";
        private string mainHostUrl;
        /// <summary>
        /// Maps dropdown option text to a host URL. It is built only outside production on
        /// non-WebGL platforms, and ReadyIE and SetMainHostUrl read it.
        /// </summary>
        private Dictionary<string, string> serverChoiceTextToHostUrl;
        private static string GetHostURL() {
            return null;
        }
        protected override void Awake() {
            base.Awake();
            // Running in the Windows editor always uses the server dropdown, whatever the
            // serialized flag says.
            if (Application.platform == RuntimePlatform.WindowsEditor) {
                production = false;
            }
        }
        private void HandleSocialButtonTrigger(SocialButton button) {
            // The host must be set before Auth, because Auth reads it back through GetMainHostUrl
            // to build its polling URL.
            SetMainHostUrl();
            preloader.BlockUI();
            view.SetButtonsInteractable(false);
            socialAuthSub.Auth(button.Type, HandleSuccess, Fail);
        }
        public string GetMainHostUrl() {
            return mainHostUrl;
        }
        private void RedirectToAuthorizationPage() {
            Application.OpenURL(GetPathToLanding());
        }
        /// <summary>
        /// Startup entry point. It continues at once if version control is already ready; otherwise
        /// it waits for version control's OnReady event.
        /// </summary>
        public void ReadyUp() {
            IVersionControl versionControl = Convergence.Ask<IVersionControl>();
            if (versionControl.IsReady) {
                AfterVersionControlReady();
            }
            else {
                versionControl.OnReady += AfterVersionControlReady;
            }
        }
        private void HandleGameStateChange(GameStates stateWas, GameStates stateNow) {
            UpdateActivityState();
        }
        private void UpdateActivityState() {
            // Only PreGame opens the login UI, and any other state does nothing here.
            if (gameModel.GameState == GameStates.PreGame) {
                On();
            }
        }
        private void On() {
            StartCoroutine(ReadyIE());
        }

        /// <summary>
        /// Set by ReadyIE each time the login UI opens, so the handlers below always use the latest
        /// instance.
        /// </summary>
        private GameObject uiInstance;
        private DevAuthorizationBindings bindings;
        private void HandleSubmit(string login, string password) {
            preloader.BlockUI();
            view.SetButtonsInteractable(false);
            Dictionary<string, string> bodyProps = new Dictionary<string, string>();
            // An empty login or password is sent as a single space rather than as an empty field.
            bodyProps.Add("data[login]", string.IsNullOrEmpty(login) ? " " : login);
            bodyProps.Add("data[password]", string.IsNullOrEmpty(password) ? " " : password);
            bodyProps.Add("act", "login");
            bodyProps.Add("ANTISPAM", "1");
            bodyProps.Add("ignoreSameSite", "1");
            SetMainHostUrl();
            // The reply's root element carries an error attribute. "0" means success, and any
            // other value is the message to show. For example, error="0" saves prefs and calls
            // HandleSuccess, while error="Wrong password" shows that text and calls Fail. A
            // missing document, root or attribute falls back to a fixed message, which is never
            // "0", so it counts as a failure.
            Convergence.Ask<XmlDataProvider>().FetchAsync(mainHostUrl + "login.php?mode=xml", bodyProps, delegate (System.Xml.Linq.XDocument xDocument) {
                string error = xDocument?.Root?.Attribute("error")?.Value ?? "Неизвестная ошибка.";
                bool wasSuccessful = error == "0";
                if (wasSuccessful) {
                    // The login is always saved. The password is saved only when remember-me is
                    // on; otherwise null is passed in its place. ReadyIE prefills the form from
                    // these values.
                    PlayerPrefs.SetString(LoginPrefName, login);
                    PlayerPrefs.SetString(PasswordPrefName, bindings.rememberMeToggle.isOn ? password : null);
                    PlayerPrefs.SetInt(RememberMePrefName, bindings.rememberMeToggle.isOn ? 1 : 0);
                    HandleSuccess();
                }
                else {
                    Convergence.Ask<IErrorDisplay>().ShowError(error);
                    Fail(error);
                }
            }, HandleConnectionError);
        }
        /// <summary>
        /// Shared by password and social login. The first success runs Ready. Once IsReady is set,
        /// later successes, such as after a session-expiry reopen, only raise OnReauthorized.
        /// </summary>
        private void HandleSuccess() {
            preloader.UnblockUI();
            if (!IsReady)
                Ready();
            else {
                OnReauthorized?.Invoke();
            }
        }
        private void HandleConnectionError(string error) {
            Convergence.Ask<IErrorDisplay>().ShowError("Ошибка связи.");
            Fail(error);
        }
        /// <summary>
        /// Unblocks the UI and re-enables the form so the player can retry after any failure.
        /// </summary>
        private void Fail(string error) {
            preloader.UnblockUI();
            view.SetButtonsInteractable(true);
            Debug.LogError("Authorization failed. Error: " + error);
        }
        private SocialAuthSub socialAuthSub;
        private IUIBlocker preloader;
        /// <summary>
        /// Production uses a fixed host. Otherwise the selected option's text is looked up in the
        /// map: index 2, for example, selects the third option's text and its URL. The index is
        /// stored in settings so that ReadyIE reselects it next time.
        /// </summary>
        private void SetMainHostUrl() {
            if (production) {
                mainHostUrl = "https://game-portal.example/";
                return;
            }
            int curChoiceIdx = bindings.serverChoiceDropdown.value;
            mainHostUrl = serverChoiceTextToHostUrl[bindings.serverChoiceDropdown.options[curChoiceIdx].text];
            ISettings settings = Convergence.Ask<ISettings>();
            settings.SetSetting(IntSettings.HostOption, curChoiceIdx);
        }
        private void Ready() {
            StartCoroutine(AfterReadyIE());
        }
        public void PerformLogout() {
            // Listeners hear of the logout before the browser opens the logout page.
            OnLogoutImminent?.Invoke();
            Application.OpenURL(GetPathToLogout());
        }
        private string GetPathToLogout() {
            return mainHostUrl + "logout.php";
        }
        private string GetPathToLanding() {
            return mainHostUrl + "index_unity.php";
        }
        /// <summary>
        /// On WebGL, the host comes from GetHostURL, session expiry sends the browser to the
        /// landing page, and the controller becomes ready without the form. On other platforms, it
        /// sets up the server map outside production, the social helper and the game-state
        /// listener. It then reopens the form on session expiry and opens it now only if the game
        /// is in PreGame.
        /// </summary>
        private void AfterVersionControlReady() {
            bool isWebGL = Application.platform == RuntimePlatform.WebGLPlayer;
            ISessionExpireNotifier sNotifier = Convergence.Ask<ISessionExpireNotifier>();
            if (isWebGL) {
                mainHostUrl = GetHostURL();
                sNotifier.OnSessionExpire += RedirectToAuthorizationPage;
            }
            else {
                if (!production) {
                    serverChoiceTextToHostUrl = new Dictionary<string, string>();
                    serverChoiceTextToHostUrl.Add("Основной", "https://game-portal.example/");
                    serverChoiceTextToHostUrl.Add("Внутренний тестовый", "http://internal-test.example/");
                    serverChoiceTextToHostUrl.Add("Внешний тестовый", "http://test.game-portal.example/");
                    serverChoiceTextToHostUrl.Add("local.example", "http://local.example/");
                }
                // The helper is added to this object and needs Initialize before any Auth call.
                socialAuthSub = gameObject.AddComponent<SocialAuthSub>();
                socialAuthSub.Initialize(Convergence);
                Convergence.Ask<IGameStateChangeNotifier>().OnGameStateChange += HandleGameStateChange;
                gameModel = Convergence.Ask<IGameModelProvider>().GetGameModel();
                sNotifier.OnSessionExpire += On;
            }
            if (isWebGL) {
                Ready();
            }
            else {
                UpdateActivityState();
            }
        }
        /// <summary>
        /// Opens the login UI and wires a fresh view, bindings, preloader and set of social buttons
        /// to this controller each time it runs.
        /// </summary>
        private IEnumerator ReadyIE() {
            uiInstance = Convergence.Ask<IUiManager>().OpenArbitraryUi(Uis.DevAuthorization);
            view = uiInstance.GetComponent<DevAuthorizationView>();
            view.IsProduction = production;
            view.OnSubmit += HandleSubmit;
            bindings = uiInstance.GetComponent<DevAuthorizationBindings>();
            preloader = bindings.blockerGameObject.GetComponent<IUIBlocker>();
            bindings.socialButtons.ForEach(button => button.OnTrigger += () => HandleSocialButtonTrigger(button));
            if (!production) {
                bindings.serverChoiceDropdown.ClearOptions();
                // Adds one option per map key, then applies the saved index from settings without
                // firing the dropdown's change event.
                foreach (string hostName in serverChoiceTextToHostUrl.Keys) {
                    bindings.serverChoiceDropdown.options.Add(new TMP_Dropdown.OptionData(hostName));
                }
                ISettings settings = Convergence.Ask<ISettings>();
                bindings.serverChoiceDropdown.SetValueWithoutNotify(settings.GetSetting(IntSettings.HostOption));
            }
            // Credentials are filled one frame later. Missing prefs read as an empty string or 0,
            // so a first run shows empty fields with remember-me off.
            yield return null;
            view.SetCredentials(PlayerPrefs.GetString(LoginPrefName), PlayerPrefs.GetString(PasswordPrefName), PlayerPrefs.GetInt(RememberMePrefName) == 1);
        }
        public bool IsReady {
            get;
            private set;
        }
        public event Action OnReady;
        public event Action OnReauthorized;
        public event Action OnLogoutImminent;
        /// <summary>
        /// Waits a frame, then notifies every IAuthorizationDoneResponder before IsReady turns true
        /// and OnReady fires. Responders therefore run while IsReady is still false.
        /// </summary>
        private IEnumerator AfterReadyIE() {
            yield return null;
            Convergence.AskAll<IAuthorizationDoneResponder>().ForEach(responder => responder.RespondToAuthorizationDone());
            IsReady = true;
            OnReady?.Invoke();
        }
    }
}
