/*
 * Shows one auction category: its title, a selection indicator and one of two UnityEvents for
 * whether it has children. SetModel stores the model, wires the button to raise OnClick with that
 * model and subscribes to its selection and children-count events. It then applies both states at
 * once, so the view starts in step with the model.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Prividex.Code.Modules.UI.AuctionHouse.UnifiedContent
{
    internal class AuctionUnifiedContentCategoryView : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI titleField;
        [SerializeField] private Button button;
        [SerializeField] private GameObject selectionIndicator;
        [SerializeField] private UnityEvent onHaveChildren;
        [SerializeField] private UnityEvent onHaveNoChildren;
        [SerializeField] private Transform childrenContainer;

        private AuctionCategoryModel model;

        internal event Action<AuctionCategoryModel> OnClick;
        internal Transform ChildrenContainer => childrenContainer;

        internal void SetModel(AuctionCategoryModel auctionCategoryModel)
        {
            model = auctionCategoryModel;

            titleField.text = auctionCategoryModel.Title;
            // The lambda captures the model passed in; each SetModel call adds another listener.
            button.onClick.AddListener(() => { OnClick?.Invoke(auctionCategoryModel); });

            auctionCategoryModel.OnSelectionChange += UpdateSelection;
            auctionCategoryModel.OnChildrenCountChange += UpdateChildrenVisibility;

            UpdateSelection();
            UpdateChildrenVisibility();
        }

        private void UpdateChildrenVisibility()
        {
            // Every update invokes exactly one of the two events, so inspector hooks can switch
            // visuals either way.
            if (model.HaveChildren)
            {
                onHaveChildren?.Invoke();
            }
            else
            {
                onHaveNoChildren?.Invoke();
            }
        }

        private void UpdateSelection()
        {
            selectionIndicator.SetActive(model.Selected);
        }
    }
}
