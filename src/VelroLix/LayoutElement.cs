/*
 * A rectangle tracked by Layout, with a stream of its placed positions; Layout casts Rects back to
 * Subject<Rect> to publish them.
 */
using System;
using UniRx;
using UnityEngine;

namespace VelroLix
{
    public class LayoutElement
    {
        #region Public

        public IObservable<Rect> Rects { get; } = new Subject<Rect>();
        public Vector2 MinSize;
        public Vector2 MaxSize;

        #endregion
        #region Private
        
        private Rect _rect;

        internal LayoutElementType Type;
        /// <summary>
        /// Setting Rect rebuilds Bounds around the same center and size, keeping the two in step
        /// for intersection tests.
        /// </summary>
        internal Rect Rect
        {
            get => _rect;
            set
            {
                Bounds = new Bounds(value.position, value.size);
                _rect = value;
            }
        }
        internal Bounds Bounds { get; private set; }

        #endregion
        
        public LayoutElement(Rect rect, LayoutElementType type)
        {
            Rect = rect;
            Type = type;
        }
    }
}
