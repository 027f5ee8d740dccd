/*
 * Presents one lot row: Run copies an AuctionLotModel into the bound widgets according to the
 * content type of the list, and turns clicks into the view's events. Whether the lot belongs to
 * the current player decides which actions appear, and the two Birja list types switch the row to
 * entry info with price per piece, demand and stock. For NewBirjaEntry rows, Run binds only the
 * item, the owner roots and button visibility. After Run, the view follows the model's
 * OnExpirationChange to redraw the time left.
 */
using System;
using Prividex.Code.Common;
using Prividex.Code.Common.Abstractions;
using Prividex.Code.Common.Abstractions.PlayerData;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using Prividex.Code.Common.EnumsAndConstants.Item;
using Prividex.Code.Common.Utils;
using Prividex.Code.Modules.Localization.LocalizationService.Abstractions;
using Prividex.Code.Modules.MainConvergenceShortcut;
using UnityEngine;
using UnityEngine.UI;

namespace Prividex.Code.Modules.UI.AuctionHouse.UnifiedContent.Lot
{
   internal class AuctionLotView : MonoBehaviour
   {
      internal event Action OnRemoveButtonClick,
                            OnBidButtonClick,
                            OnBuyoutButtonClick,
                            OnBirjaSellButtonClick,
                            OnBirjaCancelButtonClick,
                            OnBuyerInfoButtonClick,
                            OnSellerInfoButtonClick,
                            OnSellerPrivateMessageButtonClick;
      internal event Action<bool> OnFavoriteToggleValueChange;
      internal event Action<AuctionLotModel> OnBirjaSearchResultsLotTap;
      internal event Action<IItemModel> OnSeachByItemButtonClick;

