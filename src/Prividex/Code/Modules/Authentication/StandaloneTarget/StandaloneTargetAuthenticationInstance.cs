/*
 * Drives a login and registration screen. Run wires the UI listeners through Initialize and
 * restores the saved login fields. It then either shows the main screen or, after a restart, posts
 * the stored sid and uid to auth.php to try to skip login. Sign-in, character creation and the
 * social buttons each block the UI, resolve host URLs through SetMainHostUrl and send a request.
 * On success they call Success, which hands the main and statics host URLs to the callback given
 * to Run. Holding Ctrl+T while the debug catcher is registered clears isProduction and shows a
 * server dropdown, whose localized label selects a URL pair and whose index is saved to settings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using com.rensavik.Unity.Convergence.Abstractions;
using com.rensavik.Unity.MyUpdate.Abstractions;
using com.rensavik.Unity.UI.DisposableImage.Abstractions;
using Prividex.Code.Abstractions.TexturesFactory;
using Prividex.Code.Abstractions.XmlLoader;
using Prividex.Code.Common;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.Settings;
using Prividex.Code.Common.Interfaces.UI;
using Prividex.Code.Common.Interfaces.UI.MessageDisplay;
using Prividex.Code.Modules.Authentication.Common;
using Prividex.Code.Modules.Localization.LocalizationProvider.LocalizationProviderAbstractions;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace Prividex.Code.Modules.Authentication.StandaloneTarget
{
    /// <summary>
    /// Nothing starts until Run is called; registering with convergence in Awake is what lets close
    /// calls and language changes reach it.
    /// </summary>
    class StandaloneTargetAuthenticationInstance : MonoBehaviour, ICloseCallUiResponder, IInternalLanguageChangeResponder
    {
        /// <summary>
        /// Service hub; most dependencies are fetched through Ask at the moment of use rather than
        /// cached, the localization provider being the exception.
        /// </summary>
        [SerializeField] AbstractConvergence convergence;
        [SerializeField] StandaloneTargetAuthenticationBindings bindings;

        /// <summary>
        /// PlayerPrefs keys for saved credentials. The login is written after each successful
        /// sign-in, the password only when remember-me is on.
        /// </summary>
        const string LoginPrefName = "Login";
        const string PasswordPrefName = "Password";
        const string RememberMePrefName = "RememberMe";
        /// <summary>
        /// Added to this GameObject in Run, so the social handler depends on Run having been
        /// called.
        /// </summary>
        SocialAuthSub socialAuthSub;
        OnSuccessDelegate onSuccess;
        IInternalLocalizationProvider internalLocalization;
        /// <summary>
        /// Starts true and only DebugModeTriggerCatcher sets it false; nothing sets it back. While
        /// true, SetMainHostUrl ignores the dropdown.
        /// </summary>
        bool isProduction = true;
        /// <summary>
        /// Set by SetMainHostUrl; prefixes the login, registration, auth, checker and language
        /// requests and is passed to onSuccess.
        /// </summary>
        string mainHostUrl;
        string staticsHostUrl;
        /// <summary>
        /// Keys are the localized labels as they were during Initialize. The dropdown options are
        /// filled from these same keys, so a lookup by option text always finds its factory.
        /// </summary>
        Dictionary<string, Func<TwoUrls>> serverChoiceTextToTwoUrls;

        /// <summary>
        /// Used both as PlayerPrefs keys and as response attribute names for the session pair saved
        /// on sign-in and posted back by AuthenticateIfNeeded.
        /// </summary>
        const string Sid = "sid";
        const string Uid = "uid";

        /// <summary>
        /// Makes a second Run a no-op, so listeners are not added twice and a second SocialAuthSub
        /// is not created.
        /// </summary>
        bool isRunning;
        /// <summary>
        /// Read only by RespondToCloseCall; it stays Nothing until a screen is first shown.
        /// </summary>
        States state;
        /// <summary>
        /// Set on the first ShowRegistration, so the remote images are requested only once per
        /// instance.
        /// </summary>
        bool registrationImagesAlreadyLoaded;

        void Awake()
        {
            convergence.Register(this);
        }

        void OnDestroy()
        {
            var isConvergenceNotNull = convergence != null;

            if (isConvergenceNotNull)
            {
                convergence.Unregister(this);
            }
        }

        /// <summary>
        /// isAfterRestart chooses a silent session check with the stored sid and uid instead of
        /// showing the main screen.
        /// </summary>
        public void Run(OnSuccessDelegate onSuccess, bool isAfterRestart)
        {
            if (isRunning)
            {
                return;
            }

            isRunning = true;

            this.onSuccess = onSuccess;

            socialAuthSub = gameObject.AddComponent<SocialAuthSub>();
            socialAuthSub.Initialize(convergence);

            // Must be set before Initialize, which uses it to build the server dropdown labels.
            internalLocalization = convergence.Ask<IInternalLocalizationProvider>();

            Initialize();

            if (isAfterRestart)
            {
                // Initialize has just set mainHostUrl, so the session check goes to the resolved
                // host.
                StartCoroutine(AuthenticateIfNeeded());
            }
            else
            {
                ShowMainScreen();
            }
        }

        void UnblockUI()
        {
            bindings.UIBlocker.UnblockUI();
        }

        void BlockUI()
        {
            bindings.UIBlocker.BlockUI();
        }

        void ShowMainScreen()
        {
            // Only one root is visible at a time, and state records which one for the close-call
            // handler.
            bindings.RegistrationRoot.SetActive(false);
            bindings.MainScreenRoot.SetActive(true);

            state = States.MainScreen;
        }

        void ShowRegistration()
        {
            bindings.MainScreenRoot.SetActive(false);
            bindings.RegistrationRoot.SetActive(true);

            state = States.Registration;

            if (registrationImagesAlreadyLoaded)
            {
                return;
            }

            registrationImagesAlreadyLoaded = true;

            var staticsGateUrl = convergence.Ask<IGatesUrlsProvider>().GetStaticsGateUrl();

            var texturesFactory = convergence.Ask<ITexturesFactory>();

            // blockerCount is shared by every image load below and counts the loads in progress.
            // The UI blocks when it goes from 0 to 1 and unblocks when it returns to 0. Example:
            // three loads start (0→1 blocks, then 2, then 3) and finish (2, 1, then 0 unblocks and
            // stops the timeout).
            int blockerCount = 0;
            bool blockingAborted = false;
            // Co is a 10-second timeout. If loads are still pending, it unblocks anyway and sets
            // blockingAborted so that later load starts no longer block.
            Coroutine blockingAbortCoroutine = StartCoroutine(Co());

            bindings.RegistrationBackgroundImage.SetTextureFromRemote(
                staticsGateUrl + "img/new_main/desktop/registration_background.jpg",
                (url, callback) => texturesFactory.GetRemoteTextureAsync(url, texture2D =>
                {
                    callback?.Invoke(texture2D);
                    // The background's fitter takes width over height from the loaded texture, so
                    // 1920×1080 gives about 1.78. The callback runs first, so the texture is
                    // assigned before the ratio changes.
                    bindings.RegistrationBackgroundAspectRatioFitter.aspectRatio =
                        (float)texture2D.width / (float)texture2D.height;
                }),
                texture =>
                {
                    texturesFactory.ReturnTextureToFactory(texture);
                },
                () =>
                {
                    // Post-increment compares the old value, so only the first start blocks. Once
                    // blockingAborted is set, && short-circuits and the counter is not
                    // incremented.
                    var shouldBlock = !blockingAborted && blockerCount++ == 0;

                    if (shouldBlock)
                    {
                        BlockUI();
                        bindings.RegistrationVisualBlocker.SetActive(true);
                    }
                },
                () =>
                {
                    var shouldUnblock = --blockerCount == 0;

                    if (shouldUnblock)
                    {
                        // After the timeout has fired this is null, because Co clears it, so there
                        // is nothing to stop.
                        if (blockingAbortCoroutine != null)
                        {
                            StopCoroutine(blockingAbortCoroutine);
                        }

                        UnblockUI();
                        bindings.RegistrationVisualBlocker.SetActive(false);
                    }
                }
            );

            foreach (var imagePathPair in bindings.RegistrationImagesToLoad)
            {
                // Path templates carry a %hostUrl% token, which is replaced by the statics gate
                // URL.
                imagePathPair.Image.SetTextureFromRemote(
                    imagePathPair.Path.Replace("%hostUrl%", staticsGateUrl),
                    (url, callback) => texturesFactory.GetRemoteTextureAsync(url, callback),
                    texture =>
                    {
                        texturesFactory.ReturnTextureToFactory(texture);
                    },
                    () =>
                    {
                        var shouldBlock = !blockingAborted && blockerCount++ == 0;

                        if (shouldBlock)
                        {
                            BlockUI();
                            bindings.RegistrationVisualBlocker.SetActive(true);
                        }
                    },
                    () =>
                    {
                        var shouldUnblock = --blockerCount == 0;

                        if (shouldUnblock)
                        {
                            if (blockingAbortCoroutine != null)
                            {
                                StopCoroutine(blockingAbortCoroutine);
                            }

                            UnblockUI();
                            bindings.RegistrationVisualBlocker.SetActive(false);
                        }
                    }
                );
            }

            IEnumerator Co()
            {
                yield return new WaitForSeconds(10f);

                UnblockUI();
                bindings.RegistrationVisualBlocker.SetActive(false);
                blockingAborted = true;
                blockingAbortCoroutine = null;
            }
        }

        void Initialize()
        {
            // The debug catcher is registered only in production. It unregisters itself once
            // triggered, and Success also unregisters it.
            if (isProduction)
            {
                convergence.Ask<IMyUpdateRegistry>().RegisterUpdateFunction(DebugModeTriggerCatcher);
            }

            // The checkers read mainHostUrl when the text changes, so they follow the current
            // server choice. Both password listeners pass both fields, so editing either one
            // re-checks the pair.
            bindings.RegisterNicknameInput.onValueChanged.AddListener(nickname =>
                bindings.RegistrationChecker.CheckNickname(mainHostUrl, nickname));

            bindings.RegisterEmailInput.onValueChanged.AddListener(email =>
                bindings.RegistrationChecker.CheckEmail(mainHostUrl, email));

            bindings.RegisterPassword1Input.onValueChanged.AddListener(password1 =>
                bindings.RegistrationChecker.CheckPasswords(password1, bindings.RegisterPassword2Input.text));

            bindings.RegisterPassword2Input.onValueChanged.AddListener(password2 =>
                bindings.RegistrationChecker.CheckPasswords(bindings.RegisterPassword1Input.text, password2));

            bindings.SignInButton.onClick.AddListener(HandleSignInButtonTrigger);
            bindings.RegisterButton.onClick.AddListener(ShowRegistration);
            // Each handler captures its own button, so each passes its own Type.
            bindings.SocialButtons.ForEach(button => button.OnTrigger += () => HandleSocialButtonTrigger(button.Type));

            // In production the server dropdown is hidden until DebugModeTriggerCatcher shows it.
            bindings.ServerChoiceRoot.SetActive(!isProduction);

            bindings.CreateCharacterButton.onClick.AddListener(HandleCreateCharacterButtonTrigger);
            bindings.BackToMainButton.onClick.AddListener(ShowMainScreen);

            // PlayerPrefs returns an empty string for a missing key, so a first launch starts with
            // blank fields.
            bindings.LoginInput.text = PlayerPrefs.GetString(LoginPrefName);
            bindings.PasswordInput.text = PlayerPrefs.GetString(PasswordPrefName);

            if (bindings.RememberMeToggle != null)
            {
                // Restores the saved flag without firing listeners; only 1 means on.
                bindings.RememberMeToggle.SetIsOnWithoutNotify(PlayerPrefs.GetInt(RememberMePrefName) == 1);
            }

            var gatesUrlsProvider = convergence.Ask<IGatesUrlsProvider>();

            // The main entry queries the gates provider each time it is called. The other entries
            // return fixed URLs, each using one address for both scripts and statics.
            var hostUrlFactory = new Dictionary<string, Func<TwoUrls>>()
            {
                {
                    internalLocalization.GetLocalizedString(InternalLocalizationKeys.ServerChoiceMain),
                    () => new TwoUrls(
                        gatesUrlsProvider.GetScriptsGateUrl(),
                        gatesUrlsProvider.GetStaticsGateUrl()
                    )
                },
                {
                    internalLocalization.GetLocalizedString(InternalLocalizationKeys.ServerChoiceTest),
                    () => new TwoUrls(
                        "http://staging.example/",
                        "http://staging.example/"
                    )
                },
                {
                    internalLocalization.GetLocalizedString(InternalLocalizationKeys.ServerChoicePara),
                    () => new TwoUrls(
                        "http://preprod.example/",
                        "http://preprod.example/"
                    )
                },
                {
                    internalLocalization.GetLocalizedString(InternalLocalizationKeys.ServerChoiceLocal),
                    () => new TwoUrls(
                        "http://devbox.example/",
                        "http://devbox.example/"
                    )
                }
            };

            serverChoiceTextToTwoUrls = hostUrlFactory;

            var settings = convergence.Ask<ISettings>();

            bindings.ServerChoiceDropdown.ClearOptions();

            foreach (var text in serverChoiceTextToTwoUrls.Keys.ToList())
            {
                bindings.ServerChoiceDropdown.options.Add(new TMP_Dropdown.OptionData(text));
            }

            // The saved index is applied without notifying. Since isProduction is still true here,
            // SetMainHostUrl ignores it; it takes effect once debug mode is switched on.
            bindings.ServerChoiceDropdown.SetValueWithoutNotify(settings.GetSetting(IntSettings.AuthServerChoice));
            SetMainHostUrl();
            bindings.LanguageSender.SendLanguage(mainHostUrl, null);
        }

        void SetMainHostUrl()
        {
            if (isProduction)
            {
                var gatesUrlsProvider = convergence.Ask<IGatesUrlsProvider>();

                mainHostUrl = gatesUrlsProvider.GetScriptsGateUrl();
                staticsHostUrl = gatesUrlsProvider.GetStaticsGateUrl();
            }
            else
            {
                // The dropdown index selects an option, and its text selects the URL factory. The
                // index is persisted so that the next Initialize restores it.
                var serverChoice = bindings.ServerChoiceDropdown.value;

                var localizedKey = bindings.ServerChoiceDropdown.options[serverChoice].text;

                var twoUrls = serverChoiceTextToTwoUrls[localizedKey]();

                mainHostUrl = twoUrls.scriptsHostUrl;
                staticsHostUrl = twoUrls.staticsHostUrl;


                var settings = convergence.Ask<ISettings>();

                settings.SetSetting(IntSettings.AuthServerChoice, serverChoice);
            }
        }

        void HandleSignInButtonTrigger()
        {
            SignIn();
        }

        /// <summary>
        /// Navigation respects the button's interactable state, so it cannot start a sign-in while
        /// a request has disabled the buttons.
        /// </summary>
        public void SignInByNavigation()
        {
            var isButtonDisabled = !bindings.SignInButton.interactable;

            if (isButtonDisabled)
            {
                return;
            }

            SignIn();
        }

        public void CreateCharacterByNavigation()
        {
            var isButtonDisabled = !bindings.CreateCharacterButton.interactable;

            if (isButtonDisabled)
            {
                return;
            }

            CreateCharacter();
        }

        /// <summary>
        /// Only the sign-in and social buttons are toggled. Character creation relies on BlockUI
        /// alone.
        /// </summary>
        void SetButtonsInteractable(bool isInteractable)
        {
            bindings.SignInButton.interactable = isInteractable;
            bindings.SocialButtons.ForEach(button => button.Interactable = isInteractable);
        }

        /// <summary>
        /// Reached from password sign-in, registration, the restart check and social auth. It hands
        /// the resolved URLs to the caller and stops debug polling.
        /// </summary>
        void Success()
        {
            onSuccess(mainHostUrl, staticsHostUrl);
            convergence.Ask<IMyUpdateRegistry>().UnregisterUpdateFunction(DebugModeTriggerCatcher);
        }

        void HandleCreateCharacterButtonTrigger()
        {
            // Resolves the host before the request is built. The navigation path skips this and
            // uses whatever host was last set.
            SetMainHostUrl();
            CreateCharacter();
        }

        void CreateCharacter()
        {
            var email = bindings.RegisterEmailInput.text;
            var nickname = bindings.RegisterNicknameInput.text;
            var password1 = bindings.RegisterPassword1Input.text;
            var password2 = bindings.RegisterPassword2Input.text;

            // Takes the first toggle that is on and sends its race and gender enum as decimal
            // text; an enum value of 3 becomes "3".
            var raceAndGender = ((int)bindings.CharactersToggleGroup.Toggles
                .Find(toggle => toggle.IsOn)
                .GetComponent<RegistrationRaceAndGenderImplementation>()
                .RaceAndGender)
                .ToString();

            // The buttons are not disabled here; CreateCharacterSuccess and CreateCharacterError
            // each unblock the UI.
            BlockUI();

            var form = new Dictionary<string, string>()
            {
                {"data[nick]", nickname},
                {"data[email]", email},
                {"data[passw]", password1},
                {"data[passw2]", password2},
                {"data[rd]", raceAndGender},
                {"act", "reg"},
                {"xml", "1"}
            };

            var xmlLoader = convergence.Ask<IXmlLoader>();

            xmlLoader.FetchAsync(mainHostUrl + "reg/reg.php", form, CreateCharacterSuccess, CreateCharacterError);
        }

        void SignIn()
        {
            var login = bindings.LoginInput.text;
            var password = bindings.PasswordInput.text;

            BlockUI();
            SetButtonsInteractable(false);

            // Empty login or password fields are sent as a single space rather than as an empty
            // value.
            var form = new Dictionary<string, string>()
            {
                {
                    "data[login]", string.IsNullOrEmpty(login) ? " " : login
                },
                {
                    "data[password]", string.IsNullOrEmpty(password) ? " " : password
                },
                {"act", "login"},
                {"ANTISPAM", "1"},
                {"ignoreSameSite", "1"}
            };

            // Called after the form is built but before the URL is composed, so a changed dropdown
            // choice applies to this request.
            SetMainHostUrl();

            convergence.Ask<IXmlLoader>().FetchAsync(
                mainHostUrl + "login.php?mode=xml",
                form,
                xDocument =>
                {
                    // If the document or its error attribute is missing, the value falls back to
                    // the localized connection-error text. That text is then shown and logged as
                    // the error. Only an error value of exactly "0" counts as success.
                    var errorAttribute = xDocument?.Root?.Attribute("error");

                    var errorValue = errorAttribute?.Value ??
                                     internalLocalization.GetLocalizedString(InternalLocalizationKeys.ConnectionError);

                    var isSuccess = errorValue == "0";

                    if (isSuccess)
                    {
                        // The session pair from the response is kept so that AuthenticateIfNeeded
                        // can reuse it after a restart.
                        PlayerPrefs.SetString(Sid, xDocument?.Root?.Attribute(Sid)?.Value);
                        PlayerPrefs.SetString(Uid, xDocument?.Root?.Attribute(Uid)?.Value);

                        PlayerPrefs.SetString(LoginPrefName, login);

                        var isRememberMeToggleNotNullAndIsOn = bindings != null && bindings.RememberMeToggle != null &&
                                                               bindings.RememberMeToggle.isOn;

                        // The password is saved only when remember-me is on. The flag written here
                        // is what Initialize reads back into the toggle.
                        PlayerPrefs.SetString(PasswordPrefName, isRememberMeToggleNotNullAndIsOn ? password : null);
                        PlayerPrefs.SetInt(RememberMePrefName, isRememberMeToggleNotNullAndIsOn ? 1 : 0);

                        Success();
                    }
                    else
                    {
                        convergence.Ask<IMessageDisplay>().ShowMessage(errorValue,
                            internalLocalization.GetLocalizedString(InternalLocalizationKeys.MsgAboutError), () => { });
                        Fail(errorValue);
                    }
                },
                HandleConnectionError
            );
        }

        /// <summary>
        /// Status 200 or 204 counts as a valid session. Any other code, including a failed
        /// connection, unblocks the UI, re-enables the buttons and shows the main screen.
        /// </summary>
        IEnumerator AuthenticateIfNeeded()
        {
            BlockUI();
            SetButtonsInteractable(false);

            var form = new Dictionary<string, string>()
            {
                {Sid, PlayerPrefs.GetString(Sid)},
                {Uid, PlayerPrefs.GetString(Uid)}
            };

            var url = UnityWebRequest.Post(mainHostUrl + "auth.php", form);

            yield return url.SendWebRequest();

            var success = url.responseCode == 200 || url.responseCode == 204;

            if (success)
            {
                Success();
            }
            else
            {
                UnblockUI();
                SetButtonsInteractable(true);
                ShowMainScreen();
            }

            // Runs after either branch, so the request is released whatever the outcome.
            url.Dispose();
        }

        void CreateCharacterSuccess(XDocument xDocument)
        {
            UnblockUI();

            // Expects an auth element whose result is "ok" or "error". A missing element or any
            // other value shows the unknown-error message.
            var resultValue = xDocument.Root?.Element("auth")?.Attribute("result")?.Value;

            switch (resultValue)
            {
                case "ok":
                    Success();
                    break;

                case "error":
                    convergence.Ask<IMessageDisplay>().ShowMessage(xDocument.Root.Element("auth")?.Attribute("error")?.Value);
                    break;

                default:
                    convergence.Ask<IMessageDisplay>().ShowUnknownErrorMessage();
                    break;
            }
        }

        /// <summary>
        /// The error text is ignored; the user only sees the generic connection message.
        /// </summary>
        void CreateCharacterError(string _)
        {
            UnblockUI();
            convergence.Ask<IMessageDisplay>().ShowConnectionErrorMessage();
        }

        /// <summary>
        /// Used only for password sign-in. It shows the message, then Fail restores the UI and logs
        /// the error.
        /// </summary>
        void HandleConnectionError(string error)
        {
            convergence.Ask<IMessageDisplay>().ShowConnectionErrorMessage();
            Fail(error);
        }

        /// <summary>
        /// Shared by sign-in errors and social auth failures; it undoes both BlockUI and the
        /// disabled buttons.
        /// </summary>
        void Fail(string error)
        {
            UnblockUI();
            SetButtonsInteractable(true);
            Debug.LogError($"Authentication failed. Error: {error}");
        }

        /// <summary>
        /// The host is resolved first so that Success reports the current URLs. The social flow
        /// itself is given the provider's hardcoded gate URL and reports through Success or Fail.
        /// </summary>
        void HandleSocialButtonTrigger(SocialTypes socialType)
        {
            SetMainHostUrl();

            BlockUI();
            SetButtonsInteractable(false);

            var gatesUrlsProvider = convergence.Ask<IGatesUrlsProvider>();

            var hardcodedGateUrl = gatesUrlsProvider.GetHardcodedGateUrl();

            socialAuthSub.Auth(hardcodedGateUrl, socialType, Success, Fail);
        }

        /// <summary>
        /// Runs while registered with the update registry, and both Control and T must be held in
        /// the same check. Triggering switches the hosts at once to the dropdown's saved choice.
        /// </summary>
        void DebugModeTriggerCatcher()
        {
            var controlPressed = Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl);
            var tPressed = Input.GetKey(KeyCode.T);

            var isDebugButtonCombinationPressed = controlPressed && tPressed;

            if (isDebugButtonCombinationPressed)
            {
                isProduction = false;
                convergence.Ask<IMyUpdateRegistry>().UnregisterUpdateFunction(DebugModeTriggerCatcher);

                bindings.ServerChoiceRoot.SetActive(!isProduction);

                SetMainHostUrl();
            }
        }

        /// <summary>
        /// Acts only on the registration screen, returning to the main screen. On the main screen,
        /// or before any screen is shown, it does nothing.
        /// </summary>
        public void RespondToCloseCall()
        {
            switch (state)
            {
                case States.Registration:
                    ShowMainScreen();
                    break;
            }
        }

        /// <summary>
        /// Re-sends the language to the current host and clears each registration field, skipping
        /// any binding that is unassigned.
        /// </summary>
        public void RespondToInternalLanguageChange()
        {
            bindings.LanguageSender.SendLanguage(mainHostUrl, null);

            if (bindings.RegisterEmailInput != null)
            {
                bindings.RegisterEmailInput.text = null;
            }

            if (bindings.RegisterNicknameInput != null)
            {
                bindings.RegisterNicknameInput.text = null;
            }

            if (bindings.RegisterPassword1Input != null)
            {
                bindings.RegisterPassword1Input.text = null;
            }

            if (bindings.RegisterPassword2Input != null)
            {
                bindings.RegisterPassword2Input.text = null;
            }
        }

        /// <summary>
        /// Receives the scripts host as mainHostUrl and the statics host as staticsHostUrl, in that
        /// order.
        /// </summary>
        public delegate void OnSuccessDelegate(string mainHostUrl, string staticsHostUrl);

        enum States
        {
            Nothing,
            MainScreen,
            Registration
        }

        /// <summary>
        /// Immutable URL pair. Its scripts URL becomes mainHostUrl and its statics URL becomes
        /// staticsHostUrl.
        /// </summary>
        class TwoUrls
        {
            internal readonly string scriptsHostUrl;
            internal readonly string staticsHostUrl;

            internal TwoUrls(string scriptsHostUrl, string staticsHostUrl)
            {
                this.scriptsHostUrl = scriptsHostUrl;
                this.staticsHostUrl = staticsHostUrl;
            }
        }
    }
}
