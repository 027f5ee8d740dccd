/*
 * Opens a URL with Application.OpenURL. The target argument is ignored, Disarm does nothing, and
 * openURL just calls Arm.
 */
using UnityEngine;

namespace Prividex.Code.Common.Utils {
	public static class OpenUrl {
		public static void Arm (string url, string target) {
			Application.OpenURL(url);
		}

        public static void Disarm () { }

		public static void openURL(string url, string target) {
			Arm(url, target);
		}
	}
}
