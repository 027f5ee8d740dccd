/*
 * Collects an error report and posts it as a multipart form to the main host URL plus a serialized
 * path. The first Show call stores the error, stack trace, log type and earlier log lines in
 * reactive properties, which Start has bound to the UI fields. It also captures a camera
 * screenshot into the preview image and calls Submit at once. Every Show call shows an error
 * message and resets the global preloader. Submit reads those properties, the user's text and the
 * preview sprite back, so Show must run first. SendSilentBug posts its own report without the UI,
 * adding a fresh screenshot only on request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using com.rensavik.Unity.Converged;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.UI;
using Prividex.Code.Common.Interfaces.UI.MessageDisplay;
using Prividex.Code.Modules.VersionControl.Abstractions;
using VelroLix.BugReports;
using UniRx;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace VelroLix
{
    public class BugReportView : ConvergedMonoBehaviour
    {
        /// <summary>
        /// Relative path added to the main host URL by both send methods; the joined string is then
        /// URL-unescaped as a whole, so percent sequences in either part are decoded before
        /// posting.
        /// </summary>
        [SerializeField] string _sendingUrl;
        [SerializeField] InputField _messageInputField;
        [SerializeField] InputField _stackTraceText;
        [SerializeField] Text _conditionText;
        [SerializeField] InputField _messages;
        [SerializeField] Image _screenshoot;
        [SerializeField] private Button _submitButton;
        /// <summary>
        /// Panels switched by OnDropdownIndexChange; only the one at the selected index stays
        /// active.
        /// </summary>
        [SerializeField] private GameObject[] _tabs;

        [SerializeField] private LocationSettings _locationSettings;
        /// <summary>
        /// Report state written by Show and read by Submit; Condition, StackTrace and
        /// PreviousMessages are copied into their UI fields by the subscriptions made in Start.
        /// </summary>
        ReactiveProperty<string> Condition = new ReactiveProperty<string>();
        ReactiveProperty<string> StackTrace = new ReactiveProperty<string>();
        ReactiveProperty<string> PreviousMessages = new ReactiveProperty<string>();
        ReactiveProperty<MaskableLogType> LogType = new ReactiveProperty<MaskableLogType>();
        public bool IsShowing { get; private set; }

        /// <summary>
        /// Subscription handles from Start, disposed and nulled in OnDestroy; the null checks in
        /// Start stop a second subscription while a handle is held.
        /// </summary>
        IDisposable _ct1;
        IDisposable _ct2;
        IDisposable _ct3;

        private void Start()
        {
            // The view starts hidden; the rest of Start still runs in this same call, so the
            // subscriptions exist before the first Show.
            gameObject.SetActive(false);

            // Read once here and used in the subject and body of both send methods.
            applicationVersion = Convergence.Ask<IVersionControl>().ApplicationVersion;
            
            if (_ct1 == null) _ct1 = StackTrace.Subscribe(text => _stackTraceText.text = text);
            if (_ct2 == null) _ct2 = Condition.Subscribe(text => _conditionText.text = text);
            if (_ct3 == null) _ct3 = PreviousMessages.Subscribe(text => _messages.text = text);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            _ct1?.Dispose();
            _ct2?.Dispose();
            _ct3?.Dispose();
            _ct1 = _ct2 = _ct3 = null;
        }

        /// <summary>
        /// Set when the application quits; from then on Show returns at once, so no report is sent
        /// and no message is shown during shutdown.
        /// </summary>
        private bool isApplicationQuitting = false; 
        
        void OnApplicationQuit()
        {
            isApplicationQuitting = true;
        }

        /// <summary>
        /// Latched by the first Show and not reset anywhere in this class, so only the first
        /// reported error fills the fields, takes a screenshot and is auto-submitted.
        /// </summary>
        bool isInCrashMode = false;
        int applicationVersion;

        /// <summary>
        /// Later calls skip the capture block but still show the error message and reset the
        /// preloader.
        /// </summary>
        public void Show(LogCallbackEventArgs reportedMessage, IList<LogCallbackEventArgs> messagesBefore)
        {
            if(isApplicationQuitting) return;
            
            if (!isInCrashMode)
            {
                isInCrashMode = true;

                Condition.Value = reportedMessage.Condition;
                StackTrace.Value = reportedMessage.StackTrace;
                LogType.Value = reportedMessage.LogType;

                // Joins earlier entries one per line as "HH:mm:ss condition" plus CRLF, e.g. an
                // entry at 14:05:09 with condition "X" adds "14:05:09 X\r\n"; an empty list gives
                // an empty string.
                PreviousMessages.Value = messagesBefore
                                        .Aggregate
                                        (
                                            new StringBuilder(),
                                            (sb, msg) => sb.Append($"{msg.Time:HH:mm:ss} {msg.Condition}\r\n")
                                        )
                                        .ToString();


                var texture2D = MakeScreenshoot();
                // The sprite covers the whole captured texture with its pivot at the bottom-left
                // corner (Vector2.zero).
                var sprite = Sprite.Create
                (
                    texture2D,
                    new Rect(0, 0, texture2D.width, texture2D.height),
                    Vector2.zero
                );
                // Submit encodes this sprite's texture as the screenshot attachment, so the sprite
                // must be set before the Submit call below.
                _screenshoot.sprite = sprite;

                // Sent without waiting for the user, so the message field's text at this moment is
                // what goes into the report.
                Submit();
            }

            var rawLocalizationDataProvider = Convergence.Ask<IRawLocalizationDataProvider>();
            // WebGL builds get a different localization key and fallback text from other
            // platforms.
            var reportedMessageLocalized = Application.platform == RuntimePlatform.WebGLPlayer
                                            ? "common.BugHappenedWeb"
                                            : "common.BugHappened";
            var unitaryErrorMessage      = Application.platform == RuntimePlatform.WebGLPlayer
                                            ? "Возникла ошибка. Рекомендуем обновить страницу."
                                            : "Возникла ошибка. Рекомендуем перезапустить приложение.";
            // Hard-coded fallback text is used while the localization provider is not ready; the
            // OK button label below follows the same rule.
            var errorMessage = rawLocalizationDataProvider.IsReady
                                ? rawLocalizationDataProvider.GetLocalizedString(reportedMessageLocalized)
                                : unitaryErrorMessage;

            Convergence.Ask<IMessageDisplay>().ShowMessage
            (
                errorMessage,
                rawLocalizationDataProvider.IsReady
                    ? rawLocalizationDataProvider.GetLocalizedString("buttons.ok")
                    : "ОК",
                () => { }
            );
            
            // Runs on every Show, after the message has been requested.
            Convergence.Ask<IGlobalPreloader>().UnblockAndReset();
        }


        /// <summary>
        /// Posts a report built from the SilentBugReport and the given logs, separate from the
        /// on-screen fields and the crash-mode latch; the outcome is only logged.
        /// </summary>
        internal void SendSilentBug(SilentBugReport bug, IList<LogCallbackEventArgs> logs)
        {
            var mainHostUrl = Convergence.Ask<IMainHostNameProvider>().GetMainHostUrl();
 
            // The subject joins version, platform and the report's mail subject; like Submit, it
            // keeps only the first 255 characters, so a 300-character title loses its last 45.
            var title = $"{applicationVersion} | {Application.platform} : {bug.MailSubject}";

            var urlLog = logs.Aggregate
                            (
                                new StringBuilder(),
                                (sb, msg) => sb.Append($"{msg.Time:HH:mm:ss} {msg.Condition}\r\n")
                            )
                            .ToString();

            // The two dictionaries differ only in attachments: with NeedScreenshoot a new capture
            // encoded as JPEG at quality 90 comes before logs.txt, otherwise logs.txt is the only
            // attachment.
            IDictionary<string, object> debugFormData = bug.NeedScreenshoot
                ? new Dictionary<string, object>
                {
                    {
                        "subject",
                        title.Length > 255
                            ? title.Substring(0, 255)
                            : title
                    },
                    {
                        "message",
                        $"<b>Message:</b><br/>{bug.Message}<br/>" + 
                        $"<br/><b>Host:</b><br>{mainHostUrl}<br/>" +
                        $"<br/><b>Build Version:</b><br>{applicationVersion}<br/>" +
                        "------------"
                    },
                    {
                        "attachments",
                        new object[]
                        {
                            new NetworkExtensions.PostFieldData
                            (
                                MakeScreenshoot().EncodeToJPG(90), "screenshot.jpg", "image/jpg"
                            ),
                            new NetworkExtensions.PostFieldData
                            (
                                Encoding.UTF8.GetBytes(urlLog), "logs.txt", "text/plain"
                            )
                        }
                    }
                }
                : new Dictionary<string, object>
                {
                    {
                        "subject",
                        title.Length > 255
                            ? title.Substring(0, 255)
                            : title
                    },
                    {
                        "message",
                        $"<b>Message:</b><br/>{bug.Message}<br/>" + 
                        $"<br/><b>Host:</b><br>{mainHostUrl}<br/>" +
                        $"<br/><b>Build Version:</b><br>{applicationVersion}<br/>" +
                        "------------"
                    },
                    {
                        "attachments",
                        new object[]
                        {
                            new NetworkExtensions.PostFieldData
                            (
                                Encoding.UTF8.GetBytes(urlLog), "logs.txt", "text/plain"
                            )
                        }
                    }
                };

            var bugSendingUrl = mainHostUrl + _sendingUrl;
            bugSendingUrl = UnityWebRequest.UnEscapeURL(bugSendingUrl);

            // Logged before the request starts; the callbacks below log either confirmation or
            // failure.
            Debug.Log($"Bugreport sent...");

            NetworkExtensions.PostRequest(bugSendingUrl, debugFormData).Subscribe(answer =>
            {
                Debug.Log("Bugreport send confirmed.");
            }, error => Debug.Log($"Bugreport send failed: {error.Message}"));
        }

        /// <summary>
        /// Activates only the tab at index; an index outside the array leaves every tab inactive.
        /// </summary>
        public void OnDropdownIndexChange(int index)
        {
            for (var i = 0; i < _tabs.Length; i++) _tabs[i].SetActive(i == index);
        }

        /// <summary>
        /// Disables the button until the server answers. It is enabled again when the request
        /// succeeds or fails.
        /// </summary>
        public void Submit()
        {
            var mainHostUrl = Convergence.Ask<IMainHostNameProvider>().GetMainHostUrl();
            
            // Stays disabled until one of the request callbacks below turns it back on.
            _submitButton.interactable = false;
            
            var title = $"{applicationVersion} | {Application.platform} | {LogType}: {Condition.Value}";

            // The body is HTML with br line breaks and holds the error, the typed user message,
            // the stack trace, host and version; the screenshot attachment is re-encoded from the
            // preview sprite that Show set.
            var debugFormData = new Dictionary<string, object>
            {
                {
                    "subject",
                    title.Length > 255
                        ? title.Substring(0, 255)
                        : title
                },
                {
                    "message",
                    $"<b>Error:</b><br/>{Condition.Value}<br/>" + 
                    $"<br/><b>User message:</b><br/>{_messageInputField.text}<br/>" + 
                    $"<br/><b>Stack Trace:</b><br/><br/>{StackTrace.Value}<br/>" +
                    $"<br/><b>Host:</b><br>{mainHostUrl}<br/>" +
                    $"<br/><b>Build Version:</b><br>{applicationVersion}<br/>" +
                    "------------"
                },
                {
                    "attachments",
                    new object[]
                    {
                        new NetworkExtensions.PostFieldData
                        (
                            _screenshoot.sprite.texture.EncodeToJPG(90), "screenshot.jpg", "image/jpg"
                        ),
                        new NetworkExtensions.PostFieldData
                        (
                            Encoding.UTF8.GetBytes(PreviousMessages.Value), "logs.txt", "text/plain"
                        )
                    }
                }
            };

            var bugSendingUrl = mainHostUrl + _sendingUrl;
            bugSendingUrl = UnityWebRequest.UnEscapeURL(bugSendingUrl);

            Debug.Log($"Bugreport sent...");

            NetworkExtensions.PostRequest(bugSendingUrl, debugFormData).Subscribe(answer =>
            {
                Debug.Log("Bugreport send confirmed.");
                _submitButton.interactable = true;
                // Cleared only on success; a failed send re-enables the button but leaves
                // IsShowing as it was.
                IsShowing = false;
            }, error =>
            {
                Debug.Log($"Bugreport send failed: {error.Message}");
                _submitButton.interactable = true;
            });
        }

        /// <summary>
        /// Renders Camera.main into a screen-sized render texture with a 24-bit depth buffer and
        /// copies it into an RGB24 texture without mipmaps; the caller owns the returned texture.
        /// </summary>
        internal static Texture2D MakeScreenshoot()
        {
            var camera = Camera.main;

            var renderTexture = new RenderTexture(Screen.width, Screen.height, 24);
            camera.targetTexture = renderTexture;
            var screenShot = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
            camera.Render();

            // ReadPixels reads from RenderTexture.active, so this assignment has to come before
            // it.
            RenderTexture.active = renderTexture;
            screenShot.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
            // The camera target and active render texture are reset so normal rendering resumes,
            // then the temporary render texture is destroyed.
            camera.targetTexture = null;
            RenderTexture.active = null;
            Destroy(renderTexture);

            // Apply uploads the read pixels so the texture can be shown and encoded.
            screenShot.Apply();
            return screenShot;
        }
    }

    public class LogCallbackEventArgs
    {
        public string Condition;
        public string StackTrace;
        /// <summary>
        /// Set to the local time when the entry is created; the report formats it as HH:mm:ss.
        /// </summary>
        public DateTime Time = DateTime.Now;
        public MaskableLogType LogType;
    }
}
