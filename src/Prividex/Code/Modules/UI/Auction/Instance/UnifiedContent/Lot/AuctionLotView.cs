/*
 * Fills one lot row from an AuctionLotModel and forwards its buttons and favorite toggle as
 * events, which the list view ties to the lot. Run must be called once before Setup: it saves the
 * prefab's buyer and seller texts as templates and hooks up the buttons. Setup then writes the
 * texts and prices and picks which controls to show from whether the current user owns the lot. It
 * keeps the time left current through the model's expiration event.
 */
using System;
using Prividex.Code.Common.UI;
using Prividex.Code.Common.Utils;
using Prividex.Code.Modules.Localization.LocalizationService.Abstractions;
using UnityEngine;
using UnityEngine.UI;

namespace Prividex.Code.Modules.UI.Auction.Instance.UnifiedContent.Lot {
    /// <summary>
    /// Лот предмета аукциона
    /// </summary>
    internal class AuctionLotView : MonoBehaviour {
        [SerializeField]
        AuctionLotBindings bindings;

        /// <summary>
        /// Prefab texts captured by Run; Setup replaces %name and %level in them each time it runs.
        /// </summary>
        string buyerTextFieldFormat;
        string sellerTextFieldFormat;

        /// <summary>
        /// True when the lot's owner id equals the current user's id; it hides the bid and buyout
        /// buttons and shows the remove button.
        /// </summary>
        bool isMyLot;

        AuctionLotModel lotModel;
        ILocalizationService localizationService;

        internal event Action OnRemoveButtonClick;
        internal event Action OnBidButtonClick;
        internal event Action OnBuyoutButtonClick;
        internal event Action OnBuyerInfoButtonClick;
        internal event Action OnSellerInfoButtonClick;
        internal event Action OnSellerPrivateMessageButtonClick;
        internal event Action<bool> OnFavoriteToggleValueChange;

        internal void Run() {
            buyerTextFieldFormat = bindings.BuyerTextField.text;
            sellerTextFieldFormat = bindings.SellerTextField.text;

            bindings.RemoveLotButton.onClick.AddListener(() => OnRemoveButtonClick?.Invoke());
            bindings.BidButton.onClick.AddListener(() => OnBidButtonClick?.Invoke());
            bindings.BuyoutButton.onClick.AddListener(() => OnBuyoutButtonClick?.Invoke());
            bindings.BuyerInfoButton.onClick.AddListener(() => OnBuyerInfoButtonClick?.Invoke());
            bindings.SellerInfoButton.onClick.AddListener(() => OnSellerInfoButtonClick?.Invoke());
            bindings.SellerPrivateMessageButton.onClick.AddListener(() => OnSellerPrivateMessageButtonClick?.Invoke());
            bindings.FavoriteToggle.onValueChanged.AddListener(value => OnFavoriteToggleValueChange?.Invoke(value));
        }

        public void Setup(AuctionLotModel lotModel,
                          AuctionUnifiedContentModel contentModel,
                          ILocalizationService localizationService) {
            this.localizationService = localizationService;
            this.lotModel = lotModel;

            lotModel.OnExpirationChange += UpdateExpiration;

            isMyLot = lotModel.OwnerId == lotModel.CurrentUserId;

            bindings.Item.Model = lotModel.Item;

            bindings.TitleTextField.text = HtmlToTextMeshProTagsConverter.Convert(lotModel.Item.Title);
            bindings.CategoryTextField.text = lotModel.Item.ItemType;
            bindings.LevelTextField.text = lotModel.Item.LevelMinimum.ToString();

            // A null, empty or whitespace bidder nickname means no bidder: the buyer line is
            // emptied and its info button hidden.
            bool haveBuyer = !string.IsNullOrWhiteSpace(lotModel.BidderNickname);
            bindings.BuyerTextField.text = haveBuyer
                ? buyerTextFieldFormat
                    .Replace("%name", lotModel.BidderNickname)
                    .Replace("%level", lotModel.BidderLevel.ToString())
                : "";
            bindings.BuyerInfoButton.gameObject.SetActive(haveBuyer);
            bindings.SellerTextField.text = sellerTextFieldFormat
                .Replace("%name", lotModel.OwnerNickname)
                .Replace("%level", lotModel.OwnerLevel.ToString());

            // In crystal mode the price goes in the second argument and zero in the first;
            // otherwise it is the reverse. For example, a crystal bid of 50 passes (0, 50).
            bindings.BidMoneyDisplay.UpdateFromValues(lotModel.IsCrystalMode ? 0 : lotModel.BidPrice,
                                                      lotModel.IsCrystalMode ? lotModel.BidPrice : 0);
            bindings.BuyoutMoneyDisplay.UpdateFromValues(lotModel.IsCrystalMode ? 0 : lotModel.BuyoutPrice,
                                                         lotModel.IsCrystalMode ? lotModel.BuyoutPrice : 0);

            if(lotModel.OwnerId != lotModel.CurrentUserId) {
                bindings.FavoriteToggleRoot.SetActive(true);
                // Sets the state without notify, so showing a saved favorite does not fire
                // OnFavoriteToggleValueChange.
                bindings.FavoriteToggle.SetIsOnWithoutNotify(lotModel.IsFavorite);
            }
            else {
                bindings.FavoriteToggleRoot.SetActive(false);
            }

            bindings.Redder.SetActive(contentModel.Type == AuctionUnifiedContentTypes.AllLots
                                      && isMyLot);

            UpdateExpiration();

            ProcessButtonsVisibility();
        }

        void UpdateExpiration() {
            // Example: 90061 seconds is 1 day 01:01:01, shown as the day count, its localized
            // declension word, then 01:01:01. With zero days the day part is left out, so 3600
            // shows 01:00:00.
            var time = TimeSpan.FromSeconds(lotModel.ExpiresInSeconds);

            bindings.TimeLeftTextField.text =
                (time.Days > 0
                    ? time.Days + " " + localizationService.LocalizeNumeralsDeclension(time.Days, "timeEndings.DaysDeclension") + " "
                    : "")
                + time.Hours.ToString("D2") + ":" + time.Minutes.ToString("D2") + ":" + time.Seconds.ToString("D2");
        }

        void ProcessButtonsVisibility() {
            bindings.BidButton.gameObject.SetActive(!isMyLot);
            // A buyout price of zero hides the buyout button even on other users' lots.
            bindings.BuyoutButton.gameObject.SetActive(!isMyLot && lotModel.BuyoutPrice != 0);
            bindings.RemoveLotButton.gameObject.SetActive(isMyLot);
        }

        /// <summary>
        /// Only toggles the objects listed in the bindings; AddLot alternates this value from row
        /// to row.
        /// </summary>
        internal void SetIsDark(bool isDark) {
            bindings.ActiveWhileBright.ForEach(element => element.SetActive(!isDark));
            bindings.ActiveWhileDark.ForEach(element => element.SetActive(isDark));
        }
    }
}
