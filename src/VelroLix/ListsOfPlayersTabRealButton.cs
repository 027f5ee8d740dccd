/*
 * Forwards pointer-down and pointer-exit events from the event system as C# events, so a presenter
 * can start and cancel a long press without implementing the handlers itself.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace VelroLix
{
	public class ListsOfPlayersTabRealButton : MonoBehaviour, IPointerDownHandler, IPointerExitHandler
	{
		public event Action<PointerEventData> OnPointerDownEvent;
		public event Action<PointerEventData> OnPointerExitEvent;

		public void OnPointerDown(PointerEventData eventData)
		{
			OnPointerDownEvent?.Invoke(eventData);
		}

		public void OnPointerExit(PointerEventData eventData)
		{
			OnPointerExitEvent?.Invoke(eventData);
		}
	}
}
