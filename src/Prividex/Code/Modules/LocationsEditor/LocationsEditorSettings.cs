/*
 * Stores the editor's objects-menu visibility in PlayerPrefs as the integer 1 or 0 under a key
 * with a fixed prefix.
 */
using System;
using UnityEngine;

namespace Prividex.Code.Modules.LocationsEditor
{
    internal class LocationsEditorSettings : MonoBehaviour
    {
        private const string prefix = "LocationsEditor_";

        private const string isObjectsMenuVisible = "IsObjectsMenuVisible";

        public static void SaveObjectsMenuVisibility(bool value)
        {
            PlayerPrefs.SetInt($"{prefix}{isObjectsMenuVisible}", Convert.ToInt32(value));
            // Save writes the preferences to disk now rather than when the application quits.
            PlayerPrefs.Save();
        }

        public static void LoadObjectsMenuVisibility(Action<bool> callback)
        {
            // A key that was never saved reads as 0, so visibility loads as false; the value is
            // handed to the callback synchronously.
            callback(Convert.ToBoolean(PlayerPrefs.GetInt($"{prefix}{isObjectsMenuVisible}")));
        }
    }
}
