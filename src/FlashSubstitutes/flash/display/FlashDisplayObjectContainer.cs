using System.Collections.Generic;

namespace FlashSubstitutes.flash.display
{
    /// <summary>
    /// A display node with children in order (the last on top): adding a child moves it from its old parent to the
    /// top here.
    /// </summary>
    public class FlashDisplayObjectContainer : FlashInteractiveObject
    {
        private readonly List<FlashDisplayObject> _children = new List<FlashDisplayObject>();

        public int numChildren => _children.Count;

        public FlashDisplayObject addChild(FlashDisplayObject child)
        {
            child.Parent?.removeChild(child);
            _children.Add(child);
            child.Parent = this;
            return child;
        }

        public FlashDisplayObject removeChild(FlashDisplayObject child)
        {
            if (_children.Remove(child)) child.Parent = null;
            return child;
        }

        public FlashDisplayObject removeChildAt(int index) => removeChild(_children[index]);

        public FlashDisplayObject getChildAt(int index) => _children[index];

        public int getChildIndex(FlashDisplayObject child) => _children.IndexOf(child);

        /// <summary>Whether the object is this container or lies anywhere inside it.</summary>
        public bool contains(FlashDisplayObject child)
        {
            for (var node = child; node != null; node = node.Parent)
                if (node == this) return true;
            return false;
        }
    }
}
