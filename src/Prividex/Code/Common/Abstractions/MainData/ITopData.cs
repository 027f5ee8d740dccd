/*
 * Read-only bundle of values, nearly all strings: links for shop, auction, migration, smithy,
 * clan, items, medals, spells, chat, slots, files, localization and menus; purchase URLs for
 * Google, AppGallery and Steam; sound theme settings; preloader style, language, and notification
 * and chip XML strings. SlotsFreeRollsCount is the only int, and RawData keeps the XDocument.
 */
using System.Xml.Linq;

namespace Prividex.Code.Common.Abstractions.MainData
{
    public interface ITopData
    {
        string ShopLink { get; }
        string AuctionLink { get; }
        string MigrationLink { get; }
        string MigrationText { get; }
        string SmithyLink { get; }
        string ClanLink { get; }
        string ItemsInfoLink { get; }
        string MedalsLink { get; }
        string SpellsLink { get; }
        string ChatLink { get; }
        string SlotsAndDailyBonusesLink { get; }
        string FilesLink { get; }
        string PreloaderStyle { get; }
        string Language { get; }
        string AccountFrameImagePath { get; }
        int SlotsFreeRollsCount { get; }
        string SoundThemeIndex { get; }
        string SoundThemeData { get; }
        string SoundThemeIndexXml { get; }
        string SoundPath { get; }
        string LocID { get; }
        string InCombat { get; }
        string LocalizationLink { get; }
        string OtherMenusLink { get; }
        string SocNetShop { get; }
        string BattleChipsXmlString { get; }
        string GooglePurchaseUrl { get; }
        string AppGalleryPurchaseUrl { get; }
        string SteamPurchaseUrl { get; }
        string ShopIconTimeShop { get; }
        string NotificationsXmlString { get; }
        XDocument RawData { get; }
    }
}
