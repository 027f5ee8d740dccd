/*
 * Switches the mouse cursor to a pointer while it hovers a link in this object's TextMeshPro text,
 * and back to unset when it leaves. Start fetches the update registry and cursor controller from
 * MainConvergence and registers MyUpdate, which checks for a link every tick. OnDestroy
 * unregisters MyUpdate and restores the cursor.
 */
using com.rensavik.Unity.MyUpdate.Abstractions;
using Prividex.Code.Common.Abstractions;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Modules.MainConvergenceShortcut;
using TMPro;
using UnityEngine;

namespace Prividex.Code.Common.Utils
{
    class TextMeshProLinkCursorChanger : MonoBehaviour
    {
        private Camera                      cam;
        private TextMeshProUGUI             textField;
        /// <summary>
        /// Holds the last state sent to the cursor controller, so MyUpdate calls the controller
        /// only when the hover state changes.
        /// </summary>
        private bool                        isCursorPointer;
        private IMyUpdateRegistry           myUpdateRegistry;
        private IMouseCursorController      mouseCursorController;
        
        private void Start()
        {
            cam = Camera.main;
            textField = GetComponent<TextMeshProUGUI>();

            myUpdateRegistry = MainConvergence.Ask<IMyUpdateRegistry>();
            myUpdateRegistry.RegisterUpdateFunction(MyUpdate);
            mouseCursorController = MainConvergence.Ask<IMouseCursorController>();
        }

        private void MyUpdate()
        {
            var mouseOverLink = TMP_TextUtilities.FindIntersectingLink( textField, Input.mousePosition, cam ) != -1;
            
            if( mouseOverLink == isCursorPointer )
            {
                return;
            }

            mouseCursorController.SetRegularCursorTo(mouseOverLink ? MouseCursors.Pointer : MouseCursors.Unset);

            isCursorPointer = mouseOverLink;
        }

        private void OnDestroy()
        {
            Clear();
        }

        private void Clear()
        {
            // The null-conditional calls cover an object destroyed before Start assigned these
            // fields.
            myUpdateRegistry?.UnregisterUpdateFunction(MyUpdate);
            if (isCursorPointer)
            {
                mouseCursorController?.SetRegularCursorTo(MouseCursors.Unset);
            }
        }
    }
}
