/*
 * Runs sign-in and logout, and marks the module ready after the first successful sign-in. ReadyUp
 * waits for version control, then ReadyUpInternal either finishes at once on WebGL or calls On. On
 * hands off to a sub controller if one is registered, and otherwise opens the older screen. The
 * form, the social buttons, a saved session after a restart and the sub controller all end in
 * HandleSuccess. HandleSuccess notifies responders and runs Ready only the first time. The
 * production flag, the chosen host URL and the quit-imminent flag are shared state, read across
 * these paths and by the logout methods.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using com.rensavik.Unity.Converged;
using Prividex.Code.Common;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.Settings;
using Prividex.Code.Common.Interfaces.UI;
using Prividex.Code.Common.Interfaces.UI.MessageDisplay;
using Prividex.Code.Common.Interfaces.UI.YesNoWindow;
using Prividex.Code.Common.Utils;
using Prividex.Code.Common.Xml;
using Prividex.Code.Modules.Authentication;
using Prividex.Code.Modules.Authentication.Common;
using Prividex.Code.Modules.Restart.RestartAbstractions;
using Prividex.Code.Modules.UI.Management.Abstractions;
using Prividex.Code.Modules.VersionControl.Abstractions;
using UnityEngine;
using UnityEngine.Networking;


namespace Prividex.Code.Modules.Authentication {
    internal class AuthenticationController : ConvergedMonoBehaviour, IAuthentication, ILogoutPerformer, IMainHostNameProvider, Prividex.Code.Common.Abstractions.IMainHostNameProvider, IMustReadyOnApplicationStart, IRestartImminentResponder,
        IStaticsHostUrlProvider, Prividex.Code.Common.Abstractions.IStaticsHostUrlProvider
    {
        /// <summary>
        /// Cleared by ReadyUp in the Windows editor or when Ctrl is held, and by the touch gesture.
        /// When false, the server dropdown is shown and chooses the host.
        /// </summary>
        [SerializeField] private bool production;

        /// <summary>
        /// Raised once, from ReadyCoroutine, after the first successful sign-in or directly on
        /// WebGL; OnAuthenticated fires on every HandleSuccess instead.
        /// </summary>
        public event Action OnReady;
        public event Action OnAuthenticated;
        public bool IsReady { get; private set; }

        private AuthenticationView view;
        
        private const string Sid = "sid";
        private const string Uid = "uid";

        /// <summary>
        /// PlayerPrefs flag that HandleRestartImminent sets and On clears; when it is set, On
        /// retries the saved session.
        /// </summary>
        private const string IsAfterRestart = "IsAfterRestart";
        private const string LoginPrefName = "Login";
        private const string PasswordPrefName = "Password";
        private const string RememberMePrefName = "RememberMe";

        private static string GetHostURL() => null;

        private void HandleSocialButtonTrigger(SocialButton button)
        {
            SetMainHostUrl();
            preloader.BlockUI();
            view.SetButtonsInteractable(false);
            socialAuthSub.Auth(mainHostUrl, button.Type, HandleSuccess, Fail);
        }

        private string mainHostUrl;
        
        /// <summary>
        /// Built in On only when not in production. Its keys become the dropdown options, so
        /// SetMainHostUrl can map the selected option's text back to a URL.
        /// </summary>
        private Dictionary<string, string> serverChoiceTextToHostUrl;

        public string GetMainHostUrl() => mainHostUrl;

        // The sub controller's sign-in gives the statics host beside the main host; the older screen has only the main host.
        public string GetStaticsHostUrl() => Convergence.Ask<IAuthenticationSubController>()?.GetStaticsHostUrl() ?? mainHostUrl;

        public void ReadyUp()
        {
            // Runs before On reads production, so the server dropdown is shown in the editor or
            // when Ctrl is held at start.
            if (Application.platform == RuntimePlatform.WindowsEditor || Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
            {
                production = false;
            }
            
            var versionControl = Convergence.Ask<IVersionControl>();
            // If no version control service is registered, startup does not wait for one.
            if (versionControl == null || versionControl.IsReady)
            {
                ReadyUpInternal();
            }
            else
            {
                versionControl.OnReady += ReadyUpInternal;
            }
        }

        private void ReadyUpInternal()
        {
            var sessionChecker = Convergence.Ask<ISessionChecker>();
            // Session expiry is routed to LogoutBySessionExpire.
            if (sessionChecker != null) sessionChecker.OnSessionExpire += LogoutBySessionExpire;
            bool isWebGL = Application.platform == RuntimePlatform.WebGLPlayer;
            if (isWebGL)
            {
                mainHostUrl = GetHostURL();
            }
            else
            {
                // Social sign-in is set up only outside WebGL; HandleSocialButtonTrigger depends
                // on this component.
                socialAuthSub = gameObject.AddComponent<SocialAuthSub>();
                socialAuthSub.Initialize(Convergence);
            }

            if (isWebGL)
            {
                // WebGL shows no sign-in screen: login responders run and the module becomes ready
                // at once.
                Convergence.AskAll<ILogInResponder>().ForEach(responder => responder.RespondAfterLogIn());
                Ready();
            }
            else
            {
                On();
            }
        }

        private GameObject uiInstance;

        private AuthenticationBindings bindings;

        private SocialAuthSub socialAuthSub;

        private IUIBlocker preloader;

        /// <summary>
        /// Set before quitting so that LogoutBySessionExpire does nothing while the app quits.
        /// </summary>
        private bool isApplicationQuitImminent;

        private void On()
        {
            // The sign-in screen of a sub controller (the standalone target's) runs in place of this older one.
            var subController = Convergence.Ask<IAuthenticationSubController>();
            if (subController != null)
            {
                // Removing the handler first keeps a single subscription, since On runs again
                // after session expiry and after the touch gesture.
                subController.OnSuccess -= HandleSubControllerSuccess;
                subController.OnSuccess += HandleSubControllerSuccess;
                subController.LaunchAuthentication();
                return;
            }

            // On the older screen path, the UI is opened on each call and its bindings, blocker
            // and view are cached in fields that the handlers use.
            uiInstance = Convergence.Ask<IUiManager>().OpenArbitraryUi(Uis.AuthenticationUi); 
            bindings = uiInstance.GetComponent<AuthenticationBindings>();
            preloader = bindings.blockerGameObject.GetComponent<IUIBlocker>();
            view = uiInstance.GetComponent<AuthenticationView>();
            view.IsProduction = production;
            // A missing RememberMe pref reads as 0, so the toggle starts off.
            view.SetCredentials(PlayerPrefs.GetString(LoginPrefName), PlayerPrefs.GetString(PasswordPrefName), PlayerPrefs.GetInt(RememberMePrefName) == 1);
            view.OnSubmit += HandleSubmit;
            // Each lambda captures its own button, so the handler knows which social type was
            // pressed.
            bindings.socialButtons.ForEach(button => button.OnTrigger += () => HandleSocialButtonTrigger(button));
            if (!production)
            {
                serverChoiceTextToHostUrl = new Dictionary<string, string>();
                serverChoiceTextToHostUrl.Add("Основной", "https://game.example/");
                serverChoiceTextToHostUrl.Add("Внутренний тестовый", "http://internal-test.example/");
                serverChoiceTextToHostUrl.Add("Внешний тестовый", "http://test.game.example/");
                serverChoiceTextToHostUrl.Add("local.example", "http://local.example/");

                bindings.serverChoiceDropdown.ClearOptions();
                foreach (string key in serverChoiceTextToHostUrl.Keys)
                {
                    bindings.serverChoiceDropdown.options.Add(new TMPro.TMP_Dropdown.OptionData(key));
                }
                var settings = Convergence.Ask<ISettings>();
                // Restores the index that SetMainHostUrl saved on the previous sign-in.
                bindings.serverChoiceDropdown.SetValueWithoutNotify(settings.GetSetting(IntSettings.ServerChoiceId));
            }
            else if (ApplicationConfig.IsTouchMode)
            {
                // In touch production builds, the gesture in DebugTouchHandler is checked every
                // frame until sign-in succeeds.
                Convergence.Ask<com.rensavik.Unity.MyUpdate.Abstractions.IMyUpdateRegistry>().RegisterUpdateFunction(DebugTouchHandler);
            }

            // Cleared before the coroutine starts, so a failed retry is not repeated the next time
            // On runs.
            if (PlayerPrefs.GetInt(IsAfterRestart) == 1)
            {
                PlayerPrefs.SetInt(IsAfterRestart, 0);
                StartCoroutine(LoginAfterRestart());
            }
        }

        private void DebugTouchHandler()
        {
            // Needs exactly two touches, both in the left third: one in the bottom third and one
            // in the top third, since Unity screen y grows upward. For example, on 1080x1920 one
            // touch below (360, 640) and one with x below 360 and y above 1280.
            if (Input.touchCount == 2)
            {
                bool appearsCond = Input.touches.ToList().Exists(touch =>
                        touch.position.x < Screen.width / 3f && touch.position.y < Screen.height / 3f);
                appearsCond &= Input.touches.ToList().Exists(touch => 
                        touch.position.x < Screen.width / 3f && touch.position.y > Screen.height * (2f / 3f));
                if (appearsCond)
                {
                    production = false;
                    Convergence.Ask<com.rensavik.Unity.MyUpdate.Abstractions.IMyUpdateRegistry>().UnregisterUpdateFunction(
                        DebugTouchHandler);
                    IUiManager uiManager = Convergence.Ask<IUiManager>();
                    // The current screen is closed and On reopens it with production off, now
                    // showing the server dropdown.
                    uiManager.CloseUiInstance(uiInstance);
                    On();
                }
            }
        }

        public void HandleRestartImminent()
        {
            // On reads this after the restart to try the saved session.
            PlayerPrefs.SetInt(IsAfterRestart, 1);
        }

        private IEnumerator LoginAfterRestart()
        {
            preloader.BlockUI();
            view.SetButtonsInteractable(false);
            Dictionary<string, string> formData = new Dictionary<string, string>();
            // Sends the sid and uid stored by the last successful HandleSubmit.
            formData.Add(Sid, PlayerPrefs.GetString(Sid));
            formData.Add(Uid, PlayerPrefs.GetString(Uid));
            SetMainHostUrl();
            var request = UnityWebRequest.Post(mainHostUrl + "auth.php", formData);
            yield return request.SendWebRequest();
            // Only 200 or 204 count as a valid session; any other code, for example 401, leaves
            // the user on the filled-in form.
            if (request.responseCode == 200 || request.responseCode == 204)
            {
                HandleSuccess();
            }
            else
            {
                FallbackToRegularLogin();
            }
        }

        private void FallbackToRegularLogin()
        {
            preloader.UnblockUI();
            view.SetButtonsInteractable(true);
        }

        private void HandleSubmit(string login, string password)
        {
            preloader.BlockUI();
            view.SetButtonsInteractable(false);
            Dictionary<string, string> formData = new Dictionary<string, string>();
            // An empty field is sent as a single space rather than an empty value.
            formData.Add("data[login]", String.IsNullOrEmpty(login) ? " " : login);
            formData.Add("data[password]", String.IsNullOrEmpty(password) ? " " : password);
            formData.Add("act", "login");
            formData.Add("ANTISPAM", "1");
            formData.Add("ignoreSameSite", "1");
            SetMainHostUrl();
            Convergence.Ask<XmlDataProvider>().FetchAsync(
                mainHostUrl + "login.php?mode=xml",
                formData,
                xDocument =>
                {
                    // A missing document or error attribute yields the fixed fallback text, which
                    // differs from "0" and so counts as a failure.
                    string error = xDocument?.Root?.Attribute("error")?.Value ?? "Неизвестная ошибка.";
                    var loginSuccess = error == "0";
                    if (loginSuccess) {
                        PlayerPrefs.SetString(Sid, xDocument?.Root?.Attribute(Sid)?.Value);
                        PlayerPrefs.SetString(Uid, xDocument?.Root?.Attribute(Uid)?.Value);
                        PlayerPrefs.SetString(LoginPrefName, login);
                        // The password is kept only when the remember toggle is on; otherwise null
                        // is passed.
                        PlayerPrefs.SetString(PasswordPrefName, bindings.rememberMeToggle.isOn ? password : null);
                        PlayerPrefs.SetInt(RememberMePrefName, bindings.rememberMeToggle.isOn ? 1 : 0);
                        HandleSuccess();
                    }
                    else
                    {
                        // The server's error text is shown as it is, before Fail re-enables the
                        // form.
                        Convergence.Ask<IMessageDisplay>().ShowMessage(error, "OK", () => { });
                        Fail(error);
                    }
                },
                HandleConnectionError
            );
        }

        private void HandleSubControllerSuccess()
        {
            // Taken before the authorization chain, so the logout and landing URLs use the sub
            // controller's host.
            mainHostUrl = Convergence.Ask<IAuthenticationSubController>().GetMainHostUrl();
            // The authorization elements (the agreements check) run one after another before sign-in completes.
            var elements = new Queue<IAuthorizationElement>(Convergence.AskAll<IAuthorizationElement>());
            void Next()
            {
                // Each element gets Next as its continuation. With two elements, the first runs
                // and calls Next, the second runs and calls Next, then HandleSuccess runs; with
                // none, HandleSuccess runs at once.
                if (elements.Count > 0) elements.Dequeue().PerformAuthorization(Next);
                else HandleSuccess();
            }
            Next();
        }

        private void HandleSuccess()
        {
            // Stops the gesture check once sign-in succeeds.
            if (ApplicationConfig.IsTouchMode)
            {
                Convergence.Ask<com.rensavik.Unity.MyUpdate.Abstractions.IMyUpdateRegistry>().UnregisterUpdateFunction(
                    DebugTouchHandler);
            }

            // preloader is set only when the older screen was opened, so it is null on the sub
            // controller path.
            preloader?.UnblockUI();
            OnAuthenticated?.Invoke();
            Convergence.AskAll<ILogInResponder>().ForEach(responder => responder.RespondAfterLogIn());
            // Later sign-ins, for example after session expiry, notify responders again but do not
            // repeat Ready.
            if (!IsReady)
            {
                Ready();
            }
        }

        /// <summary>
        /// Used when the login request itself fails, and shows a generic message instead of the
        /// server's text.
        /// </summary>
        private void HandleConnectionError(string error)
        {
            Convergence.Ask<IMessageDisplay>().ShowMessage("Ошибка связи.", "Ok", null);
            Fail(error);
        }

        /// <summary>
        /// Expects the older screen to be open, since preloader and view are used without null
        /// checks.
        /// </summary>
        private void Fail(string error)
        {
            preloader.UnblockUI();
            view.SetButtonsInteractable(true);
            Debug.LogError("Authentication failed. Error: " + error);
        }

        private void SetMainHostUrl()
        {
            // Production always uses the fixed main host.
            if (production)
            {
                mainHostUrl = "https://game.example/";
            }
            else
            {
                int selectedId = bindings.serverChoiceDropdown.value;
                // For example, selecting index 1 reads that option's text and looks it up among
                // the dictionary keys added in On.
                mainHostUrl = serverChoiceTextToHostUrl[bindings.serverChoiceDropdown.options[selectedId].text];
                var settings = Convergence.Ask<ISettings>();
                // Saved so that the next On preselects the same server.
                settings.SetSetting(IntSettings.ServerChoiceId, selectedId);
            }
        }

        private void Ready()
        {
            // Deferred to a coroutine, so readiness is announced on a later frame.
            StartCoroutine(ReadyCoroutine());
        }

        private string GetPathToLogout() => mainHostUrl + "logout.php";

        private string GetPathToLanding() => mainHostUrl + "index_unity.php";

        public void LogoutByInGameCrossButton()
        {
            // On web, the page navigates to the logout URL in the same tab; elsewhere, the app
            // logs out and then quits.
            if (ApplicationConfig.IsWeb)
            {
                OpenUrl.openURL(GetPathToLogout(), "_self");
            }
            else
            {
                StartCoroutine(LogoutByInGameCrossButtonAndroid());
            }
        }

        public void LogoutBySessionExpire()
        {
            // While the app is quitting, expiry is ignored.
            if (isApplicationQuitImminent)
            {
            }
            else if (ApplicationConfig.IsWeb)
            {
                OpenUrl.openURL(GetPathToLanding(), "_self");
            }
            else
            {
                // Outside the web, notifies logout responders, resets the global preloader and
                // shows sign-in again through On.
                Convergence.AskAll<ILogoutResponder>().ForEach(responder => responder.RespondAfterLogout());
                Convergence.Ask<IGlobalPreloader>().UnblockAndReset();
                On();
            }
        }

        public void LogoutByInactivity() => LogoutBySessionExpire();

        public void LogoutByEscapeButton() => LogoutByAndroidBackButton();

        public void LogoutByAndroidBackButton()
        {
            var localizationDataProvider = Convergence.Ask<IRawLocalizationDataProvider>();
            if (localizationDataProvider.IsReady)
            {
                string yesText = localizationDataProvider.GetLocalizedString("common.exit_game");
                string noText = localizationDataProvider.GetLocalizedString("buttons.follow");
                string cancelText = localizationDataProvider.GetLocalizedString("buttons.close");
                // The yes choice exits through ExitAppNow; the other choice passes a null
                // callback.
                Convergence.Ask<IYesNoWindow>().Show(yesText, noText, cancelText, () => StartCoroutine(ExitAppNow()), null);
            }
            else
            {
                // Without localized texts there is no prompt, and the app quits at once.
                Application.Quit();
            }
        }

        private IEnumerator ReadyCoroutine()
        {
            // Waits one frame, then runs the authentication-done responders, sets IsReady and
            // raises OnReady, in that order.
            yield return null;
            Convergence.AskAll<IAuthenticationDoneResponder>().ForEach(responder => responder.RespondToAuthenticationDone());
            IsReady = true;
            OnReady?.Invoke();
        }

        private IEnumerator LogoutByInGameCrossButtonAndroid()
        {
            Convergence.AskAll<ILogoutResponder>().ForEach(responder => responder.RespondAfterLogout());

            Convergence.Ask<IGlobalPreloader>().LoadBegin();
            // Set before the logout request, so LogoutBySessionExpire ignores expiry while the app
            // quits.
            isApplicationQuitImminent = true;
            var webRequest = UnityWebRequest.Get(GetPathToLogout());
            yield return webRequest.SendWebRequest();
            // Quits whatever the result of the logout request.
            Application.Quit();
        }

        /// <summary>
        /// Same as the cross-button path, but without notifying logout responders first.
        /// </summary>
        private IEnumerator ExitAppNow()
        {
            Convergence.Ask<IGlobalPreloader>().LoadBegin();
            isApplicationQuitImminent = true;
            var webRequest = UnityWebRequest.Get(GetPathToLogout());
            yield return webRequest.SendWebRequest();
            Application.Quit();

        }
    }
}
