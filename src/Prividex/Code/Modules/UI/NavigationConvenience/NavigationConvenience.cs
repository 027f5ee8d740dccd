/*
 * Adds keyboard navigation to a Unity UI. Tab and Shift+Tab step through the active objects of
 * navigationOrder, and Enter on one of them raises onAnySelectedEnterPress. Every selection change
 * goes through the static Select helper, which acts on EventSystem.current rather than on state
 * kept here.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
namespace Prividex.Code.Modules.UI.NavigationConvenience {
	internal class NavigationConvenience : MonoBehaviour {
		[SerializeField] private GameObject defaultSelection;
		[SerializeField] private List<GameObject> navigationOrder;
		[SerializeField] private bool wrapTabNavigation;
		[SerializeField] private bool deselectOnEnterPress;
		[SerializeField] private bool deselectOnDisable;
		[SerializeField] private bool navigateEvenWithoutSelection;
		[SerializeField] private UnityEvent onAnySelectedEnterPress;
		
		/// <summary>
		/// Rebuilt on each call, so positions count only objects active in the hierarchy right now.
		/// </summary>
		private List<GameObject> GetNavigationList() {
			return navigationOrder.Where(o => o.activeInHierarchy).ToList();
		}

		/// <summary>
		/// Gives -1 when nothing is selected, there is no current EventSystem, or the selection is
		/// not an active listed object.
		/// </summary>
		private int GetCurrentSelectedIndex() {
			return GetNavigationList().IndexOf(EventSystem.current?.currentSelectedGameObject);
		}

		/// <summary>
		/// The default is applied on every enable as well as at Start, so re-enabling restores it.
		/// </summary>
		private void OnEnable() {
			if (defaultSelection != null) {
				Select(defaultSelection);
			}
		}

		private void Start() {
			if (defaultSelection != null) {
				Select(defaultSelection);
			}
		}

		private void Update() {
			if (Input.GetKeyDown(KeyCode.Tab) && GetNavigationList().Any()) {
				var shift = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);
				Navigate(shift);
			}

			if ((Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
				&& !(GetCurrentSelectedIndex() == -1)) {
				onAnySelectedEnterPress.Invoke();
				if (deselectOnEnterPress) {
					Select(null);
				}
				return;
			}
		}

		private void Navigate(bool backwards) {
			var navigationList = GetNavigationList();

			var currentIndex = GetCurrentSelectedIndex();

			if (currentIndex != -1) {
				// With three active entries and index 2 selected, Tab gives 3, which either wraps
				// to index 0 or leaves the selection as it is.
				var nextIndex = currentIndex + (backwards ? -1 : 1);

				// when the calculated index is greater than the last one
				if (nextIndex >= navigationList.Count) {
					// select the first one if wrapping is enabled
					if (wrapTabNavigation) {
						Select(navigationList.First());
					}
					return;
				}

				// when the calculated index is smaller than the first one
				if (nextIndex < 0) {
					// select the last one if wrapping is enabled
					if (wrapTabNavigation) {
						Select(navigationList.Last());
					}
					return;
				}

				// after all the cases with wrapping above, it's safe to just select the next index
				Select(navigationList[nextIndex]);
				return;
			}
			
			// means that there is no selected object 
			if (navigateEvenWithoutSelection && navigationList.Any()) {
				Select(backwards ? navigationList.Last() : navigationList.First());
			}
		}

		/// <summary>
		/// Returns early while the EventSystem is already selecting. It clears the selection before
		/// setting a new one, so null just deselects.
		/// </summary>
		private static void Select(GameObject gameObjectToSelect) {
			var current = EventSystem.current;
			if (current.alreadySelecting) return;
			current.SetSelectedGameObject(null);
			if (gameObjectToSelect != null) {
				current.SetSelectedGameObject(gameObjectToSelect);
			}
		}

		public void SelectFirst() {
			var navigationList = GetNavigationList();
			if (navigationList.Any()) {
				Select(navigationList.First());
			}
		}

		public void SelectNext() {
			Navigate(false);
		}

		public void SelectPrevious() {
			Navigate(true);
		}

		public void SelectDefault() {
			if (defaultSelection != null) {
				Select(defaultSelection);
			}
		}
		
		public void Deselect() {
			Select(null);
		}

		/// <summary>
		/// Deselects only if the selection is one of this list's active objects.
		/// </summary>
		private void OnDisable() {
			if (GetCurrentSelectedIndex() != -1 && deselectOnDisable) {
				Select(null);
			}
		}
	}
}
