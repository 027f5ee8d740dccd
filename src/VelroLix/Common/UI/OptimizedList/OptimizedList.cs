/*
 * Virtualizes a scrolling list or grid of equally sized elements. It computes the content height
 * from the element count and layout, and on each visibility pass it works out which lines fall
 * inside the viewport. Elements entering or leaving that range are reported as state events
 * carrying their layout rect. Initialize must run before UpdateElementsVisibility, because it
 * allocates the per-element flags and sets the line counts. Each change reaches both the C# event
 * and the serialized UnityEvent.
 */
using System;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

using VelroLix;

namespace VelroLix.Common.UI.OptimizedList
{
	public class OptimizedList : MonoBehaviour
	{
		/// <summary>
		/// Height from the last UpdateHeight call.
		/// </summary>
		[NonSerialized] public float ContentHeight;
		/// <summary>
		/// Written from outside; only a negative value shifts the visible window, as a fraction of
		/// the parent height.
		/// </summary>
		[NonSerialized] public float ContentYOffset;

		[SerializeField] private OptimizedListLayout _layout;
		[SerializeField] private float _elementWidth;
		[SerializeField] private float _elementHeight;
		[SerializeField] private float _marginX;
		[SerializeField] private float _marginY;

		[Tooltip( "Корень иерархии скроллящегося контента (трансформация лежащая в Content у ScrollRect)" ), SerializeField] private RectTransform _parent;
		[Tooltip( "Родитель элементов - обычно совпадает с parent, но необязательно" ), SerializeField] private RectTransform _container;
		[SerializeField] private RectTransform _viewportRect;
		[SerializeField] private ScrollRect _scrollRect;
		[SerializeField] private RectTransform _verticalScrollbarRectTransform;
		[SerializeField] private OptimizedListElementStateUnityEvent _onElementStateChangeUnityEvent;

		private int _elementsCount;
		/// <summary>
		/// One flag per element, so an event fires only when an element's flag flips and repeated
		/// passes stay quiet for unchanged elements.
		/// </summary>
		private bool[] _elementsInView;

		/// <summary>
		/// Per-row count and row count from the last UpdateHeight, used by the visibility pass to
		/// map rows to element indices.
		/// </summary>
		private int _elementsCountInLine;
		private int _lineCount;

		public OptimizedListLayout Layout { get => _layout; set => _layout = value; }
		public float ElementWidth { get => _elementWidth; set => _elementWidth = value; }
		public float ElementHeight { get => _elementHeight; set => _elementHeight = value; }
		public float MarginX { get => _marginX; set => _marginX = value; }
		public float MarginY { get => _marginY; set => _marginY = value; }

		public event Action<OptimizedListElementState> OnElementStateChangeEvent;

		public void Initialize(int elementsCount, bool andSetContentHeight = true, bool? withVerticalScrollBar = null)
		{
			_elementsCount = elementsCount;
			_elementsInView = new bool[elementsCount];

			UpdateHeight(andSetContentHeight, withVerticalScrollBar);
		}

