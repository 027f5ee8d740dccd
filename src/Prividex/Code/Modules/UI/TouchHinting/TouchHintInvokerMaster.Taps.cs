/*
 * On each left-button press, finds the topmost event-system hit under the pointer and makes its
 * hint slave the single active one, hiding the previously active hint.
 */
using System.Collections.Generic;
using System.Linq;
using Prividex.Code.Common;
using Prividex.Code.Modules.UI.TouchHinting.Abstractions;
using UnityEngine;
using UnityEngine.EventSystems;
using com.rensavik.Unity.Converged;
using com.rensavik.Unity.MyUpdate.Abstractions;

namespace Prividex.Code.Modules.UI.TouchHinting
{
	public partial class TouchHintInvokerMaster : ConvergedMonoBehaviour
	{
		private void MyUpdate()
		{
			if(Input.GetMouseButtonDown(0))
			{
				var raycastResults = new List<RaycastResult>();
				var currentEventSystem = EventSystem.current;
				var pointerEventData = new PointerEventData(EventSystem.current);
				pointerEventData.position = Input.mousePosition;
				currentEventSystem.RaycastAll(pointerEventData, raycastResults);
				// When nothing is hit, the active hint stays shown.
				if(raycastResults.Any())
				{
					// RaycastAll sorts results, so First is the frontmost object, and only that
					// object is checked.
					var slave = raycastResults.First().gameObject.GetComponent<ITouchHintInvokerSlave>();
					if(slave!=null)
					{
						// Tapping the same slave again skips hiding and calls ShowTouchHint again.
						if(activeInvoker != null && activeInvoker != slave)
						{
							activeInvoker.HideTouchHint();
						}
						activeInvoker = slave;
						slave.ShowTouchHint();
					}
					else
					{
						// Tapping a non-slave object dismisses the active hint.
						if(activeInvoker != null)
						{
							activeInvoker.HideTouchHint();
							activeInvoker = null;
						}
					}
				}
			}
		}
	}
}
