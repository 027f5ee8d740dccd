/*
 * Raycasts the current EventSystem at the mouse position and reports which UI objects are hit;
 * each method performs its own fresh raycast.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using System.Linq;

namespace Prividex.Code.Common.Utils
{
	public static class RaycastUtils
	{
		public static GameObject GetFirstObjectUnderPointer()
		{
			var eventData = new PointerEventData(EventSystem.current);
			eventData.position = Input.mousePosition;
			var current = new List<RaycastResult>();
			EventSystem.current.RaycastAll(eventData, current);
			// RaycastAll returns hits sorted front to back, so the first is the topmost object; no
			// hit gives null.
			return current.Any() ? current.First().gameObject : null;
		}

		public static List<GameObject> GetAllObjectsUnderPointer()
		{
			var eventData = new PointerEventData(EventSystem.current);
			eventData.position = Input.mousePosition;
			var current = new List<RaycastResult>();
			EventSystem.current.RaycastAll(eventData, current);
			var objectsUnder = new List<GameObject>();
			// Gives an empty list, not null, when nothing is hit.
			objectsUnder.AddRange(current.Select(result => result.gameObject));
			return objectsUnder;
		}

		public static bool IsObjectUnderPointer(GameObject gameObject)
		{
			if (gameObject == null)
			{
				return false;
			}
			var eventData = new PointerEventData(EventSystem.current);
			eventData.position = Input.mousePosition;
			var current = new List<RaycastResult>();
			EventSystem.current.RaycastAll(eventData, current);
			// Matches by reference against every hit, not only the topmost.
			return current.Exists(result => result.gameObject == gameObject);
		}
	}
}
