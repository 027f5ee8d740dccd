/*
 * Displays one category. SetModel writes the title, turns button clicks into OnClick carrying the
 * model, and subscribes to the model's selection and child-count events. It then runs both
 * handlers once. Selection switches the indicator object. Child state invokes one of two inspector
 * UnityEvents, so the prefab decides what an expandable category looks like.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Prividex.Code.Modules.UI.Auction.Instance.UnifiedContent {
    internal class AuctionUnifiedContentCategoryView : MonoBehaviour {
#pragma warning disable 649
        [SerializeField] TextMeshProUGUI titleField;
        [SerializeField] Button button;
        [SerializeField] GameObject selectionIndicator;
        [SerializeField] UnityEvent onHaveChildren;
        [SerializeField] UnityEvent onHaveNoChildren;
        [SerializeField] Transform childrenContainer;
#pragma warning restore 649
        private AuctionUnifiedContentCategoryModel model;
        internal Transform ChildrenContainer => childrenContainer;

        internal event Action<AuctionUnifiedContentCategoryModel> OnClick;

        internal void SetModel(AuctionUnifiedContentCategoryModel auctionCategoryModel) {
            model = auctionCategoryModel;
            titleField.text = auctionCategoryModel.Title;
            // The lambda captures the passed model. Each SetModel call adds another listener, so
            // after two calls one click raises OnClick twice.
            button.onClick.AddListener(() => {
                OnClick?.Invoke(auctionCategoryModel);
            });
            auctionCategoryModel.OnSelectionChange += UpdateSelection;
            auctionCategoryModel.OnChildrenCountChange += UpdateChildrenVisibility;
            UpdateSelection();
            UpdateChildrenVisibility();
        }

        private void UpdateChildrenVisibility() {
            // Because every AddChild raises the event, onHaveChildren runs again for each added
            // child. Binding an empty category and then adding three children runs
            // onHaveNoChildren once and then onHaveChildren three times.
            if (model.HaveChildren) {
                onHaveChildren?.Invoke();
            } else {
                onHaveNoChildren?.Invoke();
            }
        }

        private void UpdateSelection() {
            selectionIndicator.SetActive(model.Selected);
        }
    }
}
