/*
 * Opens a stored URL when the attached button is clicked, choosing one of two paths by platform.
 * Outside WebGL, the click handler calls Application.OpenURL directly. On WebGL, pointer-down arms
 * OpenUrl with the URL and target. That arm is dropped on pointer exit, disable, destroy or Clear,
 * while pointer-up drops it only after one frame. SetUrl must be called first, since a null url
 * means nothing is armed or opened.
 */
using System;
using System.Collections;

using Prividex.Code.Common.Abstractions.OpenUrlWorkaround;
using Prividex.Code.Common.Utils;
using Prividex.Code.Modules.OpenUrlWorkaround.Abstractions;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Prividex.Code.Modules.OpenUrlWorkaround
{
    [RequireComponent(typeof(Button))]
    internal class OpenUrlButtonWorkaround : AbstractUrlButtonWorkaround, IPointerClickHandler, IPointerDownHandler, IPointerExitHandler,
        IPointerUpHandler
    {
        private Button button;
        private string url;
        private string target;

        private void Start()
        {
            // The button is only looked up here, so it stays null until Start has run.
            this.button = this.GetComponent<Button>();
            if (this.button == null)
            {
                throw new Exception("Cannot find component 'Button', sorry.");
            }
        }

        public override void SetUrl(string url, string target)
        {
            this.url = url;
            this.target = target;
        }

        public override void Clear()
        {
            if (Application.platform == RuntimePlatform.WebGLPlayer)
            {
                OpenUrl.Disarm();
            }
            this.url = null;
            this.target = null;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (this.url != null && Application.platform != RuntimePlatform.WebGLPlayer)
            {
                Application.OpenURL(this.url);
            }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            // Arming requires the button to be both enabled and interactable, so a disabled button
            // never arms a URL.
            if (Application.platform == RuntimePlatform.WebGLPlayer && this.url != null && this.button.enabled && this.button.interactable)
            {
                OpenUrl.Arm(this.url, this.target);
            }
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (Application.platform == RuntimePlatform.WebGLPlayer)
            {
                OpenUrl.Disarm();
            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (Application.platform == RuntimePlatform.WebGLPlayer)
            {
                // Disarming runs through a coroutine instead of directly, so the armed state lasts
                // into the next frame after pointer-up.
                StartCoroutine(Disarm());
            }
        }

        private void OnDestroy()
        {
            if (Application.platform == RuntimePlatform.WebGLPlayer)
            {
                OpenUrl.Disarm();
            }
        }

        private void OnDisable()
        {
            if (Application.platform == RuntimePlatform.WebGLPlayer)
            {
                OpenUrl.Disarm();
            }
        }

        /// <summary>
        /// Yielding null waits one frame before disarming. The method reads no instance state.
        /// </summary>
        internal static IEnumerator Disarm()
        {
            yield return null;
            OpenUrl.Disarm();
        }
    }
}
