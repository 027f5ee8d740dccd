/*
 * Shows a hover hint with text, the mouse position and a remotely loaded icon by raising Unity
 * events that other components are wired to. Start fetches the texture factory and host-name
 * provider from the convergence, so Start must run before Show. Show raises events only when the
 * hint is hidden or its text or icon has changed, hiding it first in the latter case. Each icon
 * download gets a sequence number, and only the newest response reaches onShowTexture.
 */
using com.rensavik.Unity.Convergence.Abstractions;
using Prividex.Code.Abstractions.TexturesFactory;
using Prividex.Code.Common.Interfaces;
using UnityEngine;
using UnityEngine.Events;

namespace Prividex.Code.Modules.Locations.Interactions
{
    class LocationsOverObjectHint : MonoBehaviour
    {
        [SerializeField] private AbstractConvergence mainConvergence;
        [SerializeField] private UnityEvent onStart;
        [SerializeField] private UnityEvent onShow;
        [SerializeField] private UnityEvent<string> onShowText;
        [SerializeField] private UnityEvent<Vector3> onShowPosition;
        [SerializeField] private UnityEvent<Texture2D> onShowTexture;
        [SerializeField] private UnityEvent onHide;

        private bool isShown;
        private ITexturesFactory texturesFactory;
        private IMainHostNameProvider hostnameProvider;
        private string text;
        private string iconPath;
        private int requestNumber;

        private void Start()
        {
            texturesFactory = mainConvergence.Ask<ITexturesFactory>();
            hostnameProvider = mainConvergence.Ask<IMainHostNameProvider>();
            onStart.Invoke();
        }

        internal void Show(string text, string iconPath)
        {
            // Repeated calls with the same text and icon while shown do nothing, so they neither
            // restart the download nor move the hint.
            if (!isShown || this.text != text || this.iconPath != iconPath)
            {
                if (isShown)
                {
                    Hide();
                }
                this.text = text;
                this.iconPath = iconPath;
                isShown = true;
                onShow.Invoke();
                onShowText.Invoke(text);
                onShowPosition.Invoke(Input.mousePosition);
                var iconUrl = hostnameProvider.GetMainHostUrl() + "files/" + iconPath;
                // The local copy captured by the callback is checked against the field later. For
                // example, if request 1's texture arrives after request 2 started, 1 != 2 and it
                // is dropped.
                var requestNumber = ++this.requestNumber;
                texturesFactory.GetRemoteTextureAsync(iconUrl,
                    texture2D =>
                    {
                        HandleIconTexture(texture2D, requestNumber);
                    });
            }
        }

        private void HandleIconTexture(Texture2D texture2D, int requestNumber )
        {
            if (requestNumber == this.requestNumber)
            {
                onShowTexture.Invoke(texture2D);
            }
        }

        /// <summary>
        /// Hide leaves requestNumber unchanged, so a pending icon from the last Show is still
        /// delivered after hiding.
        /// </summary>
        internal void Hide()
        {
            if (isShown)
            {
                isShown = false;
                onHide.Invoke();
            }
        }
    }
}
