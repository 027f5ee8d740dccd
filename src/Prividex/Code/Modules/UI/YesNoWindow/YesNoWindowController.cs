/*
 * Opens yes/no confirmation dialogs through the UI manager and connects their buttons and close
 * notification to callbacks supplied by the caller. The controller registers with MainConvergence
 * on Awake, unregisters on OnDestroy and looks up IUiManager in Start. All three public Show
 * overloads go through the private Show, which opens a new instance from the prefab, sets the
 * texts and attaches listeners. The title overload then changes which text fields are visible, and
 * the URL overload gives the Yes button a link instead of a handler.
 */
using System;
using Prividex.Code.Common.Abstractions.OpenUrlWorkaround;
using Prividex.Code.Common.Abstractions.UI.YesNoWindow;
using Prividex.Code.Modules.MainConvergenceShortcut;
using Prividex.Code.Modules.UI.Management.Abstractions;
using UnityEngine.UI;
using UnityEngine;

namespace Prividex.Code.Modules.UI.YesNoWindow
{
    public class YesNoWindowController : MonoBehaviour, IYesNoWindow, Prividex.Code.Common.Interfaces.UI.YesNoWindow.IYesNoWindow
    {
        [SerializeField] private YesNoWindowBindings prefab;

        private IUiManager uiManager;

        /// <summary>
        /// Holds the dialog opened most recently; the title overload reads it right after the
        /// private Show returns to adjust that same instance.
        /// </summary>
        private YesNoWindowBindings instance;

        private void Awake()
        {
            MainConvergence.Register(this);
        }

        private void OnDestroy()
        {
            MainConvergence.Unregister(this);
        }

        private void Start()
        {
            // uiManager stays null until this runs, so Show must not be called before Start.
            uiManager = MainConvergence.Ask<IUiManager>();
        }

        public void Show(string bodyMessage, string yesButtonLabel, string noButtonLabel, Action yesHandler, Action noHandler)
        {
            Show(bodyMessage, yesButtonLabel, noButtonLabel, yesHandler, noHandler, null, null);
        }

        public void Show(string titleMessage, string bodyMessage, string yesButtonLabel, string noButtonLabel, Action yesHandler, Action noHandler)
        {
            // Opens the dialog as the shorter overload does, then copies the body into
            // ExtraMessageTextField and hides MessageTextField, so this layout shows a title above
            // the extra message.
            Show(bodyMessage, yesButtonLabel, noButtonLabel, yesHandler, noHandler, null, null);

            instance.TitleTextField.text = titleMessage;
            instance.ExtraMessageTextField.text = bodyMessage;
            
            instance.TitleTextField.gameObject.SetActive(true);
            instance.ExtraMessageTextField.gameObject.SetActive(true);
            instance.MessageTextField.gameObject.SetActive(false);
        }

        public void Show(string bodyMessage, string yesButtonLabel, string noButtonLabel, string yesUrl, string urlOpenTarget, Action noHandler)
        {
            // There is no yes handler here: pressing Yes only closes the dialog, and the
            // workaround component receives the URL and its target.
            Show(bodyMessage, yesButtonLabel, noButtonLabel, null, noHandler, yesUrl, urlOpenTarget);
        }

        private void Show(string bodyMessage, string yesButtonLabel, string noButtonLabel, Action yesHandler, Action noHandler, string yesUrl, string urlOpenTarget)
        {
            // Shared by the three callbacks of this one dialog, so a close that follows a button
            // press does not run noHandler a second time.
            var isClosed = false;

            // A fresh instance per call; the field only tracks the newest dialog, and each
            // callback clears it while it still refers to that callback's own dialog.
            var window = uiManager.OpenUiByPrefab<YesNoWindowBindings>(prefab);
            instance = window;

            // Runs noHandler when the dialog closes without either button being pressed, which
            // counts as choosing No.
            instance.OnCloseDispatcher.OnClose += () =>
            {
                if (isClosed)
                {
                    return;
                }
                
                isClosed = true;
                
                if (instance == window)
                {
                    instance = null;
                }
                
                noHandler?.Invoke();
			};

            instance.MessageTextField.text = bodyMessage;
            instance.YesButtonLabel.text = yesButtonLabel;
            instance.NoButtonLabel.text = noButtonLabel;

            instance.YesButton.onClick.AddListener(() =>
            {
                // Set before the close so that an OnClose raised by this close returns early
                // instead of running noHandler in addition to yesHandler.
                isClosed = true;

                // Closes the dialog only if the manager still reports this instance as open.
                if (window != null && window.gameObject != null && uiManager.IsUiInstanceOpen(window.gameObject))
                {
                    uiManager.CloseUiInstance(window.gameObject);
                }

                if (instance == window)
                {
                    instance = null;
                }

                yesHandler?.Invoke();
            });
            // In the handler-based overloads, yesUrl and urlOpenTarget are both null.
            instance.YesButton.GetComponent<IOpenUrlButtonWorkaround>().SetUrl(yesUrl, urlOpenTarget);
            instance.NoButton.onClick.AddListener(() =>
            {
                isClosed = true;

                if (window != null && window.gameObject != null && uiManager.IsUiInstanceOpen(window.gameObject))
                {
                    uiManager.CloseUiInstance(window.gameObject);
                }

                if (instance == window)
                {
                    instance = null;
                }

                noHandler?.Invoke();
            });
        }
    }
}
