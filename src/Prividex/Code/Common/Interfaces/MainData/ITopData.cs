/*
 * Read-only top data. It holds links to game sections such as shop, auction, smithy, clan, medals,
 * spells, chat and files, plus localization, sound theme, preloader style, season, language and
 * purchase URLs, and the raw XDocument. Most of its strings mirror members of IGameModel. It also
 * carries an account frame image path and a free slots roll count that IGameModel lacks.
 */
using System.Xml.Linq;

namespace Prividex.Code.Common.Interfaces.MainData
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
        string Season { get; }

        string Language { get; }

        string AccountFrameImagePath { get; }

        /// <summary>
        /// This is the only int member; every other member is a string except RawData.
        /// </summary>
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

        XDocument RawData { get; }
    }
}
