/*
 * Test driver that initializes the list one frame after Start, with one entry per serialized
 * element, and recomputes visibility every frame. State changes move shown elements to their rect
 * and recolor hidden ones.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.UI;

using VelroLix;
using VelroLix.Common.UI.OptimizedList;

namespace VelroLix.Common.UI.OptimizedList.Test
{
	public class OptimizedListTest : MonoBehaviour
	{
		[SerializeField] OptimizedList _optimizedList;
		[SerializeField] OptimizedListTestElement[] _elements;
		
		IEnumerator Start()
		{
			yield return null; // дождаться инициализации корневой канвы
			_optimizedList.Initialize(_elements.Length);
		}

		void Update()
		{
			_optimizedList.UpdateElementsVisibility();
		}

		public void OnElementStateChange(OptimizedListElementState state)
		{
			Debug.Log($"State = {state}");
			if (state.IsVisible) _elements[state.Index].Show(state.Rect);
			else _elements[state.Index].Hide();
		}
	}
}
