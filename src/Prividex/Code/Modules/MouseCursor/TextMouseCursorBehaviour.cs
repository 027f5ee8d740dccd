/*
 * Hover component for text areas that picks a black or white text cursor. The serialized
 * cursorColor either fixes the colour or, in Auto, chooses it by sampling the screen pixel under
 * the mouse. It re-evaluates on enter and whenever the mouse moves while hovered. Auto sampling
 * runs in a coroutine that waits for the end of the frame, when the rendered pixels can be read
 * into the 1x1 texture created in Awake.
 */
using System;
using System.Collections;
using Prividex.Code.Common;
using EnumsAndConstants = Prividex.Code.Common.EnumsAndConstants;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Prividex.Code.Modules.MouseCursor
{
    internal class TextMouseCursorBehaviour : AbstractMouseCursorBehaviour
    {
        private enum CursorColors
        {
            Auto,
            Black,
            White
        }
        
        [SerializeField]
        private CursorColors cursorColor = CursorColors.Auto;

        private Vector3 lastMousePosition;
        
        private Texture2D texture;

        private void Awake()
        {
            texture = new Texture2D(1, 1);
        }

        public override void OnPointerEnter(PointerEventData eventData)
        {
            base.OnPointerEnter(eventData);
            // Seeds the position so the coroutine samples the entry point and Update does not
            // resample on the next frame.
            lastMousePosition = Input.mousePosition;
            // The base may refuse a Selectable that is not interactable, in which case nothing is
            // drawn.
            if (IsPointerOver)
            {
                UpdateCursorValue();
            }
        }

        private void Update()
        {
            if (IsPointerOver)
            {
                Vector3 mousePosition = Input.mousePosition;

                // Sampling only on movement avoids work on every frame, though in Auto mode each
                // move still starts a coroutine.
                if (mousePosition != lastMousePosition)
                {
                    lastMousePosition = mousePosition;
                    UpdateCursorValue();
                }
            }
        }

        private void UpdateCursorValue()
        {
            switch (cursorColor)
            {
                case CursorColors.Auto:
                    StartCoroutine(CheckCursorColors());
                    break;
                case CursorColors.Black:
                    Cursor = EnumsAndConstants.MouseCursors.TextBlack;
                    ApplyCursor();
                    break;
                case CursorColors.White:
                    Cursor = EnumsAndConstants.MouseCursors.TextWhite;
                    ApplyCursor();
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private IEnumerator CheckCursorColors()
        {
            yield return new WaitForEndOfFrame();
            // Rechecked because the pointer may have left during the wait, and applying then would
            // override the Default the base just restored.
            if (IsPointerOver)
            {
                // This only works for the up to date frame and only if the next line is done immediately after this one.
                texture.ReadPixels(new Rect(lastMousePosition, new Vector2(1f, 1f)), 0, 0);

                // We now grab the pixel and store it in a variable.
                var pixel = texture.GetPixel(0, 0);

                // And we then check if the background color is white or black. Then we update the mouse cursor sprite.
                Cursor = pixel.grayscale > 0.5f ? EnumsAndConstants.MouseCursors.TextBlack : EnumsAndConstants.MouseCursors.TextWhite;
                // A light background, e.g. grayscale 0.8, picked TextBlack above, and a dark one,
                // e.g. 0.3, picked TextWhite. The cursor is applied as a regular cursor, so an
                // active super cursor still hides it.
                ApplyCursor();
            }
        }

        private void OnDestroy()
        {
            // The texture was created at runtime in Awake, so it is destroyed explicitly with the
            // component.
            Destroy(texture);
        }
    }
}
