/*
 * Draws page navigation for a content model: first, previous, next and last buttons, plus up to
 * seven numbered buttons around the current page, each raising OnGoPage with a target page. It
 * redraws in Awake, when a model is processed, and on each OnPageDataChange from the model. A
 * model set before Start is only stored, and Start subscribes to it. A model set after Start is
 * subscribed at once, and replacing a model unsubscribes from the old one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prividex.Code.Modules.UI.AuctionHouse.UnifiedContent.Pagination {
    internal class AuctionContentPaginationView : MonoBehaviour {
        [SerializeField] private AuctionContentPaginationBindings bindings;
        private AuctionUnifiedContentModel model;
        
        private List<GameObject> numberedPageButtons;
        /// <summary>
        /// Set in Start; decides whether SetModel subscribes immediately or leaves that to Start.
        /// </summary>
        private bool started;

        internal event Action<int> OnGoPage;

        private void Awake() {
            numberedPageButtons = new List<GameObject>();
            bindings.ActiveNumberedPageButtonPrototype.gameObject.SetActive(false);
            bindings.InactiveNumberedPageButtonPrototype.gameObject.SetActive(false);
            bindings.FirstPageButton.onClick.AddListener(() => {
                OnGoPage?.Invoke(1);
            });
            bindings.LastPageButton.onClick.AddListener(() => {
                OnGoPage?.Invoke(model.NumberOfPages);
            });
            // Targets are read from the model at click time; UpdatePagination hides Next and Last
            // on the final page and First and Previous on page 1.
            bindings.NextPageButton.onClick.AddListener(() => {
                OnGoPage?.Invoke(model.CurrentPageNumber + 1);
            });
            bindings.PreviousPageButton.onClick.AddListener(() => {
                OnGoPage?.Invoke(model.CurrentPageNumber - 1);
            });
            // Before any model is set, this finds no pages and hides all four navigation buttons.
            UpdatePagination();
        }

        private void Start() {
            started = true;
            if (model != null) {
                ProcessModel();
            }
        }
        
        public void SetModel(AuctionUnifiedContentModel contentModel) {
            if (model != null) {
                UnsubscribeFromModel();
            }
            model = contentModel;
            if (started) {
               ProcessModel(); 
            }
        }

        private void ProcessModel() {
            SubscribeToModel();
            UpdatePagination();
        }
        
        private void SubscribeToModel() {
            model.OnPageDataChange += UpdatePagination;
        }

        private void UnsubscribeFromModel() {
            model.OnPageDataChange -= UpdatePagination;
        }

        /// <summary>
        /// Redraws from scratch: old numbered buttons are destroyed first, so clones never pile up.
        /// </summary>
        private void UpdatePagination() {
            numberedPageButtons.ForEach(Destroy);
            numberedPageButtons.Clear();
            // False when there is no model or NumberOfPages is zero or less; then the navigation
            // buttons are hidden and no numbers are drawn.
            bool isAnyPage = model is { NumberOfPages: > 0 };
            
            bindings.FirstPageButton.gameObject.SetActive(isAnyPage && model.CurrentPageNumber != 1);
            bindings.LastPageButton.gameObject.SetActive(isAnyPage && model.CurrentPageNumber != model.NumberOfPages);
            bindings.PreviousPageButton.gameObject.SetActive(isAnyPage && model.CurrentPageNumber != 1);
            bindings.NextPageButton.gameObject.SetActive(isAnyPage && model.CurrentPageNumber != model.NumberOfPages);

            if (!isAnyPage) {
                return;
            }

            // The window covers three pages on each side, clamped to 1..NumberOfPages. On page 5
            // of 6 it draws pages 2 to 6, with page 5 taken from the active prototype.
            int minIndex = Math.Max(model.CurrentPageNumber - 3, 1);
            int maxIndex = Math.Min(model.CurrentPageNumber + 3, model.NumberOfPages);

            for (int index = minIndex; index <= maxIndex; index++) {
                // Copied per iteration so each click listener keeps its own page number.
                int pageNumber = index;
                AuctionNumberedPageButtonBindings prototype = pageNumber == model.CurrentPageNumber
                    ? bindings.ActiveNumberedPageButtonPrototype
                    : bindings.InactiveNumberedPageButtonPrototype;
                AuctionNumberedPageButtonBindings numberedPageButtonInstance = Instantiate(prototype, bindings.NumberedPageButtonsContainer.transform, false);
                numberedPageButtonInstance.NumberTextField.text = pageNumber.ToString();
                numberedPageButtonInstance.ButtonItself.onClick.AddListener(() => {
                    OnGoPage?.Invoke(pageNumber);
                });
                // Clones start hidden because the prototypes were hidden in Awake, so each clone
                // is shown explicitly.
                numberedPageButtonInstance.gameObject.SetActive(true);
                numberedPageButtons.Add(numberedPageButtonInstance.gameObject);
            }
        }
    }
}
