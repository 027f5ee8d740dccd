/*
 * Lets the user resize a UI RectTransform by dragging a square zone at one of its top corners.
 * Each FastUpdate first checks that the pointer is over this rect and that the topmost UI raycast
 * hit belongs to this component. It then classifies the pointer position into a zone and updates
 * the cursor. A left-button press in a zone snapshots position and size, disables the listed
 * draggers and switches to Resizing. While the button is held, size and anchored position are
 * recomputed from that snapshot and the total mouse delta, and release restores the draggers; the
 * start, per-frame and finish events all receive the current sizeDelta.
 */
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Interfaces;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

namespace VelroLix
{
	public class ResizableRectTransformBehaviour : FastUpdatableMonoBehaviour
	{
		[SerializeField]
		private RectTransform _transformToResize;
		[SerializeField]
		private float _widthOfResizeArea;
		[SerializeField]
		private Vector2 _minimumSize;
		[SerializeField]
		private Vector2IntValue _leftTopBorder;
		[SerializeField]
		private Vector2IntValue _bottomRightBorder;
		[SerializeField]
		private Vector2UnityEvent _onResizeStart;
		[SerializeField]
		private Vector2UnityEvent _onResizing;
		[SerializeField]
		private Vector2UnityEvent _onResizeFinish;

		/// <summary>
		/// Null entries are skipped both when disabling at press and when re-enabling at release.
		/// </summary>
		[Tooltip("Задизейблим на случай пересечения областей драга и ресайза")]
		[SerializeField]
		private SimpleDragger[] _draggers; 

		[SerializeField]
		private ConvergenceConnectorValue _convergence;


		public enum AffectedArea
		{
			None,
			TopLeftCorner,
			Top,
			TopRightCorner,
			Right,
			BottomRightCorner,
			Bottom,
			BottomLeftCorner,
			Left,
		}

		public enum State
		{
			AvailableForResizing,
			Resizing,
		}

		/// <summary>
		/// Stays Resizing from the press until the button is no longer held; in that state
		/// FastUpdate skips the hover and raycast checks, so the resize keeps tracking the pointer
		/// after it leaves the rect.
		/// </summary>
		private State _currentState = State.AvailableForResizing;
		private AffectedArea _affectedArea = AffectedArea.None;

		/// <summary>
		/// Snapshot taken at press. Each frame's size and position are recomputed from these values
		/// plus the total mouse delta since the press, so nothing accumulates across frames.
		/// </summary>
		private Vector3 _clickPosition;
		private Vector2 _clickAnchoredPosition;
		private Vector2 _clickSize;

		/// <summary>
		/// Zone under the pointer on the previous pass; it lets the cursor be reset once when the
		/// pointer leaves a zone instead of on every pass.
		/// </summary>
		private AffectedArea _lastAffectedArea;

		private float resizerX;
		private float resizerY;
		private float resizerW;
		private float resizerH;

		private void returnCursorIfNeeded()
		{
			// Resets only when a zone was hovered last time and no resize is active, since
			// _affectedArea is set to a zone only while Resizing.
			if (_lastAffectedArea != AffectedArea.None && _affectedArea == AffectedArea.None)
			{
				_lastAffectedArea = AffectedArea.None;
				showCursor(AffectedArea.None);
			}
		}

		protected override void FastUpdate()
		{
			// Being outside the rect ends the pass only when not resizing; during a resize the
			// pointer may leave the rect and the drag still follows it.
			if (!RectTransformUtility.RectangleContainsScreenPoint(_transformToResize, Input.mousePosition, Camera.main) && !(_currentState == State.Resizing))
			{
				returnCursorIfNeeded();
				return;
			}

			if (_currentState != State.Resizing)
			{
				var pointerData = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current);
				pointerData.position = Input.mousePosition;
				var raycastResults = new List<UnityEngine.EventSystems.RaycastResult>();

				UnityEngine.EventSystems.EventSystem.current.RaycastAll(pointerData, raycastResults);

				if (raycastResults.Count <= 0)
				{
					returnCursorIfNeeded();
					return;
				}

				// Only the first raycast result is used. GetComponentInParent finds the nearest
				// ResizableRectTransformBehaviour above the hit object, so a hit on other UI, or
				// on a nested resizable, ends the pass for this one.
				var firstRaycastResult = raycastResults[0];

				var localScript = firstRaycastResult.gameObject.GetComponentInParent<ResizableRectTransformBehaviour>();
				if (localScript == null || localScript != this)
				{
					returnCursorIfNeeded();
					return;
				}
			}

			var rect = _transformToResize.GetScreenRect();
			// Keeps the origin from GetScreenRect and scales width and height by localScale, so
			// the zones computed from it follow the rect's scale.
			var rectAdjusted = new Rect(rect.x, rect.y, rect.width * _transformToResize.localScale.x, rect.height * _transformToResize.localScale.y);

