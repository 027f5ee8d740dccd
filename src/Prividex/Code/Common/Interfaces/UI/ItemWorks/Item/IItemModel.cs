/*
 * Defines the GUI-side item model that views bind to: typed values built from server data,
 * textures, tags, permissions and display overrides. Each visible change has its own parameterless
 * event. Data enters through the Populate methods, from primary, full, rune, encrustation or badge
 * data. IsFullDataSet and OnFullDataSet mark when the full record is in place. GetFullDataCopy
 * hands back the raw shape, and the two Clone methods produce separate models.
 */
using System.Collections.Generic;
using Prividex.Code.Common.Data.Item;
using Prividex.Code.Common.EnumsAndConstants.Item;
using UnityEngine;

namespace Prividex.Code.Common.Interfaces.UI.ItemWorks.Item {

	public interface IItemModel {

		/// <summary>
		/// The events carry no arguments, so subscribers must read the changed property back from
		/// the model.
		/// </summary>
		event System.Action OnPathToForegroundFileChange;
		event System.Action OnPathToBackgroundFileChange;
		event System.Action OnAmountChange;

		/// <summary>
		/// Anything that does not looks 1 to 1 as the original data, but still more dynamic.
		/// </summary>
		event System.Action OnVisualsChange;
		event System.Action OnOverdrawTextChange;
		event System.Action OnFullDataSet;
		event System.Action OnBadgeCostsChange;
		event System.Action OnHideAmountChange;
		event System.Action OnOverrideAmountTextChange;
		event System.Action OnIsGhostChange;
		event System.Action OnNewMarkChange;

		/// <summary>
		/// Costs come in current and Was pairs across three currencies; premiums are decimal, while
		/// coins and teeth are long.
		/// </summary>
		long CostCoins { get; set; }
		long CostTeeth { get; set; }
		decimal CostPremiums { get; set; }
		long CostCoinsWas { get; set; }
		long CostTeethWas { get; set; }
		decimal CostPremiumsWas { get; set; }

		// (for 3D-puzzle purchase)
		int BadgeCost { get; set; }
		int BadgeCostWas { get; set; }
		bool IsFullDataSet { get; }
		/// <summary>
		/// Unlike the read-only IsFullDataSet, this flag can be set by callers.
		/// </summary>
		bool IsSupplementaryDataOnTheWay { get; set; }

		string Timestamp { get; }
		long Id { get; }
		long UserId { get; set; }
		string Title { get; set; }
		List<IBadgeData> BadgePrices { get; }

		/// <summary>
		/// Color and Rarity are typed here, whereas IFullItemData carries Color as a string.
		/// </summary>
		Color Color { get; }
		ItemTags Rarity { get; }

		long ArticuleId { get; }
		long ShopItemId { get; }
		/// <summary>
		/// Amount is settable here, as it is in IFullItemData, and OnAmountChange is the matching
		/// event.
		/// </summary>
		int Amount { get; set; }
		long Expire { get; }
		bool Tradeable { get; }
		bool IsRecipe { get; }
		int Race { get; }


		string PathToBackgroundFile { get; }
		string PathToForegroundFile { get; }
		string PathToForegroundFileFlash { get; }
		string PathToForegroundAndroid { get; }
		string PathToForegroundWebGL { get; }
		string PathToForegroundIos { get; }
		string PathToForegroundDesktop { get; }

		/// <summary>
		/// Textures and the video path are writable, while the image paths are read-only and have
		/// their own change events.
		/// </summary>
		Texture2D ImageTexture { get; set; }
		Texture2D BackgroundTexture { get; set; }
		string PathToVideo { get; set; }

		/// <summary>
		/// LevelMinimum is an int here, though IFullItemData holds it as a string.
		/// </summary>
		int LevelMinimum { get; }
		int LevelMaximum { get; }
		string PropertiesText { get; }

		string BaseSlotType { get; }
		int BaseSlotId { get; }
		int EncrustationSlotId { get; }

		string ItemType { get; }

		ICooldownData CooldownData { get; }
		long ExpirySeconds { get; }

		string KitText { get; }
		string KitId { get; }

		string BnschrsText { get; }
		string BnschrsId { get; }

		string ArmbnschrsText { get; }

