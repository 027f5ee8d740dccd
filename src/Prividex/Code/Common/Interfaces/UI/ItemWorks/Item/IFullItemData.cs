/*
 * Describes the full server record of an item as properties and list getters: prices in coins,
 * real currency, teeth and badges with their previous values, per-platform image paths, clan, gift
 * and purchase-limit fields, and nested cooldown, rune, encrustation and crafting data. Only Id
 * and Amount are writable. Many values that look numeric or boolean, such as LevelMinimum, Race,
 * Destruction, Lifetime and IsForbidden, are strings or ints here. IItemModel exposes typed
 * counterparts, and its PopulateFromFullData and GetFullDataCopy take and return this shape.
 */
using System.Collections.Generic;

namespace Prividex.Code.Common.Interfaces.UI.ItemWorks.Item {

	/// <summary>
	/// Wraps data fetched from the server about an item.
	/// We should not be using instances of this type in the GUI directly,
	/// as this data has to be transformed first.
	/// </summary>
	public interface IFullItemData {

		string Timestamp { get; }
		string Title { get; }
		string Type { get; }
		ICooldownData CooldownData { get; }
		/// <summary>
		/// Badge prices are returned by a method rather than a property, as are the other lists
		/// near the end.
		/// </summary>
		List<IBadgeData> GetBadgePricesList();

		string KitText { get; }
		string KitId { get; }
		IItemRuneData RuneData { get; }
		string Properties { get; }
		string Body { get; }
		string Sid { get; }

		/// <summary>
		/// Id, together with Amount below, is one of only two settable members, so holders of this
		/// data can change an item's id or count in place.
		/// </summary>
		long Id { get; set; }
		long ArticuleId { get; }
		long ShopItemId { get; }
		long Expire { get; }
		int TypeId { get; }
		string Bpslot { get; }
		/// <summary>
		/// Each cost comes as a current value and a matching Was value, for coins, real currency
		/// and teeth.
		/// </summary>
		long Cost { get; }
		long CostWas { get; }
		long CostReal { get; }
		long CostRealWas { get; }
		long CostTeeth { get; }
		long CostTeethWas { get; }

		int Amount { get; set; }
		int Flags { get; }
		int FlagsGrp2 { get; }
		string SharpenId { get; }

		string Color { get; }
		string Race { get; }
		string LevelMinimum { get; }
		int LevelMaximum { get; }
		string ObjType { get; }

		string Slots { get; }
		int SlotNumber { get; }
		int AdditionalSlotNumber { get; }
		string SetId { get; }

		/// <summary>
		/// Foreground paths come in per-platform variants plus a Flash one, and IItemModel carries
		/// the same set.
		/// </summary>
		string PathToForegroundFile { get; }
		string PathToForegroundFileFlash { get; }
		string PathToForegroundWebGL { get; }
		string PathToForegroundDesktop { get; }
		string PathToForegroundAndroid { get; }
		string PathToForegroundIos { get; }
		string PathToBackgroundFile { get; }

		string StrengthCurrent { get; }
		string StrengthMaximum { get; }
		string StrengthOfArticule { get; }
		string StrengthCurBase { get; }

		string ClanLock { get; }
		string ClanId { get; }

		int LinkTypeId { get; }
		int LinkArtId { get; }

		long Sort { get; }
		string Tab { get; }
		string Destruction { get; }
		string ClanOwner { get; }

		string RepPriceCrys { get; }
		string RepPriceArts { get; }
		string RepFullPriceCrys { get; }
		string RepFullPriceArts { get; }

		string Bnschrs { get; }
		string BnschrsId { get; }

		string Armbnschrs { get; }

		int BaseSlotId { get; }
		int EncrustationSlotId { get; }
		string BaseSlotName { get; }
		string Lifetime { get; }
		string ImprMax { get; }
		string InshopText { get; }
		int NotForClan { get; }
		int ClanBonusAllow { get; }
		string GivesPet { get; }
		int IsForbidden { get; }
		int AlreadyHaveThisNumber { get; }
		int OnePurchaseAmountLimit { get; }
		int AllPurchasesAmountLimit { get; }
		int PurchasedAmountTowardsLimit { get; }
		string DropPriceSuffix { get; }

		IGiftData GiftData { get; }

		/// <summary>
		/// IItemModel exposes these lists as StatsList, CustomActionsList and ForbiddenReasonsList,
		/// with socket models alongside encrustation data; IItemSocketModel shares IncArtId with
		/// IItemEncrustationData.
		/// </summary>
		List<IItemStatData> GetStatsList();
		List<string> GetMainActionsList();
		List<IItemActionData> GetCustomActionsList();
		List<IItemEncrustationData> GetEncrustationDatas();
		List<string> GetForbiddenMessages();

		/// <summary>
		/// These three use concrete types rather than interfaces, and IItemModel's Dismantlers,
		/// Recipes and RecipeInfo have different declared types.
		/// </summary>
		Code.Common.Data.Item.Disassemblers Disassemblers { get; }
		Code.Common.Data.Item.Recipes Recipes { get; }
		Code.Common.Data.Item.Recept RecipeInfo { get; }

	} // end of full item data interface

} // end of namespace