			var affectedArea = getAffectedArea(rectAdjusted, Input.mousePosition);
			// Leaving all zones resets the cursor; _lastAffectedArea is then overwritten with the
			// new value anyway.
			if (_lastAffectedArea != AffectedArea.None && affectedArea == AffectedArea.None)
			{
				_lastAffectedArea = AffectedArea.None;
				showCursor(AffectedArea.None);
			}

			_lastAffectedArea = affectedArea;

			switch (_currentState)
			{
				case State.AvailableForResizing:

					// A press outside every zone does nothing; hovering a zone without pressing
					// only sets the cursor.
					if (Input.GetMouseButtonDown(0) && affectedArea != AffectedArea.None)
					{
						_clickPosition = Input.mousePosition;
						_clickAnchoredPosition = _transformToResize.anchoredPosition;
						_clickSize = _transformToResize.sizeDelta;

						_currentState = State.Resizing;
						_affectedArea = affectedArea;
						for (int i = 0; i < _draggers.Length; i++)
						{
							if (_draggers[i] != null)
								_draggers[i].enabled = false;
						}

						// Reports the size at the moment of the press, before any change.
						_onResizeStart.Invoke(_transformToResize.sizeDelta);

					}
					else
					{
						if (affectedArea != AffectedArea.None)
						{
							showCursor(affectedArea);
						}
					}

					break;
				case State.Resizing:
					// Release ends the resize: the cursor returns to regular, the draggers are
					// re-enabled and the finish event gets the final sizeDelta.
					if (!Input.GetMouseButton(0))
					{
						_currentState = State.AvailableForResizing;
						_affectedArea = AffectedArea.None;
						showCursor(_affectedArea);

						for (int i = 0; i < _draggers.Length; i++)
						{
							if (_draggers[i] != null)
								_draggers[i].enabled = true;
						}

						_onResizeFinish.Invoke(_transformToResize.sizeDelta);
					}
					else
					{
						showCursor(_affectedArea);

						// Screen-pixel delta since the press, divided by localScale to give local
						// units; for example, 20 px at scale 2 gives 10.
						var d = (Vector2)(Input.mousePosition - _clickPosition);
						d = new Vector2(d.x / _transformToResize.localScale.x, d.y / _transformToResize.localScale.y);

						var pos = _clickAnchoredPosition;
						var size = _clickSize;

						switch (_affectedArea)
						{
							case AffectedArea.TopLeftCorner:
								// Width shrinks by d.x times (anchorMax.x + 1 - anchorMin.x). With
								// both anchors at x 0 the factor is 1: click width 100, minimum 80
								// and d.x 30 give 70, which is clamped to 80 while d.x becomes 20,
								// so the position below moves by 20 instead of 30.
								size -= new Vector2(d.x, 0) * _transformToResize.anchorMax.x + new Vector2(d.x, 0) * (1f - _transformToResize.anchorMin.x);
								if (size.x < _minimumSize.x)
								{
									d.x -= (_minimumSize.x - size.x);
									size.x = _minimumSize.x;
								}

								size += new Vector2(0, d.y);
								if (size.y < _minimumSize.y)
								{
									d.y -= (_minimumSize.y - size.y);
									size.y = _minimumSize.y;
								}

								// The position follows the clamped d.x, scaled by 1 - anchorMin.x.
								pos += new Vector2(d.x, 0) * (1f - _transformToResize.anchorMin.x);

								break;
							case AffectedArea.Top:
								// Only the height changes here; the anchored position stays at its
								// snapshot.
								size += new Vector2(0, d.y);
								if (size.y < _minimumSize.y)
								{
									d.y -= (_minimumSize.y - size.y);
									size.y = _minimumSize.y;
								}
								break;
							case AffectedArea.TopRightCorner:
								// Dragging right grows the width; when clamped, d.x is raised by
								// the shortfall before it moves the position by d.x times
								// anchorMax.x.
								size += new Vector2(d.x, 0);
								if (size.x < _minimumSize.x)
								{
									d.x += (_minimumSize.x - size.x);
									size.x = _minimumSize.x;
								}

								size += new Vector2(0, d.y);
								if (size.y < _minimumSize.y)
								{
									d.y -= (_minimumSize.y - size.y);
									size.y = _minimumSize.y;
								}

								pos += new Vector2(d.x, 0) * _transformToResize.anchorMax.x;
								break;
							case AffectedArea.Right:
								size += new Vector2(d.x, 0);
								if (size.x < _minimumSize.x)
								{
									d.x += (_minimumSize.x - size.x);
									size.x = _minimumSize.x;
								}

								pos += new Vector2(d.x, 0) * _transformToResize.anchorMax.x;
								break;
							case AffectedArea.BottomRightCorner:
								size += new Vector2(d.x, 0);
								if (size.x < _minimumSize.x)
								{
									d.x += (_minimumSize.x - size.x);
									size.x = _minimumSize.x;
								}
								// Screen y grows upward, so a downward drag (negative d.y) adds
								// height. Example: click height 100, minimum 80 and d.y 30 give
								// 70, which is clamped to 80 with d.y reduced to 20, and the
								// position below moves by 20.
								size -= new Vector2(0, d.y);
								if (size.y < _minimumSize.y)
								{
									d.y -= (_minimumSize.y - size.y);
									size.y = _minimumSize.y;
								}

								pos += new Vector2(d.x, 0) * _transformToResize.anchorMax.x;
								pos += new Vector2(0, d.y);
								break;
							case AffectedArea.Bottom:
								size -= new Vector2(0, d.y);
								if (size.y < _minimumSize.y)
								{
									d.y -= (_minimumSize.y - size.y);
									size.y = _minimumSize.y;
								}
								pos += new Vector2(0, d.y);
								break;
							case AffectedArea.BottomLeftCorner:
								// Same width and x-position handling as the top-left corner,
								// combined with the bottom edge's height handling.
								size -= new Vector2(d.x, 0) * _transformToResize.anchorMax.x + new Vector2(d.x, 0) * (1f - _transformToResize.anchorMin.x);
								if (size.x < _minimumSize.x)
								{
									d.x -= (_minimumSize.x - size.x);
									size.x = _minimumSize.x;
								}
								size -= new Vector2(0, d.y);
								if (size.y < _minimumSize.y)
								{
									d.y -= (_minimumSize.y - size.y);
									size.y = _minimumSize.y;
								}

								pos += new Vector2(d.x, 0) * (1f - _transformToResize.anchorMin.x);
								pos += new Vector2(0, d.y);
								break;
							case AffectedArea.Left:
								size -= new Vector2(d.x, 0) * _transformToResize.anchorMax.x + new Vector2(d.x, 0) * (1f - _transformToResize.anchorMin.x);
								if (size.x < _minimumSize.x)
								{
									d.x -= (_minimumSize.x - size.x);
									size.x = _minimumSize.x;
								}
								pos += new Vector2(d.x, 0) * (1f - _transformToResize.anchorMin.x);
								break;
						}

						// Final per-axis floor, which also covers the None zone, where no case
						// runs.
						if (size.x < _minimumSize.x)
							size.x = _minimumSize.x;
						if (size.y < _minimumSize.y)
							size.y = _minimumSize.y;

						// Size and position both come from the snapshot, so repeated frames with
						// the same mouse position give the same result.
						_transformToResize.sizeDelta = size;
						_transformToResize.anchoredPosition = pos;

						// Invoked on every frame the button is held, even if the size did not
						// change.
						_onResizing.Invoke(_transformToResize.sizeDelta);
					}
					break;
			}
		}

