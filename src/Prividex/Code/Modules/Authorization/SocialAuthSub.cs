/*
 * Performs social login by polling the game host until it reports the player authorized.
 * Initialize must run first: it stores the service container and builds two URL templates per
 * provider, the host's polling path and the provider's OAuth page. Auth fills in the runtime-wide
 * GUID and the host, then a coroutine GETs the polling URL every two seconds. On the first 403 it
 * opens the provider's page in the browser and shows a waiting panel. A 200 or 204 ends in
 * success, any other code ends in failure, and cancelling from the panel reports failure and stops
 * the coroutines.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using com.rensavik.Unity.Convergence.Abstractions;
using Prividex.Code.Common;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.GameModel;
using Prividex.Code.Common.Interfaces.GameState;
using Prividex.Code.Common.Interfaces.Settings;
using Prividex.Code.Common.Interfaces.UI;
using Prividex.Code.Common.Interfaces.UI.ErrorDisplay;
using Prividex.Code.Common.Xml;
using Prividex.Code.Modules.Guid.Abstractions;
using UnityEngine;
using UnityEngine.Networking;
namespace Prividex.Code.Modules.Authorization {
    internal class SocialAuthSub : MonoBehaviour {
        private Dictionary<SocialTypes, string> socialTypeToOurAuthUrlSuffix;
        private Dictionary<SocialTypes, string> socialTypeToSocialOAuthUrl;
        private IConvergence convergence;
        private const string GuidPlaceholder = "%GUID%";
        private const string HostPlaceholder = "%HOST%";
        /// <summary>
        /// Two-second pause between polls, created once and reused.
        /// </summary>
        private WaitForSeconds wait;
        /// <summary>
        /// Non-null while the waiting panel is open. The poll loop uses it to tell whether the
        /// browser was already sent to the provider.
        /// </summary>
        private AwaitBrowserSocialAuth awaitUIInstance;
        private IUiManager uiManager;
        /// <summary>
        /// Must be called before Auth. Placeholders are replaced on each call: the GUID in both
        /// URLs, and the host only in the provider URL.
        /// </summary>
        internal void Initialize(IConvergence convergence) {
            this.convergence = convergence;
            wait = new WaitForSeconds(2f);
            uiManager = convergence.Ask<IUiManager>();
            socialTypeToOurAuthUrlSuffix = new Dictionary<SocialTypes, string>();
            socialTypeToOurAuthUrlSuffix.Add(SocialTypes.VKontakte, $"auth.php?guid={GuidPlaceholder}");
            socialTypeToOurAuthUrlSuffix.Add(SocialTypes.Facebook, $"auth.php?guid={GuidPlaceholder}");
            socialTypeToOurAuthUrlSuffix.Add(SocialTypes.Google, $"auth.php?guid={GuidPlaceholder}");
            socialTypeToOurAuthUrlSuffix.Add(SocialTypes.Odnolkassniki, $"auth.php?guid={GuidPlaceholder}");
            socialTypeToOurAuthUrlSuffix.Add(SocialTypes.Yandex, $"auth.php?guid={GuidPlaceholder}");
            socialTypeToOurAuthUrlSuffix.Add(SocialTypes.MailRu, $"auth.php?guid={GuidPlaceholder}");
            socialTypeToSocialOAuthUrl = new Dictionary<SocialTypes, string>();
            socialTypeToSocialOAuthUrl.Add(SocialTypes.VKontakte, "https://oauth.vk.com/authorize?client_id=YOUR_VK_CLIENT_ID&scope=offline,email&redirect_uri=" + HostPlaceholder + "callbacks%2Fvk_callback.php%3Fguid%3D" + GuidPlaceholder + "&response_type=code");
            socialTypeToSocialOAuthUrl.Add(SocialTypes.Facebook, "https://www.facebook.com/dialog/oauth?client_id=YOUR_FACEBOOK_CLIENT_ID&redirect_uri=" + HostPlaceholder + "callbacks%2Ffb_callback.php&scope=email&state=" + GuidPlaceholder);
            socialTypeToSocialOAuthUrl.Add(SocialTypes.MailRu, "https://connect.mail.ru/oauth/authorize?client_id=YOUR_MAILRU_CLIENT_ID&response_type=code&redirect_uri=" + HostPlaceholder + "callbacks%2Fmm_callback.php%3Fguid%3D" + GuidPlaceholder);
            socialTypeToSocialOAuthUrl.Add(SocialTypes.Odnolkassniki, "http://www.odnoklassniki.ru/oauth/authorize?client_id=YOUR_OK_CLIENT_ID&scope=VALUABLE ACCESS&response_type=code&redirect_uri=" + HostPlaceholder + "callbacks%2Fok_callback.php?state=" + GuidPlaceholder);
            socialTypeToSocialOAuthUrl.Add(SocialTypes.Yandex, "https://oauth.yandex.ru/authorize?response_type=code&client_id=YOUR_YANDEX_CLIENT_ID&redirect_uri=" + HostPlaceholder + "callbacks/ya_callback.php?guid=" + GuidPlaceholder);
            socialTypeToSocialOAuthUrl.Add(SocialTypes.Google, "https://accounts.google.com/o/oauth2/auth?response_type=code&client_id=YOUR_GOOGLE_CLIENT_ID.apps.googleusercontent.com&redirect_uri=" + HostPlaceholder + "callbacks%2Fgl_callback.php&scope=https://www.googleapis.com/auth/userinfo.email&state=" + GuidPlaceholder);
        }
        /// <summary>
        /// Throws if the type has no entry in either map, as with Unset. Each call starts its own
        /// polling loop.
        /// </summary>
        internal void Auth(SocialTypes socialType, Action successCallback, Action<string> failureCallback) {
            string authUrl;
            if (!socialTypeToOurAuthUrlSuffix.ContainsKey(socialType)) {
                throw new Exception($"Social type '{socialType}' not supported, sorry.");
            }
            else {
                authUrl = socialTypeToOurAuthUrlSuffix[socialType];
            }
            if (!socialTypeToSocialOAuthUrl.ContainsKey(socialType)) {
                throw new Exception($"Social type '{socialType}' not supported, sorry.");
            }
            string guidString = convergence.Ask<IGuidProvider>().GetRuntimeWideGuid().ToString();
            string mainHostUrl = convergence.Ask<IMainHostNameProvider>().GetMainHostUrl();
            // The polling URL is the current host plus the suffix with the GUID filled in. The
            // host is read once here, so a later change does not affect this loop.
            authUrl = mainHostUrl + authUrl.Replace(GuidPlaceholder, guidString);
            StartCoroutine(AuthIE());
            IEnumerator AuthIE() {
                while (true) {
                    var req = UnityWebRequest.Get(authUrl);
                    yield return req.SendWebRequest();
                    // Trace: replies of 403, 403, 200 open the browser and panel once, wait about
                    // four seconds in total, then call success and close the panel.
                    bool wasSuccessfull = req.responseCode == 200 || req.responseCode == 204;
                    if (wasSuccessfull) {
                        successCallback?.Invoke();
                        CloseAwaitUIIfOpen();
                        break;
                    }
                    else {
                        // A 403 means the host has not yet seen the browser login, so the loop
                        // keeps polling.
                        bool needToAwaitBrowserAuth = req.responseCode == 403;
                        if (needToAwaitBrowserAuth) {
                            bool isActive = awaitUIInstance != null;
                            Action cancelDelegate = () => {
                                // StopAllCoroutines ends this poll loop along with any other
                                // coroutine on this component.
                                failureCallback?.Invoke("Auth cancelled by user.");
                                StopAllCoroutines();
                            };
                            // Only the first 403, or the first one after the panel was closed,
                            // opens the browser and the panel.
                            if (!isActive) {
                                mainHostUrl = "http://game-portal.example/";
                                // The host is URL-escaped because it sits inside the redirect_uri
                                // query value.
                                Application.OpenURL(socialTypeToSocialOAuthUrl[socialType].Replace(HostPlaceholder, UnityWebRequest.EscapeURL(mainHostUrl)).Replace(GuidPlaceholder, guidString));
                                awaitUIInstance = uiManager.OpenArbitraryUi(Uis.SocialAwaitBrowserAuth).GetComponent<AwaitBrowserSocialAuth>();
                                awaitUIInstance.OnCancelAuth += cancelDelegate;
                                // Closing the panel through the UI manager clears the reference,
                                // so the next 403 opens the browser again.
                                awaitUIInstance.OnClose += () => awaitUIInstance = null;
                            }
                        }
                        else {
                            // Any other code closes the panel, shows an error and ends the loop,
                            // putting the response code in the failure text.
                            CloseAwaitUIIfOpen();
                            convergence.Ask<IErrorDisplay>().ShowError("Ошибка связи");
                            failureCallback?.Invoke($"Unexpected response code '{req.responseCode}', sorry.");
                            break;
                        }
                        yield return wait;
                    }
                }
            }
        }
        private void CloseAwaitUIIfOpen() {
            if (awaitUIInstance != null) {
                uiManager.CloseUiInstance(awaitUIInstance.gameObject);
                awaitUIInstance = null;
            }
        }
    }
}