		string BodyText { get; }
		string InShopText { get; }

		List<IItemStatData> StatsList { get; }

		string Sid { get; }

		int SlotNumber { get; set; }
		int AdditionalSlotNumber { get; }

		string ObjType { get; }

		List<IItemActionData> CustomActionsList { get; }
		List<string> ForbiddenReasonsList { get; }
		List<IItemSocketModel> Sockets { get; }

		IItemRuneModel Rune { get; }

		bool Destruction { get; }
		int TypeId { get; }
		int LinkTypeId { get; }
		int LinkArtId { get; }
		long SortNumber { get; set; }
		/// <summary>
		/// Slots is an int array here, while IFullItemData holds Slots as a single string.
		/// </summary>
		int[] Slots { get; }
		ItemSlotGroups SlotGroup { get; }

		#region Setters

		/// <summary>
		/// PopulateFromFullData returns an IItemModel, which lets calls be chained;
		/// PopulateFromPrimaryData returns nothing.
		/// </summary>
		void PopulateFromPrimaryData( IPrimaryItemData primaryItemData );
		IItemModel PopulateFromFullData( IFullItemData fullItemData );
		IFullItemData GetFullDataCopy();

		/// <summary>
		/// Include images and expiration into the item model.
		/// </summary>
		void PopulateFromRuneData( IItemRuneData runeData );

		void PopulateFromEncrustationData( IItemEncrustationData encrustationData );

		void PopulateFromBadgeData( IBadgeData badgeData );

		/// <summary>
		/// Tags can be added, checked and removed one at a time; SetTag takes the presence as a
		/// flag.
		/// </summary>
		void AddTag( ItemTags itemTag );
		bool CheckTag( ItemTags itemTag );
		void RemoveTag( ItemTags itemTag );
		void SetTag( ItemTags itemTag, bool isPresent );

		/// <summary>
		/// Tab is an ItemTags value here, whereas IFullItemData's Tab is a string.
		/// </summary>
		ItemTags Tab { get; set; }

		#endregion
		#region Item model management

		/// <summary>
		/// This is a bad fix; do not overuse.
		/// </summary>
		string OverdrawText { get; set; }

		/// <summary>
		/// Duplicate original data but with attributes like socket content removed.
		/// </summary>
		IItemModel CloneUnmodified();
		IItemModel CloneCurrentShallow();

		/// <summary>
		/// The equip and unequip permissions are writable, while trash and gift-drop are read-only.
		/// </summary>
		bool CanBeEquipped { get; set; }
		bool CanBeUnequipped { get; set; }
		bool CanBeTrashed { get; }
		bool CanDropGift { get; }

		/// <summary>
		/// NotForClan, ClanBonusAllow, IsForbidden and GivesPet are bools here, but ints or strings
		/// in IFullItemData.
		/// </summary>
		bool NotForClan { get; }
		bool ClanBonusAllow { get; }

		bool IsForbidden { get; }
		int AlreadyHaveThisNumber { get; }
		int OnePurchaseAmountLimit { get; }
		int AllPurchasesAmountLimit { get; }
		int PurchasedAmountTowardsLimit { get; }
		bool IsGhost { get; set; }
		int DurabilityCurrent { get; }
		int DurabilityMaximum { get; }
		int DurabilityOfArticule { get; }
		decimal DurabilityCostFactor { get; }

		IItemGiftInfoModel GiftInfo { get; }

		bool GivesPet { get; }

		string DropPriceSuffix { get; }
		int Lifetime { get; }

		bool IsTextureCompressed { get; set; }

		List<Dismantler> Dismantlers { get; }
		List<Recipe> Recipes { get; }

		/// <summary>
		/// Show other item-specific information such as enchant text or durability instead of amount.
		/// </summary>
		bool HideAmount { get; set; }
		/// <summary>
		/// HideAmount and OverrideAmountText each have their own change event, so views can react
		/// to either.
		/// </summary>
		string OverrideAmountText { get; set; }

		Recept RecipeInfo { get; }

		/// <summary>
		/// IsMarkedAsNew has OnNewMarkChange as its matching event.
		/// </summary>
		bool IsMarkedAsNew { get; set; }
      
        #endregion

    } // end of item model interface

} // end of namespace
