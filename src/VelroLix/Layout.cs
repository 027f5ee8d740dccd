/*
 * Places rectangles in a centered coordinate space: static elements stay where they are put, and
 * each dynamic element is pushed out of the static ones it overlaps. Initialize creates the
 * element lists, four large static walls around the frame and a LateUpdate subscription. AddObject
 * marks the layout dirty, and on the next LateUpdate the layout recalculates once and publishes
 * each element's rectangle through its Rects stream. Rect x and y act as the center, as the wall
 * and Bounds math shows. The lists exist only between Initialize and Deinitialize, so every other
 * call needs Initialize to have run first.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using VelroLix;
using Random = UnityEngine.Random;

namespace VelroLix
{
    [CreateAssetMenu(fileName = "Layout", menuName = "TMagic/Common/Layout")]
    public class Layout : ScriptableObject
    {
        #region Custom Types

        private enum LayoutProcessStage
        {
            PrimaryMove,
            SecondaryMove,
            PrimaryResize,
            SecondaryResize,
        }

        #endregion
        #region Fields

        /// <summary>
        /// Thickness of each frame wall; the walls' length is the separate literal 30000.
        /// </summary>
        private const float _frameRectsSize = 10000;

        private Rect _frameRect;
        /// <summary>
        /// Dirty flag set by AddObject and consumed by update, so several additions in one frame
        /// cost a single recalculation.
        /// </summary>
        private bool _updateLayout;
        private List<LayoutElement> _staticObjects;
        private List<LayoutElement> _dynamicObjects;
        /// <summary>
        /// The four wall elements; they are also in _staticObjects, which is how they block dynamic
        /// elements.
        /// </summary>
        private List<LayoutElement> _frameRects;
        private IDisposable _updateCT;
        private CompositeDisposable _frameRectsCT = new CompositeDisposable();
        private List<GameObject> _frameRectDebugObjects = new List<GameObject>();

        private RectTransform _debugTestHolder;

        #endregion
        #region Public

        public void Initialize(Rect frameRect, RectTransform debugTestHolder)
        {
            _debugTestHolder = debugTestHolder;

            // Guard against repeated calls: a second Initialize only replaces the debug holder and
            // keeps the existing walls and subscription.
            if (_staticObjects == null)
            {
                _staticObjects = new List<LayoutElement>();
                _dynamicObjects = new List<LayoutElement>();
                _frameRects = new List<LayoutElement>();

                SetFrameRect(frameRect);

                _updateCT = Observable.EveryLateUpdate().Subscribe(_ => update());
            }
        }

        public void Deinitialize()
        {
            if (_staticObjects != null)
            {
                _frameRect = default;
                _updateLayout = false;
                _staticObjects = null;
                _dynamicObjects = null;
                _frameRects = null;
                _updateCT?.Dispose();
                _updateCT = null;
                clearFrameRectDebug();
            }
        }

        /// <summary>
        /// Does nothing unless the frame changes, and _frameRect starts as default, so a zero-sized
        /// frame at the origin creates no walls. Each wall sits just outside one edge: for frame
        /// (0, 0, 800, 600), the left wall is centered at x = -400 - 5000 = -5400 and spans -10400
        /// to -400.
        /// </summary>
        public void SetFrameRect(Rect frameRect)
        {
            if (frameRect != _frameRect)
            {
                clearFrameRectDebug();
                // Old walls leave the layout before the new ones are added, so stale walls stop
                // blocking.
                for (int i = 0; i < _frameRects.Count; i++)
                {
                    RemoveObject(_frameRects[i]);
                }
                
                _frameRects.Clear();
                _frameRects.Add(AddObject(new Rect(frameRect.x - frameRect.width * 0.5f - _frameRectsSize * 0.5f, frameRect.y, _frameRectsSize, 30000), LayoutElementType.Static));
                _frameRects.Add(AddObject(new Rect(frameRect.x, frameRect.y - frameRect.height * 0.5f - _frameRectsSize * 0.5f, 30000, _frameRectsSize), LayoutElementType.Static));
                _frameRects.Add(AddObject(new Rect(frameRect.x + frameRect.width * 0.5f + _frameRectsSize * 0.5f, frameRect.y, _frameRectsSize, 30000), LayoutElementType.Static));
                _frameRects.Add(AddObject(new Rect(frameRect.x, frameRect.y + frameRect.height * 0.5f + _frameRectsSize * 0.5f, 30000, _frameRectsSize), LayoutElementType.Static));
                
                for (int i = 0; i < _frameRects.Count; i++)
                {
                    var col = new Color(Random.Range(0f, 1f), Random.Range(0f, 1f), Random.Range(0f, 1f));
                    var go = new GameObject("frame");
                    var rt = go.AddComponent<RectTransform>();
                    rt.SetParent(_debugTestHolder);
                    var img = go.AddComponent<Image>();
                    img.color = col;
                    _frameRectDebugObjects.Add(go);
                    _frameRects[i].Rects.Subscribe(rect =>
                    {
                        rt.anchoredPosition = rect.position;
                        rt.sizeDelta = rect.size;
                    }).AddTo(_frameRectsCT);
                }
            }
            
            _frameRect = frameRect;
        }

        public LayoutElement AddObject(Rect rect, LayoutElementType type)
        {
            var element = new LayoutElement(rect, type);
            switch (type)
            {
                case LayoutElementType.Static:
                    _staticObjects.Add(element);
                    break;
                case LayoutElementType.Dynamic:
                    _dynamicObjects.Add(element);
                    break;
            }

            _updateLayout = true;
            
            return element;
        }

        /// <summary>
        /// Removes the element from whichever list holds it. It does not set _updateLayout, so the
        /// remaining elements are republished only after a later AddObject.
        /// </summary>
        public void RemoveObject(LayoutElement element)
        {
            if (_staticObjects.Contains(element))
            {
                _staticObjects.Remove(element);
            }
            else if (_dynamicObjects.Contains(element))
                _dynamicObjects.Remove(element);
        }

        #endregion

        #region Private Behaviour

        private void clearFrameRectDebug()
        {
            // Clearing the CompositeDisposable disposes the wall subscriptions, so the streams
            // stop driving the images before they are destroyed.
            _frameRectsCT.Clear();
            for (int i = 0; i < _frameRectDebugObjects.Count; i++)
            {
                Destroy(_frameRectDebugObjects[i]);
            }
            _frameRectDebugObjects.Clear();
        }
        
        private void update()
        {
            if (_updateLayout)
            {
                _updateLayout = false;
                recalculate();
            }
        }

        /// <summary>
        /// Statics are republished unchanged. Each dynamic element starts from its own stored Rect,
        /// which is never overwritten, so every pass places it from its original position rather
        /// than from the last result. The casts rely on LayoutElement creating Rects as a Subject.
        /// </summary>
        private void recalculate()
        {
            for (int i = 0; i < _staticObjects.Count; i++)
            {
                var e = _staticObjects[i];
                (e.Rects as Subject<Rect>).OnNext(e.Rect);
            }
            for (int i = 0; i < _dynamicObjects.Count; i++)
            {
                var obj = _dynamicObjects[i];
                var r = checkAndPreventIntersectionsWithStaticObjects(obj.Rect, obj.Bounds);
                (obj.Rects as Subject<Rect>).OnNext(r);
            }
        }

        /// <summary>
        /// Checks the statics in list order. After a hit, later checks use the moved rect and
        /// bounds, and an earlier static is not revisited.
        /// </summary>
        private Rect checkAndPreventIntersectionsWithStaticObjects(Rect rect, Bounds bounds, LayoutProcessStage stage = LayoutProcessStage.PrimaryMove)
        {
            for (int i = 0; i < _staticObjects.Count; i++)
            {
                var stat = _staticObjects[i];
                if (bounds.Intersects(stat.Bounds))
                {
                    var r = correctIntersectingElement(rect, bounds, stat, stage);
                    rect = r.rect;
                    bounds = r.bounds;
                }
            }

            return rect;
        }

        /// <summary>
        /// ints is read as a centered rectangle: l, r, t and b are the distances from its center to
        /// the static's left, right, top and bottom edges. A move shifts rect toward the chosen
        /// edge by that distance plus half the overlap. Example: a static at (0, 0) sized 100x100
        /// and an overlap centered at (40, 10) sized 20x20 give l = 90, r = 10, t = 40 and b = 60.
        /// On the horizontal branch l &lt; r fails, so rect.x grows by 10 + 10 = 20.
        /// </summary>
        private (Rect rect, Bounds bounds) correctIntersectingElement(Rect rect, Bounds bounds, LayoutElement stat, LayoutProcessStage stage)
        {
            var ret = rect;
            var bret = bounds;
            var ints = stat.Rect.GetIntersectionWithCentric(rect);
            var l = ints.x - (stat.Rect.x - stat.Rect.width * 0.5f);
            var r = (stat.Rect.x + stat.Rect.width * 0.5f) - ints.x;
            var t = stat.Rect.y + stat.Rect.height * 0.5f - ints.y;
            var b = ints.y - (stat.Rect.y - stat.Rect.height * 0.5f);

            var (minVert, maxVert) = MathExtensions.MinMax(t, b);
            var (minHorz, maxHorz) = MathExtensions.MinMax(r, l);
            
            switch (stage)
            {
                case LayoutProcessStage.PrimaryMove:
                    // PrimaryMove chooses the axis from the minHorz/minVert pair and SecondaryMove
                    // from the maxHorz/maxVert pair; apart from that, their moves are identical.
                    if (minHorz > minVert)
                    {
                        if (t < b) rect.y += t + ints.height * 0.5f;
                        else rect.y -= b + ints.height * 0.5f;
                    }
                    else
                    {
                        if (l < r) rect.x -= l + ints.width * 0.5f;
                        else rect.x += r + ints.width * 0.5f;
                    }
                    break;
                case LayoutProcessStage.SecondaryMove:
                    if (maxHorz < maxVert)
                    {
                        if (t < b) rect.y += t + ints.height * 0.5f;
                        else rect.y -= b + ints.height * 0.5f;
                    }
                    else
                    {
                        if (l < r) rect.x -= l + ints.width * 0.5f;
                        else rect.x += r + ints.width * 0.5f;
                    }

                    break;
                // The resize stages leave rect as it came in, so the check below passes only if
                // the unmoved rect misses every other static.
                case LayoutProcessStage.PrimaryResize:
                    break;
                case LayoutProcessStage.SecondaryResize:
                    break;
                default:
                    throw new ApplicationException("Layout: can't place rect anywhere.");
            }

            // After a move, the rect is checked against the other statics. A hit restarts from the
            // original rect and bounds at the next stage, and once a stage past SecondaryResize is
            // requested, that recursion ends in the default exception.
            bounds = new Bounds(rect.position, rect.size);
            for (int i = 0; i < _staticObjects.Count; i++)
            {
                var obj = _staticObjects[i];
                if (obj == stat) continue;
                
                if (bounds.Intersects(obj.Bounds))
                {
                    var corrected = correctIntersectingElement(ret, bret, stat, stage + 1);
                    rect = corrected.rect;
                    bounds = corrected.bounds;
                }
            }
            
            return (rect, bounds);
        }

        #endregion
    }
}
