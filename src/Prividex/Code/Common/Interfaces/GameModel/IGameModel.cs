/*
 * Read-only contract for the game-wide model. It exposes the current GameStates value with a
 * parameterless change event, the raw XDocument behind the model, and a set of string values:
 * links to game sections, localization and purchase URLs, sound theme data, language and loader
 * hint text.
 */
using System;
using System.Xml.Linq;
using Prividex.Code.Common.EnumsAndConstants;

namespace Prividex.Code.Common.Interfaces.GameModel
{
    public interface IGameModel
    {
        /// <summary>
        /// The event carries no arguments, so subscribers must read GameState themselves after it
        /// fires.
        /// </summary>
        event Action OnGameStateChange;
        
        GameStates GameState { get; }
        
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
        
        /// <summary>
        /// InCombat is typed as a string rather than a bool, so callers compare its text instead of
        /// testing it as a flag.
        /// </summary>
        string InCombat { get; }

        string LocalizationLink { get; }

        string OtherMenusLink { get; }

        string SocNetShop { get; }

        string BattleChipsXmlString { get; }

        string GooglePurchaseUrl { get; }

        string AppGalleryPurchaseUrl { get; }

        string SteamPurchaseUrl { get; }

        string LoaderHintText { get; }

        string Season { get; }
    }
}
