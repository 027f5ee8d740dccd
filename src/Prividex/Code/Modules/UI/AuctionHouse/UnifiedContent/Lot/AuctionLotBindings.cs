/*
 * Holds inspector-assigned references to the parts of one auction lot row and exposes each one
 * through a read-only internal property. The parts are the item slot, text fields, money views,
 * buttons, the favourite toggle and grouped objects. AuctionLotView reads these references in Run,
 * SetIsDark and ProcessButtonsVisibility to fill text, switch visibility and wire click events.
 * The component has no behaviour of its own and keeps no state beyond the serialized references.
 */
using System.Collections.Generic;
using Prividex.Code.Common.Abstractions;
using Prividex.Code.Common.Abstractions.UI;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Prividex.Code.Modules.UI.AuctionHouse.UnifiedContent.Lot
{
   /// <summary>
   /// Every property returns its serialized field unchanged, so a reference left unassigned in the
   /// inspector reaches the view as null.
   /// </summary>
   internal class AuctionLotBindings : MonoBehaviour
   {
      internal AbstractItem Item => item;
      internal GameObject BirjaMagnifierIcon => birjaMagnifierIcon;
      internal Button BirjaMagnifierButton => birjaMagnifierButton;
      /// <summary>
      /// Objects in ActiveWhileBright are shown by SetIsDark(false) and hidden by SetIsDark(true),
      /// and ActiveWhileDark gets the opposite state.
      /// </summary>
      internal List<GameObject> ActiveWhileBright => activeWhileBright;
      internal List<GameObject> ActiveWhileDark => activeWhileDark;
      internal GameObject LotInfoRoot => lotInfoRoot;
      internal GameObject BirjaEntryInfoRoot => birjaEntryInfoRoot;
      internal GameObject OwnerRoot => ownerRoot;
      internal GameObject AnonymousOwnerRoot => anonymousOwnerRoot;
      internal TextMeshProUGUI TitleTextField => titleTextField;
      internal TextMeshProUGUI CategoryTextField => categoryTextField;
      /// <summary>
      /// The view reads the authored text of OwnerTextField and LotBuyerTextField once as a
      /// template and replaces its %name and %level markers, so the prefab text must contain those
      /// markers.
      /// </summary>
      internal TextMeshProUGUI OwnerTextField => ownerTextField;
      internal TextMeshProUGUI LevelTextField => levelTextField;
      internal TextMeshProUGUI TimeLeftTextField => timeLeftTextField;
      internal TextMeshProUGUI LotBuyerTextField => lotBuyerTextField;
      internal TextMeshProUGUI BirjaDemandTextField => birjaDemandTextField;
      internal TextMeshProUGUI BirjaInStockTextField => birjaInStockTextField;
      internal TextMeshProUGUI BirjaFillOrKillTextField => birjaFillOrKillTextField;
      /// <summary>
      /// This colour is used for the in-stock figure when stock is at least the demand; otherwise
      /// the field's authored colour, captured at setup, is kept.
      /// </summary>
      internal Color BirjaInStockAllColor => birjaInStockAllColor;
      /// <summary>
      /// The bid and buyout views each receive two values, with the price in the second slot in
      /// crystal mode and in the first slot otherwise; the price-per-piece view receives a single
      /// value.
      /// </summary>
      internal AbstractGeneralMoneyView BidMoneyDisplay => bidMoneyDisplay;
      internal AbstractGeneralMoneyView BuyoutMoneyDisplay => buyoutMoneyDisplay;
      internal AbstractGeneralMoneyView PricePerPieceMoneyDisplay => pricePerPieceMoneyDisplay;
      internal Button BidButton => bidButton;
      internal Button BuyoutButton => buyoutButton;
      internal Button RemoveLotButton => removeLotButton;
      internal Button BuyerInfoButton => buyerInfoButton;
      internal Button SellerInfoButton => sellerInfoButton;
      internal Button SellerPrivateMessageButton => sellerPrivateMessageButton;
      internal Button BirjaSellButton => birjaSellButton;
      internal Button BirjaCancelButton => birjaCancelButton;
      internal GameObject Redder => redder;
      /// <summary>
      /// FavoriteToggleRoot is shown or hidden as a whole, while FavoriteToggle carries the on/off
      /// state and the value-change event.
      /// </summary>
      internal GameObject FavoriteToggleRoot => favoriteToggleRoot;
      internal Toggle FavoriteToggle => favoriteToggle;
      [SerializeField] private AbstractItem item;
      [SerializeField] private GameObject birjaMagnifierIcon;
      [SerializeField] private Button birjaMagnifierButton;
      [SerializeField] private List<GameObject> activeWhileBright;
      [SerializeField] private List<GameObject> activeWhileDark;
      [SerializeField] private GameObject lotInfoRoot;
      [SerializeField] private GameObject birjaEntryInfoRoot;
      [SerializeField] private GameObject ownerRoot;
      [SerializeField] private GameObject anonymousOwnerRoot;
      [SerializeField] private TextMeshProUGUI titleTextField;
      [SerializeField] private TextMeshProUGUI categoryTextField;
      [SerializeField] private TextMeshProUGUI ownerTextField;
      [SerializeField] private TextMeshProUGUI levelTextField;
      [SerializeField] private TextMeshProUGUI timeLeftTextField;
      [SerializeField] private TextMeshProUGUI lotBuyerTextField;
      [SerializeField] private TextMeshProUGUI birjaDemandTextField;
      [SerializeField] private TextMeshProUGUI birjaInStockTextField;
      [SerializeField] private TextMeshProUGUI birjaFillOrKillTextField;
      [SerializeField] private Color birjaInStockAllColor;
      [SerializeField] private AbstractGeneralMoneyView bidMoneyDisplay;
      [SerializeField] private AbstractGeneralMoneyView buyoutMoneyDisplay;
      [SerializeField] private AbstractGeneralMoneyView pricePerPieceMoneyDisplay;
      [SerializeField] private Button bidButton;
      [SerializeField] private Button buyoutButton;
      [SerializeField] private Button removeLotButton;
      [SerializeField] private Button buyerInfoButton;
      [SerializeField] private Button sellerInfoButton;
      [SerializeField] private Button sellerPrivateMessageButton;
      [SerializeField] private Button birjaSellButton;
      [SerializeField] private Button birjaCancelButton;
      [SerializeField] private GameObject favoriteToggleRoot;
      [SerializeField] private Toggle favoriteToggle;
      [SerializeField] private GameObject redder;
   }
}
