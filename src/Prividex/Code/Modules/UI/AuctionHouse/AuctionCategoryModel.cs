/*
 * A node in the auction category tree that tracks its parent, its children and a selected flag.
 * Setting Selected raises OnSelectionChange only when the value actually differs. AddChild links
 * the child's Parent back to this node before raising OnChildrenCountChange. GetChildren returns
 * the live list, so editing it directly skips both the event and the parent link.
 */
using System;
using System.Collections.Generic;

namespace Prividex.Code.Modules.UI.AuctionHouse
{
    internal class AuctionCategoryModel
    {
        private bool selected;
        private readonly List<AuctionCategoryModel> children = new();

        internal event Action OnSelectionChange;

        internal string Id { get; set; }
        internal string Title { get; set; }
        internal int NestingLevel { get; set; }
        internal AuctionCategoryModel Parent { get; private set; }

        internal bool Selected
        {
            get => selected;
            set
            {
                if (value != selected)
                {
                    selected = value;
                    OnSelectionChange?.Invoke();
                }
            }
        }

        internal event Action OnChildrenCountChange;

        internal List<AuctionCategoryModel> GetChildren() => children;
        internal bool HaveChildren => children.Count > 0;

        internal void AddChild(AuctionCategoryModel childModel)
        {
            // There is no duplicate check, so adding the same child twice lists it twice.
            children.Add(childModel);
            childModel.SetParent(this);
            OnChildrenCountChange?.Invoke();
        }

        private void SetParent(AuctionCategoryModel parentModel)
        {
            Parent = parentModel;
        }
    }
}