      /// <summary>
      /// Run must be called once before the other members are used, because listeners are added
      /// rather than replaced and the owner and buyer templates are read from the fields' current
      /// text.
      /// </summary>
      internal void Run(AuctionLotModel lotModel, AuctionUnifiedContentModel contentModel, ILocalizationService localizationService) {
         this.localizationService = localizationService;
         this.lotModel = lotModel;
         this.contentModel = contentModel;
         bindings.Item.Model = lotModel.Item;
         bool isAnonymousOwner = lotModel.IsAnonymous;
         if (bindings.OwnerRoot != null) {
            bindings.OwnerRoot.SetActive(!isAnonymousOwner);
         }
         if (bindings.AnonymousOwnerRoot != null) {
            bindings.AnonymousOwnerRoot.SetActive(isAnonymousOwner);
         }
         // A lot counts as the player's own when its OwnerId equals the current player's id; this
         // flag drives the Redder object, the favourite toggle and every button rule.
         isMyLot = lotModel.OwnerId == MainConvergenceShortcut.MainConvergence.Ask<ICurrentPlayerModelProvider>().GetPlayerModel().PlayerId;
         if (contentModel.Type != AuctionUnifiedContentTypes.NewBirjaEntry) {
            // Captures the authored template text and the default in-stock colour before anything
            // overwrites them.
            lotBuyerTextFieldFormat = bindings.LotBuyerTextField.text;
            ownerTextFieldFormat = bindings.OwnerTextField.text;
            birjaNotInStockColor = bindings.BirjaInStockTextField.color;
            bindings.RemoveLotButton.onClick.AddListener(() => {
               OnRemoveButtonClick?.Invoke();
            });
            bindings.BidButton.onClick.AddListener(() => {
               OnBidButtonClick?.Invoke();
            });
            bindings.BuyoutButton.onClick.AddListener(() => {
               OnBuyoutButtonClick?.Invoke();
            });
            bindings.BirjaSellButton.onClick.AddListener(() => {
               OnBirjaSellButtonClick?.Invoke();
            });
            bindings.BirjaCancelButton.onClick.AddListener(() => {
               OnBirjaCancelButtonClick?.Invoke();
            });
            bindings.BuyerInfoButton.onClick.AddListener(() => {
               OnBuyerInfoButtonClick?.Invoke();
            });
            bindings.SellerInfoButton.onClick.AddListener(() => {
               OnSellerInfoButtonClick?.Invoke();
            });
            bindings.SellerPrivateMessageButton.onClick.AddListener(() => {
               OnSellerPrivateMessageButtonClick?.Invoke();
            });
            bindings.FavoriteToggle.onValueChanged.AddListener(value => {
               OnFavoriteToggleValueChange?.Invoke(value);
            });
            lotModel.OnExpirationChange += UpdateExpiration;
            bindings.TitleTextField.text = HtmlToTextMeshProTagsConverter.Convert(lotModel.Item.Title);
            bindings.CategoryTextField.text = lotModel.Item.ItemType;
            bindings.LevelTextField.text = lotModel.Item.LevelMinimum.ToString();
            // A blank or whitespace nickname means there is no bid yet, so the buyer line is
            // emptied and the buyer info button hidden. With the template "%name (%level)",
            // nickname Bidder1 and level 12, the line reads "Bidder1 (12)".
            bool isThereBidder = !string.IsNullOrWhiteSpace(lotModel.BidderNickname);
            bindings.LotBuyerTextField.text = isThereBidder
               ? lotBuyerTextFieldFormat
                     .Replace("%name", lotModel.BidderNickname)
                     .Replace("%level", lotModel.BidderLevel.ToString())
               : "";
            bindings.BuyerInfoButton.gameObject.SetActive(isThereBidder);
            bindings.OwnerTextField.text = ownerTextFieldFormat
               .Replace("%name", lotModel.OwnerNickname)
               .Replace("%level", lotModel.OwnerLevel.ToString());
            // In crystal mode the price goes in the second argument and the first is 0, otherwise
            // the reverse, so a BidPrice of 500 becomes (0, 500) or (500, 0).
            bindings.BidMoneyDisplay.UpdateFromValues(lotModel.IsCrystalMode ? 0 : lotModel.BidPrice, lotModel.IsCrystalMode ? lotModel.BidPrice : 0);
            bindings.BuyoutMoneyDisplay.UpdateFromValues(lotModel.IsCrystalMode ? 0 : lotModel.BuyoutPrice, lotModel.IsCrystalMode ? lotModel.BuyoutPrice : 0);
            bindings.Redder.SetActive((contentModel.Type == AuctionUnifiedContentTypes.AllLots || contentModel.Type == AuctionUnifiedContentTypes.AllBirjaEntries) && isMyLot);
            bindings.LotInfoRoot.SetActive(contentModel.Type != AuctionUnifiedContentTypes.AllBirjaEntries && contentModel.Type != AuctionUnifiedContentTypes.MyBirjaEntries);
            bindings.BirjaEntryInfoRoot.SetActive(contentModel.Type == AuctionUnifiedContentTypes.AllBirjaEntries || contentModel.Type == AuctionUnifiedContentTypes.MyBirjaEntries);
            bindings.BirjaMagnifierIcon.SetActive(contentModel.Type == AuctionUnifiedContentTypes.AllBirjaEntries);
            if (contentModel.Type == AuctionUnifiedContentTypes.AllBirjaEntries) {
               bindings.BirjaMagnifierButton.onClick.AddListener(() => SearchByItem(lotModel.Item));
               // In touch mode, the item is tagged PreventTapHandling and its context button also
               // starts the search by item, just as the magnifier button does.
               if (ApplicationConfig.IsTouchMode) {
                  bindings.Item.Model.AddTag(ItemTags.PreventTapHandling);
                  bindings.Item.ContextButtonClickNotifier.OnItemContextButtonClick += _ => SearchByItem(lotModel.Item);
               }
            }
            UpdateExpiration();
         }
         ProcessButtonsVisibility();
         if (contentModel.Type == AuctionUnifiedContentTypes.AllBirjaEntries || contentModel.Type == AuctionUnifiedContentTypes.MyBirjaEntries) {
            bindings.PricePerPieceMoneyDisplay.UpdateFromValues(lotModel.BirjaPricePerPiece);
            bindings.BirjaDemandTextField.text = lotModel.BirjaDemand.ToString();
            bindings.BirjaInStockTextField.text = lotModel.BirjaInStock.ToString();
            // When stock covers demand, the bound all-in-stock colour is used; with demand 10 and
            // stock 7, the authored colour captured earlier stays.
            bindings.BirjaInStockTextField.color = this.lotModel.BirjaInStock >= lotModel.BirjaDemand ? bindings.BirjaInStockAllColor : birjaNotInStockColor;
            bindings.BirjaFillOrKillTextField.text = MainConvergence.Ask<IRawLocalizationDataProvider>().GetLocalizedString(
               lotModel.IsFillOrKill
                  ? "Auction.BurseLotFillOrKill"
                  : "Auction.BurseLotPartialFill"
            );
         }
         // Favourites are offered only on other players' lots in lot lists, and
         // SetIsOnWithoutNotify restores the saved state without raising
         // OnFavoriteToggleValueChange. NewBirjaEntry rows leave the toggle root as the prefab has
         // it.
         if (!isMyLot && contentModel.Type != AuctionUnifiedContentTypes.AllBirjaEntries
                      && contentModel.Type != AuctionUnifiedContentTypes.MyBirjaEntries
                      && contentModel.Type != AuctionUnifiedContentTypes.NewBirjaEntry) {
            bindings.FavoriteToggleRoot.SetActive(true);
            bindings.FavoriteToggle.SetIsOnWithoutNotify(lotModel.IsFavorite);
         } else if (contentModel.Type != AuctionUnifiedContentTypes.NewBirjaEntry) {
            bindings.FavoriteToggleRoot.SetActive(false);
         }
      }
      /// <summary>
      /// The two lists get opposite states, and the dark list is set second, so an object placed in
      /// both ends up in the ActiveWhileDark state.
      /// </summary>
      internal void SetIsDark(bool isDark) {
         bindings.ActiveWhileBright.ForEach(element => element.SetActive(!isDark));
         bindings.ActiveWhileDark.ForEach(element => element.SetActive(isDark));
      }
      /// <summary>
      /// Passes the model given to Run, or null if Run has not been called.
      /// </summary>
      public void HandleBirjaNewEntrySearchResultLotClick() {
         OnBirjaSearchResultsLotTap?.Invoke(lotModel);
      }

