/*
 * Draws first, previous, next and last buttons plus numbered buttons for up to three pages on each
 * side of the current one. Clicks are reported as OnGoPage with the target page number. The model
 * may be given before or after Start: SetModel stores it, and the view subscribes to
 * OnPageDataChange and redraws only once Start has run. Awake draws once with no model, which
 * hides all navigation.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Prividex.Code.Modules.UI.Auction.Instance.UnifiedContent.Pagination {
    internal class AuctionContentPaginationView : MonoBehaviour {
        [SerializeField]
        AuctionContentPaginationBindings bindings;

        List<GameObject> numberedPageButtons;

        AuctionUnifiedContentModel model;
        /// <summary>
        /// Set in Start; a SetModel call made before then only stores the model, and Start
        /// completes the subscription and redraw.
        /// </summary>
        bool started;

        internal event Action<int> OnGoPage;

        void Awake() {
            numberedPageButtons = new List<GameObject>();

            bindings.ActiveNumberedPageButtonPrototype.SetActive(false);
            bindings.InactiveNumberedPageButtonPrototype.SetActive(false);

            bindings.FirstPageButton.onClick.AddListener(() => OnGoPage?.Invoke(1));
            // Next and previous send the current page plus or minus one. Those buttons are hidden
            // on the last and first page, so the target stays within 1 to NumberOfPages.
            bindings.LastPageButton.onClick.AddListener(() => OnGoPage?.Invoke(model.NumberOfPages));
            bindings.NextPageButton.onClick.AddListener(() => OnGoPage?.Invoke(model.CurrentPageNumber + 1));
            bindings.PreviousPageButton.onClick.AddListener(() => OnGoPage?.Invoke(model.CurrentPageNumber - 1));

            UpdatePagination();
        }

        void Start() {
            started = true;
            if(model != null) {
                ProcessModel();
            }
        }

        public void SetModel(AuctionUnifiedContentModel contentModel) {
            if(model != null) {
                UnsubscribeFromModel();
            }

            model = contentModel;

            if(started) {
                ProcessModel();
            }
        }

        void ProcessModel() {
            SubscribeToModel();
            UpdatePagination();
        }

        void SubscribeToModel() {
            model.OnPageDataChange += UpdatePagination;
        }

        void UnsubscribeFromModel() {
            model.OnPageDataChange -= UpdatePagination;
        }

        void UpdatePagination() {
            numberedPageButtons.ForEach(Destroy);

            // A null model or zero pages gives false, and the && below then keeps model from being
            // read.
            bool paginationCanBeVisible = model?.NumberOfPages > 0;

            bindings.FirstPageButton.gameObject.SetActive(paginationCanBeVisible && !(model.CurrentPageNumber == 1));
            bindings.LastPageButton.gameObject.SetActive(paginationCanBeVisible && !(model.CurrentPageNumber == model.NumberOfPages));
            bindings.PreviousPageButton.gameObject.SetActive(paginationCanBeVisible && !(model.CurrentPageNumber == 1));
            bindings.NextPageButton.gameObject.SetActive(paginationCanBeVisible && !(model.CurrentPageNumber == model.NumberOfPages));

            if(paginationCanBeVisible) {
                // The window is clamped to the valid range: current page 2 of 10 shows pages 1 to
                // 5, and page 9 of 10 shows 6 to 10.
                int lowerPage = Math.Max(model.CurrentPageNumber - 3, 1);
                int higherPage = Math.Min(model.CurrentPageNumber + 3, model.NumberOfPages);

                for(int pageNumber = lowerPage; pageNumber <= higherPage; pageNumber++) {
                    // Copy of the loop variable: a for-loop variable is shared by all iterations,
                    // so lambdas capturing pageNumber would all see its final value.
                    int pageNubmerInside = pageNumber;

                    GameObject prototype = pageNumber == model.CurrentPageNumber
                        ? bindings.ActiveNumberedPageButtonPrototype
                        : bindings.InactiveNumberedPageButtonPrototype;

                    GameObject numberedPageButton = Instantiate(prototype, bindings.NumberedPageButtonsContainer.transform, false);
                    numberedPageButton.GetComponent<AuctionNumberedPageButtonBindings>().NumberTextField.text = pageNumber.ToString();

                    numberedPageButton.GetComponent<Button>().onClick.AddListener(() => OnGoPage?.Invoke(pageNubmerInside));

                    numberedPageButton.SetActive(true);
                    numberedPageButtons.Add(numberedPageButton);
                }
            }
        }
    }
}
