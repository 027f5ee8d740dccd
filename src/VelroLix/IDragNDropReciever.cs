/*
 * Callbacks a drop target receives while a dragged RectTransform and its payload hover over it,
 * leave it or drop on it.
 */
using UnityEngine;

namespace VelroLix
{
	public interface IDragNDropReciever
	{
		void OnDraggingOver(RectTransform draggable, object package);
		void OnStopDraggingOver(RectTransform draggable, object package);
		void OnDrop(RectTransform draggable, object package);
	}
}
