/*
 * Clears the EventSystem's selection, but skips this while a selection change is already in
 * progress.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Prividex.Code.Common.Utils {
	internal class Deselector : MonoBehaviour {
		public void Deselect() {
			var currentEventSystem = EventSystem.current;
			if (!currentEventSystem.alreadySelecting) {
				currentEventSystem.SetSelectedGameObject(null);
			}
		}
	}
}