		/// <summary>
		/// Looks up the cursor controller through the convergence on each call; if Ask returns
		/// null, the null-conditional calls do nothing. Opposite corners share one diagonal cursor
		/// and opposite edges share one straight cursor, while None and any other value give the
		/// regular cursor.
		/// </summary>
		private void showCursor(AffectedArea area)
		{
			var cursor = _convergence.Value.Ask<IMouseCursorController>();
			switch (area)
			{
				case AffectedArea.Top:
				case AffectedArea.Bottom:
					cursor?.SetRegularCursorTo(MouseCursors.SizeVertical);
					break;
				case AffectedArea.Right:
				case AffectedArea.Left:
					cursor?.SetRegularCursorTo(MouseCursors.SizeHorizontal);
					break;
				case AffectedArea.TopLeftCorner:
				case AffectedArea.BottomRightCorner:
					cursor?.SetRegularCursorTo(MouseCursors.SizeTopLeftBottomRight);
					break;
				case AffectedArea.TopRightCorner:
				case AffectedArea.BottomLeftCorner:
					cursor?.SetRegularCursorTo(MouseCursors.SizeTopRightBottomLeft);
					break;
				case AffectedArea.None:
				default:
					cursor?.SetRegularCursorTo(MouseCursors.Regular);
					break;
			}
		}

		/// <summary>
		/// Only the two top corners are tested. Each zone is a square of cornerSide placed inside
		/// the rect, inset from its top edge and from the left or right side by fixed amounts
		/// scaled by localScale. Every other position, the edges included, gives None.
		/// </summary>
		private AffectedArea getAffectedArea(Rect rect, Vector3 mousePosition)
		{
			var cornerSide = _widthOfResizeArea * _transformToResize.localScale.x;

			var rTC = new Rect(new Vector2(rect.max.x - 5 * _transformToResize.localScale.x - cornerSide, rect.max.y - 23 * _transformToResize.localScale.y - cornerSide), new Vector2(cornerSide, cornerSide));
			var lTC = new Rect(new Vector2(rect.min.x + 5 * _transformToResize.localScale.x, rect.max.y - 5 * _transformToResize.localScale.y - cornerSide), new Vector2(cornerSide, cornerSide));

			// The top-right zone is tested first, so it wins wherever the two squares overlap on a
			// narrow rect.
			if (rTC.Contains(mousePosition))
				return AffectedArea.TopRightCorner;
			else if (lTC.Contains(mousePosition))
				return AffectedArea.TopLeftCorner;
			else
				return AffectedArea.None;
		}
	}
}
