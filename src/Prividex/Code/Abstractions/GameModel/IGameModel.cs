/*
 * Declares read-only access to game configuration: a current game state with a change event, the
 * raw XML document, and string properties for links, sound, localization and store purchase URLs.
 */
using Prividex.Code.Abstractions.GameStates;
using System;
using System.Xml.Linq;

namespace Prividex.Code.Abstractions.GameModel
{
	public interface IGameModel
	{
		/// <summary>
		/// The event passes no arguments, so handlers must read GameState again to learn the new
		/// value.
		/// </summary>
		event Action OnGameStateChange;
		/// <summary>
		/// Qualified because the type shares its name with its namespace.
		/// </summary>
		GameStates.GameStates GameState { get; }
		XDocument RawData { get; }
		string ShopLink { get; }
		string ShopIconTimeShop { get; }
		string AuctionLink { get; }
		string MigrationLink { get; }
		string MigrationText { get; }
		string SmithyLink { get; }
		string ClanLink { get; }
		string MedalsLink { get; }
		string SpellsLink { get; }
		string ChatLink { get; }
		string SlotsAndDailyBonusesLink { get; }
		string FilesLink { get; }
		string ItemsInfoLink { get; }
		string PreloaderStyle { get; }
		string Language { get; }
		string SoundThemeData { get; }
		string SoundThemeIndex { get; }
		string SoundThemeIndexXml { get; }
		string SoundPath { get; }
		string LocID { get; }
		string InCombat { get; }
		string LocalizationLink { get; }
		string OtherMenusLink { get; }
		string SocNetShop { get; }
		string BattleChipsXmlString { get; }
		string GooglePurchaseUrl { get; }
		string AppStorePurchaseUrl { get; }
		string AppGalleryPurchaseUrl { get; }
		string SteamPurchaseUrl { get; }
		string NotificationsXmlString { get; }
		string LoaderHintText { get; }
	}
}