      private void SearchByItem(IItemModel itemModel) {
         OnSeachByItemButtonClick?.Invoke(itemModel);
      }

      private void UpdateExpiration() {
         // Days appear as a number followed by the localized declined word; hours, minutes and
         // seconds follow as two digits each. 90061 seconds gives the day part for 1 and then
         // "01:01:01", while 3725 seconds gives just "01:02:05".
         TimeSpan time = TimeSpan.FromSeconds(lotModel.ExpiresInSeconds);
         bindings.TimeLeftTextField.text = string.Concat(
            time.Days > 0 ? time.Days.ToString() + " " + localizationService.LocalizeNumeralsDeclension(time.Days, "timeEndings.DaysDeclension") + " " : "",
            time.Hours.ToString("D2"), ":",
            time.Minutes.ToString("D2"), ":",
            time.Seconds.ToString("D2")
         );
      }

      private void ProcessButtonsVisibility() {
         if (bindings.BidButton != null) {
            bindings.BidButton.gameObject.SetActive(!isMyLot
               && (contentModel.Type == AuctionUnifiedContentTypes.AllLots
                  || contentModel.Type == AuctionUnifiedContentTypes.FavoriteLots));
         }
         if (bindings.BuyoutButton != null) {
            // A buyout price of 0 hides the buyout button even where bidding is offered.
            bindings.BuyoutButton.gameObject.SetActive(!isMyLot
               && lotModel.BuyoutPrice != 0
               && (contentModel.Type == AuctionUnifiedContentTypes.AllLots
                  || contentModel.Type == AuctionUnifiedContentTypes.FavoriteLots));
         }
         if (bindings.RemoveLotButton != null) {
            bindings.RemoveLotButton.gameObject.SetActive(isMyLot
               && (contentModel.Type == AuctionUnifiedContentTypes.AllLots
                  || contentModel.Type == AuctionUnifiedContentTypes.MyLots
                  || contentModel.Type == AuctionUnifiedContentTypes.FavoriteLots));
         }
         if (bindings.BirjaSellButton != null) {
            bindings.BirjaSellButton.gameObject.SetActive(!isMyLot && contentModel.Type == AuctionUnifiedContentTypes.AllBirjaEntries);
            if (bindings.BirjaSellButton.gameObject.activeSelf) {
               // Setting fadeDuration to zero only while interactable changes makes the enabled or
               // disabled tint apply at once instead of cross-fading. The original colour block is
               // put back afterwards so later transitions keep their configured fade.
               ColorBlock colors = bindings.BirjaSellButton.colors;
               ColorBlock modColors = colors;

               modColors.fadeDuration = 0f;
               bindings.BirjaSellButton.colors = modColors;
               // Fill-or-kill entries need stock to cover the whole demand, while partial-fill
               // entries need only some stock. With demand 10 and stock 7, the button is disabled
               // in the first case and enabled in the second.
               bindings.BirjaSellButton.interactable = lotModel.IsFillOrKill
                  ? lotModel.BirjaInStock >= lotModel.BirjaDemand
                  : lotModel.BirjaInStock > 0;
               bindings.BirjaSellButton.colors = colors;
            }
         }
         if (bindings.BirjaCancelButton != null) {
            // The cancel button appears on every row of MyBirjaEntries and on the player's own
            // rows in AllBirjaEntries.
            bindings.BirjaCancelButton.gameObject.SetActive(contentModel.Type == AuctionUnifiedContentTypes.MyBirjaEntries
               || (isMyLot && contentModel.Type == AuctionUnifiedContentTypes.AllBirjaEntries));
         }
      }

      [SerializeField] private AuctionLotBindings bindings;
      private string lotBuyerTextFieldFormat, ownerTextFieldFormat;
      private bool isMyLot;
      private AuctionLotModel lotModel;
      private ILocalizationService localizationService;
      /// <summary>
      /// This is the authored colour of the in-stock field, captured in Run and reused when stock
      /// falls short of demand.
      /// </summary>
      private Color birjaNotInStockColor;
      private AuctionUnifiedContentModel contentModel;
   }
}
