/*
 * Logs the player in through an external social provider by opening the provider's OAuth page in
 * the system browser and polling the game server until it reports success. Initialize must run
 * first: it fetches the UI manager and fills the two URL template maps that Auth reads. Auth then
 * starts a coroutine that requests the server's auth address every two seconds. On the first 403
 * it opens the browser and a waiting screen, and it ends on success, on any other status, or when
 * the user cancels.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using com.rensavik.Unity.Convergence.Abstractions;
using Prividex.Code.Common.Interfaces.UI.MessageDisplay;
using Prividex.Code.Modules.Guid.Abstractions;
using Prividex.Code.Modules.UI.Management.Abstractions;
using UnityEngine;
using UnityEngine.Networking;
namespace Prividex.Code.Modules.Authentication.Common {

    // the caller of Auth should instantiate a singleton and call its .Initialize method first
    public class SocialAuthSub : MonoBehaviour {

        /// <summary>
        /// Per provider, the path joined to the main host to ask the game server whether the guid
        /// is authenticated; %GUID% is filled in Auth.
        /// </summary>
        private Dictionary<SocialTypes, string> socialTypeToOurAuthUrlSuffix;
        /// <summary>
        /// Per provider, the OAuth page opened in the browser; %HOST% becomes the escaped main host
        /// and %DATA% the escaped guid with a platform flag.
        /// </summary>
        private Dictionary<SocialTypes, string> socialTypeToSocialOAuthUrl;

        private IConvergence convergence;
        private const string GuidPlaceholder = "%GUID%";
        private const string DataPlaceholder = "%DATA%";
        private const string HostPlaceholder = "%HOST%";
        /// <summary>
        /// One two-second wait object, created in Initialize and reused between every poll.
        /// </summary>
        private WaitForSeconds wait;
        /// <summary>
        /// The waiting screen for the current login, or null when none is shown; a 403 opens the
        /// browser only while this is null.
        /// </summary>
        private AwaitBrowserSocialAuth awaitUIInstance;
        private IUiManager uiManager;
        /// <summary>
        /// Must be called before Auth, which reads the maps, the UI manager and convergence set
        /// here. Both maps hold the same six providers, so Unset is never accepted.
        /// </summary>
        public void Initialize(IConvergence convergence) {
            this.convergence = convergence;
            wait = new WaitForSeconds(2f);
            uiManager = convergence.Ask<IUiManager>();
            socialTypeToOurAuthUrlSuffix = new Dictionary<SocialTypes, string>() {
                { SocialTypes.VKontakte, "auth.php?guid=" + GuidPlaceholder },
                { SocialTypes.Facebook, "auth.php?guid=" + GuidPlaceholder },
                { SocialTypes.Google, "auth.php?guid=" + GuidPlaceholder },
                { SocialTypes.Odnolkassniki, "auth.php?guid=" + GuidPlaceholder },
                { SocialTypes.Yandex, "auth.php?guid=" + GuidPlaceholder },
                { SocialTypes.MailRu, "auth.php?guid=" + GuidPlaceholder }
            };
            socialTypeToSocialOAuthUrl = new Dictionary<SocialTypes, string>() {
                {
                    SocialTypes.VKontakte, "https://oauth.vk.com/authorize?client_id=YOUR_VK_CLIENT_ID&scope=offline,email" +
                                           "&redirect_uri=" + HostPlaceholder + "callbacks%2Fvk_callback.php" +
                                           "%3Fguid%3D" + DataPlaceholder +
                                           "&response_type=code"
                }, {
                    SocialTypes.Facebook, "https://www.facebook.com/dialog/oauth?" +
                                          "client_id=YOUR_FACEBOOK_APP_ID" +
                                          "&redirect_uri=" + HostPlaceholder + "callbacks%2Ffb_callback.php" +
                                          "&scope=email" +
                                          "&state=" + DataPlaceholder
                }, {
                    SocialTypes.MailRu, "https://connect.mail.ru/oauth/authorize?client_id=YOUR_MAILRU_CLIENT_ID" +
                                        "&response_type=code" +
                                        "&redirect_uri=" + HostPlaceholder + "callbacks%2Fmm_callback.php" +
                                        "%3Fguid%3D" + DataPlaceholder
                }, {
                    SocialTypes.Odnolkassniki, "http://www.odnoklassniki.ru/oauth/authorize?client_id=YOUR_OK_CLIENT_ID" +
                                               "&scope=VALUABLE ACCESS" +
                                               "&response_type=code" +
                                               "&redirect_uri=" + HostPlaceholder + "callbacks%2Fok_callback.php?state=" + DataPlaceholder
                }, {
                    SocialTypes.Yandex, "https://oauth.yandex.ru/authorize?response_type=code" +
                                        "&client_id=YOUR_YANDEX_CLIENT_ID" +
                                        "&redirect_uri=" + HostPlaceholder + "callbacks%2Fya_callback.php?guid=" + DataPlaceholder
                }, {
                    SocialTypes.Google, "https://accounts.google.com/o/oauth2/auth?response_type=code" +
                                        "&client_id=" + Constants.GoogleWebClientId +
                                        "&redirect_uri=" + HostPlaceholder + "callbacks%2Fgl_callback.php" +
                                        "&scope=" + "https://www.googleapis.com/auth/userinfo.email" +
                                        "&state=" + DataPlaceholder
                },
            };
        }

        /// <param name="mainHostUrl">With trailing slash</param>
        public void Auth(string mainHostUrl, SocialTypes socialType, Action successCallback, Action<string> failureCallback, Dictionary<string, string> attributionParameters = null) {
            // Unset, or any provider missing from either map, is rejected here before anything is
            // sent or opened.
            if (!socialTypeToOurAuthUrlSuffix.ContainsKey(socialType) || !socialTypeToSocialOAuthUrl.ContainsKey(socialType)) {
                throw new Exception($"Social type '{socialType}' not supported, sorry.");
            }
            var ourAuthUrlSuffix = socialTypeToOurAuthUrlSuffix[socialType];
            var guidString = convergence.Ask<IGuidProvider>().GetRuntimeWideGuid().ToString();
            var authUrlStringBuilder = new StringBuilder(mainHostUrl + ourAuthUrlSuffix.Replace(GuidPlaceholder, guidString));
            if (attributionParameters != null) {
                foreach (var (attributionKey, attributionValue) in attributionParameters) {
                    // Each attribution pair is appended verbatim after the guid, e.g. key src and
                    // value ad add "&src=ad". The address is built once and reused by every poll.
                    authUrlStringBuilder.Append("&" + attributionKey + "=" + attributionValue);
                }
            }

            // The loop runs on this MonoBehaviour, so it ends if the component is destroyed or its
            // GameObject deactivated.
            StartCoroutine(AwaitLoop());
            IEnumerator AwaitLoop() {
                while (true) {
                    // A new GET is created on every pass, always with the same address.
                    var resultWebRequest = UnityWebRequest.Get(authUrlStringBuilder.ToString());
                    yield return resultWebRequest.SendWebRequest();
                    switch (resultWebRequest.responseCode) {
                        // Both 200 and 204 count as authenticated; the waiting screen is closed
                        // and the loop ends.
                        case 200: case 204: {
                            successCallback?.Invoke();
                            CloseAwaitUIIfOpen();
                            yield break;
                        }
                        // A 403 keeps the loop polling, and only opens the browser when no waiting
                        // screen exists.
                        case 403: {
                            // means one needs to authenticate still
                            if (awaitUIInstance == null) {
                                var isMobilePlatform = Application.isMobilePlatform;
                                // The guid plus a mobile flag, e.g. "abc_1" on a phone and "abc_0"
                                // elsewhere, so the provider URL carries the same guid the poll
                                // uses.
                                var data = $"{guidString}_{(isMobilePlatform ? 1 : 0)}";
                                Application.OpenURL(socialTypeToSocialOAuthUrl[socialType]
                                    .Replace(HostPlaceholder, UnityWebRequest.EscapeURL(mainHostUrl))
                                    .Replace(DataPlaceholder, UnityWebRequest.EscapeURL(data)));
                                awaitUIInstance = uiManager.OpenArbitraryUi(Uis.AwaitBrowserSocialAuth).GetComponent<AwaitBrowserSocialAuth>();
                                // Cancelling reports failure and stops every coroutine on this
                                // component, which ends this loop and any other loop started by
                                // Auth.
                                awaitUIInstance.OnCancelAuth += () => {
                                    failureCallback?.Invoke("Auth cancelled by user.");
                                    StopAllCoroutines();
                                };
                                // If the screen is closed any other way the field is cleared, so
                                // the next 403 opens the browser and the screen again.
                                awaitUIInstance.OnClose += () => awaitUIInstance = null;
                            }
                        }
                            // After a 403 the request is disposed and the loop waits two seconds
                            // before asking again.
                            break;
                        default: {
                            // Any other status closes the waiting screen, shows the connection
                            // error and passes the code to the caller.
                            CloseAwaitUIIfOpen();
                            convergence.Ask<IMessageDisplay>().ShowConnectionErrorMessage();
                            failureCallback?.Invoke($"Unexpected response code '{resultWebRequest.responseCode}', sorry.");
                            yield break;
                        }
                    }

                    resultWebRequest.Dispose();
                    yield return wait;
                }
            }
        }

        /// <summary>
        /// Closes the waiting screen through the UI manager and clears the field; does nothing when
        /// no screen is open.
        /// </summary>
        private void CloseAwaitUIIfOpen() {
            if (awaitUIInstance != null) {
                uiManager.CloseUiInstance(awaitUIInstance.gameObject);
                awaitUIInstance = null;
            }
        }
    }
}
