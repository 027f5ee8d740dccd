/*
 * Copy and Arm both write the text straight to the system clipboard; Disarm does nothing.
 */
using UnityEngine;

namespace Prividex.Code.Common.Utils {
    public static class Clipboard {
        public static void Copy (string textToCopy) {
            GUIUtility.systemCopyBuffer = textToCopy;
        }
        public static void Arm (string textToCopy) {
            GUIUtility.systemCopyBuffer = textToCopy;
        }

        public static void Disarm () { }
    }
}
