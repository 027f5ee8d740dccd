/*
 * A node in a category tree. AddChild appends a child, sets that child's Parent and raises
 * OnChildrenCountChange. Assigning Selected raises OnSelectionChange only when the value actually
 * changes. Id, Title and NestingLevel are plain settable data.
 */
using System;
using System.Collections.Generic;

namespace Prividex.Code.Modules.UI.Auction.Instance.UnifiedContent {
    internal class AuctionUnifiedContentCategoryModel {
        private readonly List<AuctionUnifiedContentCategoryModel> children = new List<AuctionUnifiedContentCategoryModel>();
        private bool selected;
        internal event Action OnSelectionChange;
        internal event Action OnChildrenCountChange;
        internal string Id { get; set; }
        internal string Title { get; set; }
        /// <summary>
        /// NestingLevel is not derived from Parent, and AddChild leaves it unchanged.
        /// </summary>
        internal int NestingLevel { get; set; }
        internal AuctionUnifiedContentCategoryModel Parent { get; private set; }

        internal bool Selected {
            get => selected;
            set {
                // The early return means that setting true twice raises only one event.
                if (value == selected) return;
                selected = value;
                OnSelectionChange?.Invoke();
            }
        }

        internal List<AuctionUnifiedContentCategoryModel> GetChildren() {
            // This returns the live list, so adding to it directly skips AddChild: no Parent is
            // set and no event fires.
            return children;
        }

        internal bool HaveChildren => children.Count > 0;

        internal void AddChild(AuctionUnifiedContentCategoryModel childModel) {
            // There is no duplicate check, so the same child added twice is listed twice and
            // raises two events.
            children.Add(childModel);
            childModel.SetParent(this);
            OnChildrenCountChange?.Invoke();
        }

        //Let's not expose this method meant to be used only through AddChild on parent
        private void SetParent(AuctionUnifiedContentCategoryModel parentModel) {
            this.Parent = parentModel;
        }
    }
}