		public void UpdateHeight(bool andSetParentRectTransformHeight = true, bool? withVerticalScrollBar = null)
		{
			float contentHeight = 0f;
			switch (_layout)
			{
				case OptimizedListLayout.Grid:
					float fullWidth = _container.rect.width;
					if (withVerticalScrollBar != null && withVerticalScrollBar.Value) fullWidth -= _verticalScrollbarRectTransform.rect.width;

					_elementsCountInLine = 0;
					// Width 500, element 100 and margin 10 give floor(400 / 110) + 1 = 4 per row;
					// anything narrower than two elements plus a margin gets 1.
					if (fullWidth < (_elementWidth * 2f + _marginX))
						_elementsCountInLine = 1;
					else
						_elementsCountInLine = Mathf.FloorToInt((fullWidth - _elementWidth) / (_elementWidth + _marginX)) + 1;
					// Rounds up, so 10 elements at 4 per row make 3 rows.
					_lineCount = Mathf.CeilToInt(_elementsCount / (float)_elementsCountInLine);
					break;

				case OptimizedListLayout.List:
					_elementsCountInLine = 1;
					_lineCount = _elementsCount;
					break;
			}

			// Rows plus the gaps between them: 3 rows of 50 with margin 5 give 150 + 10 = 160.
			contentHeight = _lineCount * _elementHeight;
			if (_lineCount > 1) contentHeight += (_lineCount - 1) * _marginY;

			// A grid taller than the viewport is recomputed once, with the scrollbar width taken
			// off. The nested call passes true, so it cannot recurse again.
			if (_layout == OptimizedListLayout.Grid && contentHeight > _viewportRect.rect.height && withVerticalScrollBar == null)
			{
				UpdateHeight(andSetParentRectTransformHeight, true);
				return;
			}

			ContentHeight = contentHeight;
			_container.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, contentHeight);
			if (andSetParentRectTransformHeight) _parent.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, contentHeight);
		}

		public void UpdateElementsVisibility()
		{
			if (_elementsCount == 0) return;

			// Everything below is a fraction of the parent's height, so the parent must have a
			// nonzero height.
			float normalizedElementHeight = _elementHeight / _parent.rect.height;
			float marginedNormalizedElementHeight = (_elementHeight + _marginY) / _parent.rect.height;

			// Scroll fraction runs from 0 at the top to 1 at the bottom.
			float normalizedElementPositionInContainer = 1f - _scrollRect.normalizedPosition.y;
			float viewportHeigth = _viewportRect.rect.height;
			float normalizedViewportHeight = viewportHeigth / _parent.rect.height;
			if (normalizedViewportHeight > 1f) normalizedViewportHeight = 1f;
			float normalizedViewportOffsetInContainer = 1f - normalizedViewportHeight;

			// Parent 1000 and viewport 250 give a viewport fraction of 0.25. Halfway scrolled, the
			// window runs from 0.75 * 0.5 = 0.375 to 0.625.
			float normalizedViewportStartPos = (normalizedViewportOffsetInContainer * normalizedElementPositionInContainer);
			float normalizedViewportEndPos = normalizedViewportStartPos + normalizedViewportHeight;

			int lineToDrawElementsStartPos = 0, lineToDrawElementsEndPos;

			// учитывать смещение контейнера при высоте контента больше высоты viewport
			if (ContentYOffset < 0f)
			{
				float offset = ContentYOffset / _parent.rect.height;
				normalizedViewportStartPos += offset;
				normalizedViewportEndPos += offset;
			}

			// Row 0 is included while the window starts within the first element. With element 50
			// and margin 10 (0.05 and 0.06), a start of 0.375 gives floor(0.325 / 0.06) + 1 = row
			// 6.
			if (normalizedViewportStartPos <= normalizedElementHeight)
				lineToDrawElementsStartPos = 0;
			else
				lineToDrawElementsStartPos = Mathf.FloorToInt((normalizedViewportStartPos - normalizedElementHeight) / marginedNormalizedElementHeight) + 1;
			// Exclusive end row: ceil(0.625 / 0.06) = 11, so rows 6 to 10 are shown.
			lineToDrawElementsEndPos = Mathf.CeilToInt(normalizedViewportEndPos / marginedNormalizedElementHeight);

			int startIndex = lineToDrawElementsStartPos * _elementsCountInLine;
			int endIndex = lineToDrawElementsEndPos * _elementsCountInLine;
			if (endIndex > _elementsCount) endIndex = _elementsCount;

			// Hides are sent before any shows in the same pass.
			for (int index = 0; index < _elementsCount; index++)
			{
				if ((index < startIndex || index >= endIndex) && _elementsInView[index])
				{
					_elementsInView[index] = false;
					OnElementStateChangeEvent?.Invoke(new OptimizedListElementState(index, false));
					_onElementStateChangeUnityEvent.Invoke(new OptimizedListElementState(index, false));
				}
			}

			for (int index = startIndex; index < endIndex; index++)
			{
				// Already shown elements are skipped, so each sends one show until it is hidden
				// again.
				if (_elementsInView[index]) continue;

				float startXPos = 0f;
				switch (_layout)
				{
					case OptimizedListLayout.Grid:
						int positionInLine = index % _elementsCountInLine;
						startXPos = positionInLine * _elementWidth;
						if (positionInLine > 0) startXPos += positionInLine * _marginX;
						break;

					case OptimizedListLayout.List:
						startXPos = 0f;
						break;
				}

				// Y runs downward from the top, hence the negative Y in the rect. With 4 per row,
				// width 100, margin 10, height 50 and margin 5, index 6 gets (220, -55, 100, 50).
				int line = index / _elementsCountInLine;
				float startYPos = line * _elementHeight;
				if (line > 0) startYPos += line * _marginY;
				Rect rect = new Rect
				(
					startXPos,
					-startYPos,
					_elementWidth,
					_elementHeight
				);

				_elementsInView[index] = true;
				OnElementStateChangeEvent?.Invoke(new OptimizedListElementState(index, true, rect));
				_onElementStateChangeUnityEvent.Invoke(new OptimizedListElementState(index, true, rect));
			}
		}
	}

	/// <summary>
	/// A hidden state carries an empty rect.
	/// </summary>
	[Serializable]
	public struct OptimizedListElementState
	{
		public int Index;
		public bool IsVisible;
		public Rect Rect;

		public OptimizedListElementState(int index, bool isVisible)
		{
			Index = index;
			IsVisible = isVisible;
			Rect = new Rect();
		}
		public OptimizedListElementState(int index, bool visible, Rect rect)
		{
			Index = index;
			IsVisible = visible;
			Rect = rect;
		}

		public override string ToString() => $"IsVisible = {IsVisible}, Index = {Index}, Rect = {Rect}";
	}

	[Serializable]
	public class OptimizedListElementStateUnityEvent : UnityEvent<OptimizedListElementState> { }
}
