/*
 * Arms Clipboard with text from a caller-supplied getter when a pointer presses this object's
 * Button. It disarms when the pointer leaves, one frame after release, or on disable or destroy.
 * Until Setup supplies the getter, presses arm nothing.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using Prividex.Code.Common.Utils;
using Prividex.Code.Modules.CopyToClipboardWorkaround.Abstractions;
using System;
using System.Collections;

namespace Prividex.Code.Modules.CopyToClipboardWorkaround
{
    internal class CopyToClipboardButtonWorkaround : MonoBehaviour, IPointerDownHandler, IPointerExitHandler, IPointerUpHandler, ICopyToClipboardButtonWorkaround
	{
        Button button;
        Func<string> textGetter;

        private void Start()
        {
            button = GetComponent<Button>();
            // Start fails loudly without a Button on this GameObject, since OnPointerDown reads
            // its enabled and interactable flags.
            if (button == null) throw new Exception("Cannot find component 'Button', sorry.");
        }

        public void Setup(Func<string> textGetter)
        {
            this.textGetter = textGetter;
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            // The text is read at press time, so it reflects the value current when the pointer
            // goes down.
            if (textGetter != null && button.enabled && button.interactable)
                Clipboard.Arm(textGetter.Invoke());
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            Clipboard.Disarm();
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            // I know, I could use 'eventData.clickCount' but I need an kind of delay when
            // the buttone is not donwn since the provided information may change on mouse down or up.
            StopAllCoroutines();   
            StartCoroutine(DelayedDisarm());
        }

        private void OnDestroy()
        {
            Clipboard.Disarm();
        }

        private void OnDisable()
        {
            Clipboard.Disarm();
        }

        internal static IEnumerator DelayedDisarm()
        {
            // Yielding null waits one frame, keeping the armed state through the rest of the
            // release frame.
            yield return null;
            Clipboard.Disarm();
        }
    }
}
