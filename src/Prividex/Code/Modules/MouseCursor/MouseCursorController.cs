/*
 * Central cursor switcher that registers itself with the convergence in Awake so hover behaviours
 * can resolve it with Ask. It keeps two layers. A super cursor, while not Default, overrides what
 * is shown. A regular cursor is always recorded but displayed only when no super cursor is set.
 * Both paths end in ActuallySetCursorGraphicTo, which maps the enum to a texture and hot spot and
 * calls Cursor.SetCursor unless touch mode is on.
 */
using System.Collections.Generic;
using com.rensavik.Unity.Convergence.Abstractions;
using Prividex.Code.Common;
using EnumsAndConstants = Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Interfaces;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Prividex.Code.Modules.MouseCursor
{
    internal class MouseCursorController : MonoBehaviour, IMouseCursorController, Prividex.Code.Common.Abstractions.IMouseCursorController
    {
        [SerializeField]
        private AbstractConvergence convergence;
        
        [SerializeField]
        private Texture2D targetingCursorTexture;
        
        [SerializeField]
        private Texture2D pointerCursorTexture;
        
        [SerializeField]
        private Texture2D textBlackCursorTexture;
                
        [SerializeField]
        private Texture2D textWhiteCursorTexture;
        
        [SerializeField]
        private Texture2D resizeHorizontalTexture;
        
        [SerializeField]
        private Texture2D resizeVerticalTexture;
        
        [SerializeField]
        private Texture2D resizeDiagonalNWSETexture;
        
        [SerializeField]
        private Texture2D resizeDiagonalSWNETexture;
        
        /// <summary>
        /// Default maps to null, which Cursor.SetCursor treats as the system cursor.
        /// </summary>
        private Dictionary<EnumsAndConstants.MouseCursors, Texture2D> cursorToTexture;
        /// <summary>
        /// Keyed by texture, not enum. Building it requires every serialized texture to be assigned
        /// and distinct, since a null texture throws on width and a null or duplicate key throws on
        /// Add.
        /// </summary>
        private Dictionary<Texture2D, Vector2> textureToHotSpot;

        /// <summary>
        /// While anything other than Default, this wins over the regular cursor.
        /// </summary>
        private EnumsAndConstants.MouseCursors currentSuperCursor = EnumsAndConstants.MouseCursors.Default;
        
        /// <summary>
        /// Remembered even while a super cursor hides it, so clearing the super cursor can restore
        /// it.
        /// </summary>
        private EnumsAndConstants.MouseCursors currentRegularCursor = EnumsAndConstants.MouseCursors.Default;

        private void Awake()
        {
            convergence.Register(this);

            cursorToTexture = new Dictionary<EnumsAndConstants.MouseCursors, Texture2D>
            {
                { EnumsAndConstants.MouseCursors.Default, null },
                { EnumsAndConstants.MouseCursors.TargetingBox, targetingCursorTexture },
                { EnumsAndConstants.MouseCursors.Pointer, pointerCursorTexture },
                { EnumsAndConstants.MouseCursors.TextBlack, textBlackCursorTexture },
                { EnumsAndConstants.MouseCursors.TextWhite, textWhiteCursorTexture },
                { EnumsAndConstants.MouseCursors.ResizeHorizontal, resizeHorizontalTexture },
                { EnumsAndConstants.MouseCursors.ResizeVertical, resizeVerticalTexture },
                { EnumsAndConstants.MouseCursors.ResizeDiagonalNWSE, resizeDiagonalNWSETexture },
                { EnumsAndConstants.MouseCursors.ResizeDiagonalSWNE, resizeDiagonalSWNETexture }
            };

            // Most hot spots are the texture centre, e.g. a 32x32 texture gives (16, 16); the
            // pointer uses a fixed (13, 5) offset from its top-left corner.
            textureToHotSpot = new Dictionary<Texture2D, Vector2>()
            {
                {
                    targetingCursorTexture,
                    new Vector2(targetingCursorTexture.width / 2f, targetingCursorTexture.height / 2f)
                },
                {
                    pointerCursorTexture,
                    new Vector2(13f, 5f)
                },
                {
                    textBlackCursorTexture,
                    new Vector2(textBlackCursorTexture.width / 2f, textBlackCursorTexture.height / 2f)
                },
                {
                    textWhiteCursorTexture,
                    new Vector2( textWhiteCursorTexture.width / 2f, textWhiteCursorTexture.height / 2f)
                },
                {
                    resizeHorizontalTexture,
                    new Vector2(resizeHorizontalTexture.width / 2f, resizeHorizontalTexture.height / 2f)
                },
                {
                    resizeVerticalTexture,
                    new Vector2(resizeVerticalTexture.width / 2f, resizeVerticalTexture.height / 2f)
                },
                {
                    resizeDiagonalNWSETexture,
                    new Vector2(resizeDiagonalNWSETexture.width / 2f, resizeDiagonalNWSETexture.height / 2f)
                },
                {
                    resizeDiagonalSWNETexture,
                    new Vector2(resizeDiagonalSWNETexture.width / 2f, resizeDiagonalSWNETexture.height / 2f)
                }
            };
        }

        private void OnDestroy()
        {
            convergence?.Unregister(this);
        }


        /// <summary>
        /// Sets the super cursor to the newCursor.
        /// Will continue showing that cursor until SetSuperCursorTo(Default) is called, even if the Regular cursor changes.
        ///
        /// Returns true if it succeeds, or false if it failed because a cursor is already set as a super cursor.
        /// </summary>
        public bool SetSuperCursorTo(EnumsAndConstants.MouseCursors newCursor)
        {
            // Clearing always succeeds and redraws the remembered regular cursor.
            if (newCursor == EnumsAndConstants.MouseCursors.Default)
            {
                currentSuperCursor = EnumsAndConstants.MouseCursors.Default;
                SetRegularCursorTo(currentRegularCursor);
                return true;
            }

            // An active super cursor cannot be replaced, e.g. with TargetingBox active,
            // SetSuperCursorTo(Pointer) returns false and changes nothing.
            if (currentSuperCursor != EnumsAndConstants.MouseCursors.Default)
            {
                return false;
            }

            currentSuperCursor = newCursor;
            ActuallySetCursorGraphicTo(newCursor);
            return true;
        }

        public void SetRegularCursorTo(EnumsAndConstants.MouseCursors newCursor)
        {
            // The graphic changes only when no super cursor is active, but the value is stored
            // either way so it can be restored later.
            if (currentSuperCursor == EnumsAndConstants.MouseCursors.Default)
            {
                ActuallySetCursorGraphicTo(newCursor);
            }

            currentRegularCursor = newCursor;
        }

        private void ActuallySetCursorGraphicTo(EnumsAndConstants.MouseCursors newCursor)
        {
            Texture2D texture;
            Vector2 hotSpot;

            // An enum missing from the map leaves texture null, falling back to the system cursor
            // with a zero hot spot.
            cursorToTexture.TryGetValue(newCursor, out texture);
            if (texture != null)
            {
                textureToHotSpot.TryGetValue(texture, out hotSpot);
            }
            else
            {
                hotSpot = Vector2.zero;
            }

            if (!ApplicationConfig.IsTouchMode)
            {
                // If we are on touch mode, then cursors don't exist so clicking buttons will emit an exception
                Cursor.SetCursor(texture, hotSpot, CursorMode.Auto);
            }
        }

        public EnumsAndConstants.MouseCursors GetCurrentSuperCursor()
        {
            return currentSuperCursor;
        }
    }
}
